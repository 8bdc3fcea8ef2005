/*
 * Holds geofencing settings: a collection of KmlData regions and a satellite timeout. Edits are
 * tracked in a HasChanged flag that the owner clears with ClearHasChanged. Changing
 * SatelliteTimeout first raises OnHasChanged with the previous value, then stores the new value
 * and raises PropertyChanged. Reset restores a 5000 timeout and empties the current Regions
 * collection in place.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Racelogic.Core;
using Racelogic.Utilities.Win;
using Racelogic.FileRoutines;


namespace ZenveTec.Settings
{
    using System;

    public class GeoFencing : BasePropertyChanged
    {
        private bool hasChanged;

        private uint satelliteTimeout;

        private ObservableCollection<KmlData> regions = new ObservableCollection<KmlData>();

        public GeoFencing()
        {
        }

        public ObservableCollection<KmlData> Regions
        {
            get => regions;

            set
            {
                regions = value;
                // Assigning a collection marks the settings changed, even if it is the same
                // instance. Adding or removing items inside the collection does not set
                // HasChanged.
                HasChanged = true;
                RaisePropertyChanged("Regions");
            }
        }

        public uint SatelliteTimeout
        {
            get => satelliteTimeout;

            set
            {
                if (value != satelliteTimeout)
                {
                    // The event is raised before the assignment, so its text is the old value.
                    // Example: changing 5000 to 8000 reports "5000".
                    OnHasChanged?.Invoke(this, new HasChangedEventArgs("SatelliteTimeout", satelliteTimeout.ToString()));
                    satelliteTimeout = value;
                    HasChanged = true;
                    RaisePropertyChanged("SatelliteTimeout");
                    HasChanged = true;
                }
            }
        }

        public bool HasChanged
        {
            get { return hasChanged; }
            set { hasChanged = value; }
        }

        public void ClearHasChanged()
        {
            HasChanged = false;
        }

        public void Reset()
        {
            SatelliteTimeout = 5000;
            // Clear works on the existing collection instead of going through the Regions setter,
            // so this line raises no PropertyChanged and sets no HasChanged.
            Regions.Clear();
        }
        public Guid HasChangedIdentifier => Guid.Parse("{05FF610F-A802-4172-8B5E-F7B8446659F3}");

        public event EventHandler<HasChangedEventArgs> OnHasChanged;
    }
}
