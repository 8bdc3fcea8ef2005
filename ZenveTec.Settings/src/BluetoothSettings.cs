using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Racelogic.Utilities.Win;
using ZenveTec.Settings.Properties;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Contains a collection of Bluetooth settings
    /// </summary>
    /// <seealso cref="BasePropertyChanged" />
    /// <seealso cref="IBluetoothSettings"/>
    public class BluetoothSettings : BasePropertyChanged, IBluetoothSettings
    {
        #region Fields

        private bool hasChanged;
        private bool isButtonEnabled;

        private bool isHeartRateMonitorEnabled;

        // 0 = Toggle Logging, 1 = Marker
        private BluetoothButtonModeType button0Mode = BluetoothButtonModeType.ToggleLogging;
        // 0 = Toggle Logging, 1 = Marker
        private BluetoothButtonModeType button1Mode = BluetoothButtonModeType.Marker;

        //Function for intance of Obd signal count.
        private Func<int> obdSignalCount = () => 0;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BluetoothSettings" /> class.
        /// </summary>
        public BluetoothSettings()
        {
            // Button 1 may only be a marker or set gates; ToggleLogging is left out because button
            // 0 already holds it.
            var availableButton1Modes = new List<BluetoothButtonModeType>
            {
                BluetoothButtonModeType.Marker,
                BluetoothButtonModeType.SetGates
            };

            this.AvailableButton1Modes = new ReadOnlyCollection<BluetoothButtonModeType>(availableButton1Modes);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the available button1 modes.
        /// </summary>
        /// <value>
        /// A read-only collection of BluetoothButtonModeType items.
        /// </value>
        public ReadOnlyCollection<BluetoothButtonModeType> AvailableButton1Modes { get; private set; }

        /// <summary>
        /// Gets the button0 mode.
        /// </summary>
        /// <value>
        /// The button0 mode.
        /// </value>
        public BluetoothButtonModeType Button0Mode => this.button0Mode;
        /// <summary>
        /// Gets or sets the button1 mode.
        /// </summary>
        /// <value>
        /// The button1 mode.
        /// </value>
        public BluetoothButtonModeType Button1Mode
        {
            get
            {
                return this.button1Mode;
            }

            set
            {
                this.SetProperty(ref this.button1Mode, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is button enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is button enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsButtonEnabled
        {
            get
            {
                return this.isButtonEnabled;
            }

            set
            {
                this.SetProperty(ref this.isButtonEnabled, value);

                // Turning the buttons off also puts button 1 back to Marker, so a later enable
                // starts from the default mode.
                if (!value)
                {
                    this.Button1Mode = BluetoothButtonModeType.Marker;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is heart rate monitor enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is heart rate monitor enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsHeartRateMonitorEnabled
        {
            get
            {
                return this.isHeartRateMonitorEnabled;
            }

            set
            {
                this.SetProperty(ref this.isHeartRateMonitorEnabled, value);
            }
        }

        /// <summary>
        /// Sets the OBD signal source.
        /// </summary>
        /// <param name="getSignalCount">The get signal count.</param>
        public void SetObdSignalSource(Func<int> getSignalCount)
        {
            // A null source falls back to a zero count, so IsObdEnabled reads false instead of
            // throwing.
            this.obdSignalCount = getSignalCount ?? (() => 0);
        }

        /// <summary>
        /// Gets a value indicating whether it has an Obd scene assigned to it.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has OBD signals; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsObdEnabled
        {
            get
            {
                // The count is fetched on every read, so it follows the current OBD signals rather
                // than a snapshot.
                return this.obdSignalCount() > 0;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets or sets a value indicating whether this instance has changed.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance has changed; otherwise, <c>false</c>.
        /// </value>
        public bool HasChanged
        {
            get
            {
                return this.hasChanged;
            }

            set
            {
                this.hasChanged = value;
            }
        }

        /// <summary>
        /// Clears the has changed.
        /// </summary>
        public void ClearHasChanged()
        {
            this.HasChanged = false;
        }

        /// <summary>
        /// Resets this instance back to its default values.
        /// </summary>
        public void Reset()
        {
            // IsButtonEnabled false already resets Button1Mode; the explicit line below still
            // covers the case where the buttons were already off and the setter returned early.
            this.IsButtonEnabled = false;
            this.IsHeartRateMonitorEnabled = false;
            this.Button1Mode = BluetoothButtonModeType.Marker;
            // Clears the flag last so the reset assignments are not reported as edits.
            this.ClearHasChanged();
        }

        /// <summary>
        /// Subscribes to property changed.
        /// </summary>
        /// <param name="eventHandler">The event handler.</param>
        public void SubscribeToPropertyChanged(PropertyChangedEventHandler eventHandler)
        {
            // Handlers are never removed here, so this object keeps each subscriber alive as long
            // as it lives.
            this.PropertyChanged += eventHandler;
        }

        #endregion

        #region Support Code

        /// <summary>
        /// A generic method that updates the <see cref="BasePropertyChanged.PropertyChanged" /> event handler with the
        /// name of the property that was sent in. It also checks to see if the value is different, and if so then
        /// it changes the value of the property.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="property">The property.</param>
        /// <param name="value">The value.</param>
        /// <param name="propertyName">Property name, leave null to take property name from CallerMemberName.</param>
        // ReSharper disable once IdentifierTypo
        private void SetProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null)
        {
            if (value.Equals(property))
            {
                return;
            }

            // Event that indicates something has been changed
            this.OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, property.ToString()));

            // Assign the property
            property = value;

            // Invoke the PropertyChanged event handler
            this.RaisePropertyChanged(propertyName);

            // Indicate something has been changed
            this.HasChanged = true;
        }

        #region IOutputLog Implementation

        /// <inheritdoc />
        public Guid HasChangedIdentifier => Guid.Parse("{4C00A258-EB86-481B-80A1-70D2EA7EA9FF}");

        /// <inheritdoc />
        public event EventHandler<HasChangedEventArgs> OnHasChanged;

        #endregion

        #endregion
    }

}
