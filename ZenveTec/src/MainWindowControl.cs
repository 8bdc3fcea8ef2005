namespace ZenveTec
{
    using Racelogic.Core;
    using ZenveTec.Properties;

    /// <summary>
    /// The MainWindow controls.
    /// </summary>
    public enum MainWindowControl
    {
        /// <summary>
        /// None selected.
        /// </summary>
        None,

        /// <summary>
        /// The product selection screen.
        /// </summary>
        ProductSelection,

        /// <summary>
        /// The Preview panel.
        /// </summary>
        Default
    }
}
