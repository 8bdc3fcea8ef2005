using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Racelogic.Core;
using Racelogic.Utilities.Win;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Contains a collection of Satellite settings
    /// </summary>
    /// <seealso cref="BasePropertyChanged" />
    public class SatelliteSettings : BasePropertyChanged
    {
        /// <summary>
        /// Non-editable instances always return these defaults from every getter, whatever was
        /// stored.
        /// </summary>
        private const string DefaultDynamicMode = "automotive";
        private const uint DefaultGpsTrackingMaximum = 16;
        private const uint DefaultGpsTrackingReserved = 16;
        private const uint DefaultMaximum = 12;
        private const uint DefaultMinimum = 4;
        private const uint DefaultMinimumElevation = 5;
        private const uint DefaultNavigationPeriod = 100;
        private const bool DefaultSbasEnabled = true;
        private const uint DefaultSbasTrackingMaximum = 3;
        private const uint DefaultSbasTrackingReserved = 3;
        private const SbasUsageType DefaultSbasUsage = SbasUsageType.UseRange | SbasUsageType.UseDifferentialCorrection;
        private string dynamicMode;
        private uint gpsTrackingMaximum;
        private uint gpsTrackingReserved;
        private bool hasChanged;
        private uint maximum;
        private uint minimum;
        private uint minimumElevation;
        private uint navigationPeriod;
        private bool sbasEnabled;
        private uint sbasTrackingMaximum;
        private uint sbasTrackingReserved;
        private SbasUsageType sbasUsage;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SatelliteSettings" /> class.
        /// </summary>
        /// <param name="isEditable">if set to <c>true</c> [is editable].</param>
        internal SatelliteSettings(bool isEditable = false)
        {
            this.IsEditable = isEditable;

            // The default mode is always first, so the list is never empty; read-only instances
            // offer only it.
            var availableDynamicModes = new List<string> { DefaultDynamicMode };

            // Only need this full selection when we're editing the Satellite settings
            if (isEditable)
            {
                availableDynamicModes.Add("stationary");
                availableDynamicModes.Add("portable");
                availableDynamicModes.Add("pedestrian");
                availableDynamicModes.Add("sea");
                availableDynamicModes.Add("airborne_1g");
                availableDynamicModes.Add("airborne_2g");
                availableDynamicModes.Add("airborne_4g");
            }

            this.AvailableDynamicModes = new ReadOnlyCollection<string>(availableDynamicModes);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the available dynamic modes.
        /// </summary>
        /// <value>
        /// A read-only collection of string items
        /// </value>
        public ReadOnlyCollection<string> AvailableDynamicModes { get; private set; }

        /// <summary>
        /// Gets or sets the dynamic mode.
        /// </summary>
        /// <value>
        /// The dynamic mode.
        /// </value>
        public string DynamicMode
        {
            get
            {
                // A non-editable instance reports automotive even after DynamicMode is set.
                return this.IsEditable ? this.dynamicMode : DefaultDynamicMode;
            }

            set
            {
                // A null value throws in SetProperty because Equals is called on it.
                this.SetProperty(ref this.dynamicMode, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is editable.
        /// </summary>
        /// <value>
        ///     true if this instance is editable; otherwise, false.
        /// </value>
        public bool IsEditable { get; private set; }

        /// <summary>
        /// Gets or sets the maximum satellites.
        /// </summary>
        /// <value>
        /// The maximum.
        /// </value>
        public uint Maximum
        {
            get
            {
                return this.IsEditable ? this.maximum : DefaultMaximum;
            }

            set
            {
                this.SetProperty(ref this.maximum, value);
            }
        }

        /// <summary>
        /// Gets or sets the minimum satellites.
        /// </summary>
        /// <value>
        /// The minimum.
        /// </value>
        public uint Minimum
        {
            get
            {
                return this.IsEditable ? this.minimum : DefaultMinimum;
            }

            set
            {
                this.SetProperty(ref this.minimum, value);
            }
        }

        /// <summary>
        /// Gets or sets the minimum elevation.
        /// </summary>
        /// <value>
        /// The minimum elevation.
        /// </value>
        public uint MinimumElevation
        {
            get
            {
                return this.IsEditable ? this.minimumElevation : DefaultMinimumElevation;
            }

            set
            {
                this.SetProperty(ref this.minimumElevation, value);
            }
        }

        /// <summary>
        /// Gets or sets the navigation period in hertz.
        /// </summary>
        /// <value>
        /// The navigation period is in hertz.
        /// </value>
        public uint NavigationPeriod
        {
            get
            {
                // Despite the name, the value is taken as hertz in the doc comment; the default is
                // 100.
                return this.IsEditable ? this.navigationPeriod : DefaultNavigationPeriod;
            }

            set
            {
                this.SetProperty(ref this.navigationPeriod, value);
            }
        }

        /// <summary>
        /// Gets or sets the GPS tracking maximum.
        /// </summary>
        /// <value>
        /// The GPS tracking maximum.
        /// </value>
        public uint GpsTrackingMaximum
        {
            get
            {
                return this.IsEditable ? this.gpsTrackingMaximum : DefaultGpsTrackingMaximum;
            }

            set
            {
                this.SetProperty(ref this.gpsTrackingMaximum, value);
            }
        }

        /// <summary>
        /// Gets or sets the GPS tracking reserved.
        /// </summary>
        /// <value>
        /// The GPS tracking reserved.
        /// </value>
        public uint GpsTrackingReserved
        {
            get
            {
                return this.IsEditable ? this.gpsTrackingReserved : DefaultGpsTrackingReserved;
            }

            set
            {
                this.SetProperty(ref this.gpsTrackingReserved, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether SBAS is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool SbasEnabled
        {
            get
            {
                return this.IsEditable ? this.sbasEnabled : DefaultSbasEnabled;
            }

            set
            {
                this.SetProperty(ref this.sbasEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets the SBAS tracking maximum.
        /// </summary>
        /// <value>
        /// The SBAS tracking maximum.
        /// </value>
        public uint SbasTrackingMaximum
        {
            get
            {
                return this.IsEditable ? this.sbasTrackingMaximum : DefaultSbasTrackingMaximum;
            }

            set
            {
                this.SetProperty(ref this.sbasTrackingMaximum, value);
            }
        }

        /// <summary>
        /// Gets or sets the SBAS tracking reserved.
        /// </summary>
        /// <value>
        /// The SBAS tracking reserved.
        /// </value>
        public uint SbasTrackingReserved
        {
            get
            {
                return this.IsEditable ? this.sbasTrackingReserved : DefaultSbasTrackingReserved;
            }

            set
            {
                this.SetProperty(ref this.sbasTrackingReserved, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="SbasUsageType"/>.
        /// </summary>
        /// <value>
        /// The <see cref="SbasUsageType"/>.
        /// </value>
        public SbasUsageType SbasUsage
        {
            get
            {
                // The default combines both flags, UseRange and UseDifferentialCorrection.
                return this.IsEditable ? this.sbasUsage : DefaultSbasUsage;
            }

            set
            {
                this.SetProperty(ref this.sbasUsage, value);
            }
        }
        #endregion

        #region Properties
        internal bool HasChanged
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

        #endregion

        #region Methods

        internal void ClearHasChanged()
        {
            this.HasChanged = false;
        }

        /// <summary>
        /// Writes the backing fields even when not editable, so they match the defaults if the
        /// instance later reads them. Each setter raises OnHasChanged when the value differs, and
        /// the flag is cleared at the end.
        /// </summary>
        internal void Reset()
        {
            this.DynamicMode = DefaultDynamicMode;
            this.GpsTrackingMaximum = DefaultGpsTrackingMaximum;
            this.GpsTrackingReserved = DefaultGpsTrackingReserved;
            this.Maximum = DefaultMaximum;
            this.Minimum = DefaultMinimum;
            this.MinimumElevation = DefaultMinimumElevation;
            this.NavigationPeriod = DefaultNavigationPeriod;
            this.SbasEnabled = DefaultSbasEnabled;
            this.SbasTrackingMaximum = DefaultSbasTrackingMaximum;
            this.SbasTrackingReserved = DefaultSbasTrackingReserved;
            this.SbasUsage = DefaultSbasUsage;

            this.ClearHasChanged();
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
            // All values here are uint, bool, string or enum; only a null string could make this
            // throw.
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
        public Guid HasChangedIdentifier => Guid.Parse("{12B356B9-A663-4991-8205-0FAF0801741A}");

        /// <inheritdoc />
        public event EventHandler<HasChangedEventArgs> OnHasChanged;

        #endregion

        #endregion
    }
}
