namespace ZenveTec
{
    using System;

    /// <summary>
    /// Describes whether text fits within its available space.
    /// </summary>
    [Flags]
    internal enum TextStatus
    {
        /// <summary>
        /// With Flags, TooWide | TooTall (3) means both dimensions overflow; Fits is the absence of
        /// both.
        /// </summary>
        Fits = 0,
        TooWide = 1,
        TooTall = 2
    }
}
