namespace ZenveTec
{
    /// <summary>
    /// Customers that can set the logo used on the splash screen and the toolbar.
    /// </summary>
    public enum CustomerLock
    {
        /// <summary>
        /// None carries null in every field, so callers must handle a missing name and logo.
        /// </summary>
        [Customer(null, null, null)]
        None,
        /// <summary>
        /// The arguments are a display name, a short name and a relative image path.
        /// </summary>
        [Customer("Dormevio Demon", "Dormevio Demon", @"Customers\Demon.png")]
        DormevioDemon,
        [Customer("Selrozo GR", "GR", @"Customers\SelrozoGr.png")]
        GR,
        [Customer("RaldeTo Automotive", "RaldeToAuto", @"Customers\raldeto-automotive.png")]
        RaldeToAutomotive,
        [Customer("BAC (Prinovia Automotive Company)", "PrinoviaAuto", @"Customers\BAC.jpg")]
        BAC,
        [Customer("Solderen Racing", "SolderenRacing", @"Customers\solderen.png")]
        SolderenRacing
    }
}
