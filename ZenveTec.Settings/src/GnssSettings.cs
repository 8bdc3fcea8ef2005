using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Core;
using Racelogic.Utilities.Win;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Contains a collection of Satellite settings
    /// </summary>
    /// <seealso cref="BasePropertyChanged" />
    public class GnssSettings : BasePropertyChanged
    {
        #region Fields

        private DgpsModeType dgpsMode;
        private bool hasChanged;
        private double headingLockSpeed;
        private VideoVBoxType videoVBox;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GnssSettings" /> class.
        /// </summary>
        /// <param name="canEditSatelliteSettings">
        /// If set to true indicates that this instance will be used for editing purposes and the ItemsSource bindings
        /// will be allowed to update the Satellite settings via two-way binding.
        /// If set to false will not be editable via two-way binding (e.g. can only change this via the methods within)
        /// and all methods will return default values.
        /// </param>
        public GnssSettings(bool canEditSatelliteSettings = false)
        {
            this.SatelliteSettings = new SatelliteSettings(canEditSatelliteSettings);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the available differential GNSS modes.
        /// </summary>
        /// <value>
        /// The <see cref="DgpsModeType"/>.
        /// </value>
        public ReadOnlyCollection<DgpsModeType> AvailableDgpsModes
        {
            get
            {
                var availableDgpsModes = new List<DgpsModeType>();
                foreach (DgpsModeType item in Enum.GetValues(typeof(DgpsModeType)))
                {
                    // Every DGPS mode is offered only for Vvb20Hz_Hemisphere; all other receivers
                    // get None alone.
                    if ((this.videoVBox == VideoVBoxType.Vvb20Hz_Hemisphere) || (item == DgpsModeType.None))
                    {
                        availableDgpsModes.Add(item);
                    }
                }

                return new ReadOnlyCollection<DgpsModeType>(availableDgpsModes);
            }
        }

        /// <summary>
        /// Gets the available VideoVBox types.
        /// </summary>
        /// <value>The available VideoVBox types.</value>
        public ReadOnlyCollection<VideoVBoxType> AvailableVideoVboxTypes
        {
            get
            {
                // Only Vvb10Hz_UBlox is offered, even though VideoVBox accepts any value.
                return new ReadOnlyCollection<VideoVBoxType>(new List<VideoVBoxType> { VideoVBoxType.Vvb10Hz_UBlox });
            }
        }
        /// <summary>
        /// Gets or sets the GNSS device <see cref="DgpsModeType" />.
        /// </summary>
        /// <value>
        /// The <see cref="DgpsModeType"/>.
        /// </value>
        public DgpsModeType DgpsMode
        {
            get
            {
                return this.dgpsMode;
            }

            set
            {
                this.SetProperty(ref this.dgpsMode, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has changed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has changed; otherwise, <c>false</c>.
        /// </value>
        public bool HasChanged
        {
            get
            {
                // Edits in the nested satellite settings count as edits here as well.
                return this.hasChanged || this.SatelliteSettings.HasChanged;
            }

            private set
            {
                this.hasChanged = value;
            }
        }

        /// <summary>
        /// Gets or sets the heading lock speed in kilometres per hour.
        /// </summary>
        /// <value>
        /// The speed that heading lock becomes active at.
        /// </value>
        public double HeadingLockSpeed
        {
            get
            {
                return this.headingLockSpeed;
            }

            set
            {
                this.SetProperty(ref this.headingLockSpeed, value);
            }
        }

        /// <summary>
        /// Gets the Satellite settings object.
        /// </summary>
        /// <value>
        /// A SatelliteSettings object.
        /// </value>
        public SatelliteSettings SatelliteSettings { get; private set; }

        /// <summary>
        /// Gets or sets the VideoVBox type.
        /// </summary>
        /// <value>
        /// The VideoVBox type.
        /// </value>
        public VideoVBoxType VideoVBox
        {
            get
            {
                return this.videoVBox;
            }

            set
            {
                // Unlike the other setters this skips the equality check and OnHasChanged, so
                // assigning the same value still marks the settings changed.
                this.videoVBox = value;
                this.RaisePropertyChanged(nameof(this.VideoVBox));

                // Notify the available Dgps modes changed
                this.RaisePropertyChanged(nameof(this.AvailableDgpsModes));

                this.HasChanged = true;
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
            // ReSharper disable once UseNullPropagation
            if (this.SatelliteSettings != null)
            {
                this.SatelliteSettings.ClearHasChanged();
            }
        }
        
        /// <summary>
        /// Resets this instance back to its default values.
        /// </summary>
        public void Reset()
        {
            // VideoVBox is left alone on reset, yet None stays valid for every receiver type.
            this.DgpsMode = DgpsModeType.None;
            this.HeadingLockSpeed = 0.0;

            this.SatelliteSettings.Reset();

            // Clears the nested satellite flag too, so reset values are not reported as edits.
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
        public Guid HasChangedIdentifier => Guid.Parse("{9CE807CA-DDD7-4F53-8B68-169BBDC1117F}");

        /// <inheritdoc />
        public event EventHandler<HasChangedEventArgs> OnHasChanged;

        #endregion

        #endregion
    }
}
