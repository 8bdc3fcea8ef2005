namespace ZenveTec.Settings
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    /// <summary>
    /// Interface for Bluetooth Settings
    /// </summary>
    public interface IBluetoothSettings
    {
        /// <summary>
        /// Gets the available button 1 modes.
        /// </summary>
        /// <value>
        /// The available button 1 modes.
        /// </value>
        ReadOnlyCollection<BluetoothButtonModeType> AvailableButton1Modes { get; }

        /// <summary>
        /// Gets the button 0 mode.
        /// </summary>
        /// <value>
        /// The button 0 mode.
        /// </value>
        BluetoothButtonModeType Button0Mode { get; }

        /// <summary>
        /// Gets or sets the button 1 mode.
        /// </summary>
        /// <value>
        /// The button 1 mode.
        /// </value>
        BluetoothButtonModeType Button1Mode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is button enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is button enabled; otherwise, <c>false</c>.
        /// </value>
        bool IsButtonEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is heart rate monitor enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is heart rate monitor enabled; otherwise, <c>false</c>.
        /// </value>
        bool IsHeartRateMonitorEnabled { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is obd enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is obd enabled; otherwise, <c>false</c>.
        /// </value>
        bool IsObdEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has changed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has changed; otherwise, <c>false</c>.
        /// </value>
        bool HasChanged { get; }

        /// <summary>
        /// Clears the HasChanged flags for this group of settings
        /// </summary>
        void ClearHasChanged();

        /// <summary>
        /// Resets this instance.
        /// </summary>
        void Reset();

        /// <summary>
        /// Subscribes to property change.
        /// </summary>
        /// <param name="eventHandler">The event handler.</param>
        void SubscribeToPropertyChanged(PropertyChangedEventHandler eventHandler);
    }
}
