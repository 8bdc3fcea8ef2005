namespace ZenveTec.Settings
{
    /// <summary>
    /// Holds information about cyclic logging
    /// </summary>
    public interface ICyclicLogging
    {
        /// <summary>
        /// Gets or sets the cyclic logging settings
        /// </summary>
        CyclicLoggingSettings CyclicLogging { get; set; }
    }
}
