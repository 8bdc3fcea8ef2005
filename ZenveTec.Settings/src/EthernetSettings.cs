using System;
using System.Runtime.CompilerServices;
using Racelogic.Utilities.Win;
using ZenveTec.Settings.Properties;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Describes settings for an ethernet connection. Implements the <see cref="Racelogic.Utilities.Win.BasePropertyChanged" />
    /// </summary>
    /// <seealso cref="Racelogic.Utilities.Win.BasePropertyChanged" />
    public class EthernetSettings: BasePropertyChanged
    {
        #region Fields

        /// <summary>
        /// Addresses are held as raw 32-bit values; zero means none is set.
        /// </summary>
        private uint gateway;
        private uint ipAddress;
        private uint netMask;
        /// <summary>
        /// DHCP is on from construction, so the zero addresses apply only when static settings are
        /// chosen.
        /// </summary>
        private bool useDhcp = true;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the gateway IP address.
        /// </summary>
        /// <value>
        /// The gateway IP address.
        /// </value>
        public uint Gateway
        {
            get
            {
                return this.gateway;
            }

            set
            {
                this.SetProperty(ref this.gateway, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has changed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has changed; otherwise, <c>false</c>.
        /// </value>
        public bool HasChanged { get; private set; }

        /// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        /// <value>
        /// The IP address.
        /// </value>
        public uint IpAddress
        {
            get
            {
                return this.ipAddress;
            }

            set
            {
                this.SetProperty(ref this.ipAddress, value);
            }
        }

        /// <summary>
        /// Gets or sets the net mask.
        /// </summary>
        /// <value>
        /// The net mask.
        /// </value>
        public uint NetMask
        {
            get
            {
                return this.netMask;
            }

            set
            {
                this.SetProperty(ref this.netMask, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use DHCP.
        /// </summary>
        /// <value>
        ///   <c>true</c> if using dynamic configuration to get network settings; otherwise, <c>false</c> if static settings are to be supplied.
        /// </value>
        public bool UseDhcp
        {
            get
            {
                return this.useDhcp;
            }

            set
            {
                this.SetProperty(ref this.useDhcp, value);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Clears the has changed.
        /// </summary>
        public void ClearHasChanged()
        {
            this.HasChanged = false;
        }

        /// <summary>
        /// Resets this instance back to its default IP address, gateway and net mask values to all zeros.
        /// </summary>
        public void Reset()
        {
            // Unlike the other sections, the flag is set directly here, and this class raises no
            // OnHasChanged event.
            this.UseDhcp = true;
            this.IpAddress = 0;
            this.Gateway = 0;
            this.NetMask = 0;
            this.HasChanged = false;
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
            // Equal values skip both the notification and the change flag.
            if (value.Equals(property))
            {
                return;
            }

            // Assign the property
            property = value;

            // Invoke the PropertyChanged event handler
            this.RaisePropertyChanged(propertyName);

            // Indicate something has been changed
            this.HasChanged = true;
        }

        #endregion
    }
}
