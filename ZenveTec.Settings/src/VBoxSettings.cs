/*
 * Holds VBOX settings: four smoothing levels, a static-target switch, and owned GeoFencing and
 * StaticPoint objects. HasChanged is true if its own flag or either child's flag is set, and
 * ClearHasChanged clears all three. Scalar setters go through SetProperty, which acts only when
 * the value differs: it raises OnHasChanged with the old value, then PropertyChanged, and sets the
 * local flag. Reset resets both children and restores the smoothing defaults 5, 2, 5 and 1. It
 * does not clear the flags, so HasChanged reads true afterwards because StaticTarget.Reset always
 * marks the point changed.
 */
using System;
using System.Runtime.CompilerServices;
using Racelogic.Core;
using Racelogic.Utilities.Win;

namespace ZenveTec.Settings
{
    public class VBoxSettings : BasePropertyChanged
    {
        /// <summary>
        /// Static range bounds published for the smoothing values, 0 to 10. SetProperty itself does
        /// not apply them.
        /// </summary>
        public static int MinimumSmoothing { get; } = 0;

        public static int MaximumSmoothing { get; } = 10;

        private bool hasChanged;

        private bool isStaticTargetEnabled;

        private GeoFencing geoFencing = new GeoFencing();

        private uint smoothingLateralAcceleration = 5;

        private uint smoothingLongitudinalAcceleration = 2;

        private uint smoothingRadiusOfTurn = 5;

        private uint smoothingSpeed = 1;

        private StaticPoint staticTarget = new StaticPoint();

        public VBoxSettings(bool isEditable = false, bool allowGeoFencing = false, bool allowStaticTargets = false)
        {
            this.IsEditable = isEditable;
            AllowGeoFencing = allowGeoFencing;
            AllowStaticTargets = allowStaticTargets;
        }

        public bool AllowGeoFencing { get; private set; }

        public bool AllowStaticTargets { get; private set; }

        public virtual GeoFencing GeoFencing => geoFencing;

        public bool HasChanged
        {
            // Example: the local flag is false but the static target was edited, so this returns
            // true.
            get { return hasChanged || GeoFencing.HasChanged || StaticTarget.HasChanged; }
            private set { hasChanged = value; }
        }

        public bool IsEditable { get; private set; }

        public bool IsStaticTargetEnabled
        {
            get { return isStaticTargetEnabled; }
            set { SetProperty(ref isStaticTargetEnabled, value); }
        }

        public uint SmoothingLateralAcceleration
        {
            get => smoothingLateralAcceleration;

            set => SetProperty(ref smoothingLateralAcceleration, value);
        }

        public uint SmoothingLongitudinalAcceleration
        {
            get => smoothingLongitudinalAcceleration;

            set => SetProperty(ref smoothingLongitudinalAcceleration, value);
        }

        public uint SmoothingRadiusOfTurn
        {
            get => smoothingRadiusOfTurn;

            set => SetProperty(ref smoothingRadiusOfTurn, value);
        }

        public uint SmoothingSpeed
        {
            get => smoothingSpeed;

            set => SetProperty(ref smoothingSpeed, value);
        }

        public StaticPoint StaticTarget
        { get { return staticTarget; } set { staticTarget = value; RaisePropertyChanged("StaticTarget"); } }

        public void ClearHasChanged()
        {
            GeoFencing.ClearHasChanged();
            StaticTarget.ClearHasChanged();
            HasChanged = false;
        }

        public void Reset()
        {
            GeoFencing.Reset();
            StaticTarget.Reset();
            IsStaticTargetEnabled = false;
            SmoothingLateralAcceleration = 5;
            SmoothingLongitudinalAcceleration = 2;
            SmoothingRadiusOfTurn = 5;
            SmoothingSpeed = 1;
        }

        /// <summary>
        /// Lets a derived class change the geofencing permission after construction. It raises
        /// PropertyChanged so bindings refresh.
        /// </summary>
        protected void UpdateAllowGeoFencing(bool value)
        {
            AllowGeoFencing = value;
            RaisePropertyChanged("AllowGeoFencing");
        }

        /// <summary>
        /// Comparing before acting means an equal value raises no events and leaves HasChanged as
        /// it was.
        /// </summary>
        protected void SetProperty<T>(ref T property, T value, [CallerMemberName]string propertyName = null)
        {
            if (!value.Equals(property))
            {
                OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, property.ToString()));
                property = value;
                RaisePropertyChanged(propertyName);
                HasChanged = true;
            }
        }

        public Guid HasChangedIdentifier => Guid.Parse("{A7AFFD02-7D5A-4AEE-80F0-CB4A9DF51BED}");

        public event EventHandler<HasChangedEventArgs> OnHasChanged;
    }
}
