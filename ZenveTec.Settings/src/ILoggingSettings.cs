namespace ZenveTec.Settings
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Text;

    /// <summary>
    /// Interface for Data Logging settings
    /// </summary>
    public interface ILoggingSettings
    {
        /// <summary>
        /// Gets the absolute freespace minimum.
        /// </summary>
        /// <value>
        /// The absolute freespace minimum.
        /// </value>
        int AbsoluteFreespaceMinimum { get; }

        /// <summary>
        /// Gets the absolute freespace warning.
        /// </summary>
        /// <value>
        /// The absolute freespace warning.
        /// </value>
        int AbsoluteFreespaceWarning { get; }

        /// <summary>Gets the advanced logging settings.</summary>
        IAdvancedLogging AdvancedLogging { get; }

        /// <summary>
        /// Gets a value indicating whether using CAN input to name the log is allowed.
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow driver name from can in file name]; otherwise, <c>false</c>.
        /// </value>
        bool AllowDriverNameFromCanInFileName { get; }
  
        /// <summary>
        /// Gets the available modes.
        /// </summary>
        /// <value>
        /// The available modes.
        /// </value>
        ReadOnlyCollection<LogModeType> AvailableModes { get; }

        /// <summary>
        /// Gets the available date formats.
        /// </summary>
        /// <value>
        /// The available date formats.
        /// </value>
        ReadOnlyCollection<string> AvailableDateFormats { get; }

        /// <summary>
        /// Gets the available time formats.
        /// </summary>
        /// <value>
        /// The available time formats.
        /// </value>
        ReadOnlyCollection<string> AvailableTimeFormats { get; }

        /// <summary>
        /// Gets or sets the name of the base file.
        /// </summary>
        /// <value>
        /// The name of the base file.
        /// </value>
        string BaseFileName { get; set; }

        /// <summary>
        /// Gets or sets the current date format.
        /// </summary>
        /// <value>
        /// The current date format.
        /// </value>
        TimeStampDateFormat CurrentDateFormat { get; set; }

        /// <summary>
        /// Gets or sets the current time format.
        /// </summary>
        /// <value>
        /// The current time format.
        /// </value>
        TimeStampTimeFormat CurrentTimeFormat { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable data logging].
        /// </summary>
        /// <value>
        /// <c>true</c> if [disable data logging]; otherwise, <c>false</c>.
        /// </value>
        bool DisableDataLogging { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [Disable manually starting the log].
        /// </summary>
        /// <value>
        /// <c>true</c> if [Disable manually starting the log]; otherwise, <c>false</c>.
        /// </value>
        bool DisableManualOverride { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable barcode scanner].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable barcode scanner]; otherwise, <c>false</c>.
        /// </value>
        bool EnableBarcodeScanner { get; set; }

        /// <summary>
        /// Gets or sets the format separator.
        /// </summary>
        /// <value>
        /// The format separator.
        /// </value>
        string FormatSeparator { get; set; }

        /// <summary>
        /// Gets or sets the freespace minimum.
        /// </summary>
        /// <value>
        /// The freespace minimum.
        /// </value>
        int FreespaceMinimum { get; set; }

        /// <summary>
        /// Gets or sets the freespace warning.
        /// </summary>
        /// <value>
        /// The freespace warning.
        /// </value>
        int FreespaceWarning { get; set; }

        /// <summary>Gets the graphics settings.</summary>
        GraphicsSettings Graphics { get; }

        /// <summary>Gets or sets the hardware log flags.</summary>
        HardwareLogFlags HardwareLog { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance has changed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has changed; otherwise, <c>false</c>.
        /// </value>
        bool HasChanged { get; }

        /// <summary>
        /// Gets or sets a value indicating whether to include the serial number in the log file output filename.
        /// </summary>
        bool IncludeSerialNumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include time stamp].
        /// </summary>
        bool IncludeTimeStamp { get; set; }
        
        /// <summary>
        /// Changes the time stamp format for daylight saving time.
        /// </summary>
        bool IsDaylightSavingTime { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is editable.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is editable; otherwise, <c>false</c>.
        /// </value>
        bool IsEditable { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is enable barcode scanner enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enable barcode scanner enabled; otherwise, <c>false</c>.
        /// </value>
        bool IsEnableBarcodeScannerEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is include time stamp enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is include time stamp enabled; otherwise, <c>false</c>.
        /// </value>
        bool IsIncludeTimeStampEnabled { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the logger should give a warning beep when starting and stopping data logging.
        /// </summary>
        bool IsWarningBeepEnabled { get; set; }

        /// <summary>
        /// Gets or sets where to log to.
        /// </summary>
        /// <value>
        /// Where to log to.
        /// </value>
        LogToType LogTo { get; set; }

        /// <summary>
        /// Gets or sets the minimum log speed.
        /// </summary>
        /// <value>
        /// The minimum log speed.
        /// </value>
        SpeedWithHysteresis MinimumLogSpeed { get; set; }

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>
        /// The mode.
        /// </value>
        LogModeType Mode { get; set; }

        /// <summary>
        /// Gets the pre-buffer period maximum.
        /// </summary>
        /// <value>
        /// The pre-buffer period maximum.
        /// </value>
        int PreBufferPeriodMaximum { get; }

        /// <summary>
        /// Gets the pre-buffer period minimum.
        /// </summary>
        /// <value>
        /// The pre-buffer period minimum.
        /// </value>
        int PreBufferPeriodMinimum { get; }

        /// <summary>
        /// Gets or sets the pre-buffer period in seconds.
        /// </summary>
        /// <value>
        /// The pre-buffer period seconds.
        /// </value>
        int PrebufferPeriodSeconds { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [SATs lost delay enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [SATs lost delay enabled]; otherwise, <c>false</c>.
        /// </value>
        bool SatsLostDelayEnabled { get; set; }

        /// <summary>
        /// Gets or sets the SATs lost delay seconds.
        /// </summary>
        /// <value>
        /// The SATs lost delay seconds.
        /// </value>
        uint SatsLostDelaySeconds { get; set; }

        /// <summary>
        /// Gets or sets the stop log delay.
        /// </summary>
        /// <value>
        /// The stop log delay.
        /// </value>
        int StopLogDelay { get; set; }

        /// <summary>
        /// Gets or sets the time zone.
        /// </summary>
        /// <value>
        /// The time zone.
        /// </value>
        System.TimeZoneInfo TimeZone { get; set; }

        /// <summary>
        /// Gets the time zones.
        /// </summary>
        /// <value>
        /// The time zones.
        /// </value>
        ReadOnlyCollection<System.TimeZoneInfo> TimeZones { get; }

        /// <summary>
        /// Gets or sets the time stamp format.
        /// </summary>
        /// <value>
        /// The time stamp format.
        /// </value>
        TimeStampFormat TimeStampFormat { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include driver info from CAN].
        /// </summary>
        bool IncludeDriverInfoFromCan { get; set; }

        /// <summary>
        /// Clears the has changed status
        /// </summary>
        void ClearHasChanged();

        /// <summary>
        /// Called when the language has changed.
        /// </summary>
        void LanguageChanged();

        /// <summary>
        /// Resets this instance.<br />
        /// Resetting logging settings will delete pre-defined formats, reset stop log delay and reset all other
        /// values to their defaults.
        /// </summary>
        void Reset();

        /// <summary>
        /// Subscribes to property change.
        /// </summary>
        /// <param name="eventHandler">The event handler.</param>
        void SubscribeToPropertyChanged(PropertyChangedEventHandler eventHandler);

        /// <summary>Determines whether this instance is ok to save.</summary>
        /// <param name="result">The boolean result to be set when there is an error.</param>
        /// <param name="error">The string to be set when there is an error.</param>
        void IsOkToSave(ref bool result, ref StringBuilder error);
    }
}
