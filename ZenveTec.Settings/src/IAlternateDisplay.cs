namespace ZenveTec.Settings
{
    /// <summary>
    /// Provides alternate display information in HD2 mode for certain elements
    /// </summary>
    public interface IAlternateDisplay
    {
        /// <summary>
        /// Gets or sets a value indicating whether alternate display of data is enabled
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the trigger which causes the alternate to display
        /// </summary>
        AlternateDisplayTriggerEvent Trigger { get; set; }

        /// <summary>
        /// Gets or sets the period for which the alternate data is displayed
        /// </summary>
        double Period { get; set; }

        /// <summary>
        /// Gets or sets the source of the alternate data
        /// </summary>
        object Source { get; set; }
    }
}
