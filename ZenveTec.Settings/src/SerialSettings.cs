/*
 * Holds serial-port settings: which SerialApplicationType runs on the port, and receive and
 * transmit buffer sizes for Oled and Vbox. When IsEditable is false, the buffer getters ignore
 * stored values and return the defaults, although the setters still store and report changes.
 * Every setter goes through SetProperty, which acts only when the value really differs. It raises
 * OnHasChanged with the old value, stores the new one, raises PropertyChanged and sets HasChanged.
 * Reset restores the defaults and then clears HasChanged, so a reset is not left as a pending
 * change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Racelogic.Core;
using Racelogic.CanPackage;
using Racelogic.DataSource;
using Racelogic.Permissions;
using Racelogic.Utilities.Win;
using ZenveTec.Settings;

namespace ZenveTec.Settings
{
    using System;

    public class SerialSettings : BasePropertyChanged
    {
        /// <summary>
        /// These defaults are what the buffer getters return whenever the settings are not
        /// editable.
        /// </summary>
        private const int DefaultOledRxBufferSize = 2132;
        private const int DefaultOledTxBufferSize = 2132;
        private const int DefaultVboxRxBufferSize = 1024;
        private const int DefaultVboxTxBufferSize = 1024;
        private bool hasChanged;
        private SerialApplicationType serialApplication;
        private int oledRxBufferSize = DefaultOledRxBufferSize;
        private int oledTxBufferSize = DefaultOledTxBufferSize;
        private int vboxRxBufferSize = DefaultVboxRxBufferSize;
        private int vboxTxBufferSize = DefaultVboxTxBufferSize;

        public SerialSettings(bool isEditable = false)
        {
            this.IsEditable = isEditable;
            // Only None and Oled are offered as serial applications.
            this.AvailableSerialApplications = new ReadOnlyCollection<SerialApplicationType>(new List<SerialApplicationType> { SerialApplicationType.None, SerialApplicationType.Oled });
        }

        public ReadOnlyCollection<SerialApplicationType> AvailableSerialApplications { get; private set; }

        public bool HasChanged
        {
            get { return hasChanged; }
            set { hasChanged = value; }
        }

        public bool IsEditable { get; private set; }

        public int OledRxBufferSize
        {
            // Example: with IsEditable false and a stored value of 4096, the getter still returns
            // 2132.
            get { return !IsEditable ? DefaultOledRxBufferSize : oledRxBufferSize; }
            set { SetProperty(ref oledRxBufferSize, value); }
        }

        public int OledTxBufferSize
        {
            get { return !IsEditable ? DefaultOledTxBufferSize : oledTxBufferSize; }
            set { SetProperty(ref oledTxBufferSize, value); }
        }

        public SerialApplicationType SerialApplication
        {
            get { return serialApplication; }
            set { SetProperty(ref serialApplication, value); }
        }

        public int VBoxChannels1 => 134218239;

        public int VBoxChannels2 => 0;

        public int VboxRxBufferSize
        {
            get { return !IsEditable ? DefaultVboxRxBufferSize : vboxRxBufferSize; }
            set { SetProperty(ref vboxRxBufferSize, value); }
        }

        public int VboxTxBufferSize
        {
            get { return !IsEditable ? DefaultVboxTxBufferSize : vboxTxBufferSize; }
            set { SetProperty(ref vboxTxBufferSize, value); }
        }

        public void ClearHasChanged()
        {
            HasChanged = false;
        }

        public void Reset()
        {
            OledRxBufferSize = DefaultOledRxBufferSize;
            OledTxBufferSize = DefaultOledTxBufferSize;
            // Reset selects Oled. Each value here that differs still raises OnHasChanged, even
            // though HasChanged is cleared at the end.
            SerialApplication = SerialApplicationType.Oled;
            VboxRxBufferSize = DefaultVboxRxBufferSize;
            VboxTxBufferSize = DefaultVboxTxBufferSize;
            ClearHasChanged();
        }

        protected void SetProperty<T>(ref T property, T value, [CallerMemberName]string propertyName = null)
        {
            // Every caller in this class passes an int or an enum, so value is never null here.
            if (!value.Equals(property))
            {
                // The old value is sent as text before the assignment. CallerMemberName supplies
                // the calling property's name.
                OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, property.ToString()));
                property = value;
                RaisePropertyChanged(propertyName);
                HasChanged = true;
            }
        }

        public Guid HasChangedIdentifier => Guid.Parse("{5772F7BB-9593-4087-8838-AF6A71573A8B}");

        public event EventHandler<HasChangedEventArgs> OnHasChanged;
    }
}
