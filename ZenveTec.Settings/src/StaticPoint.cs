/*
 * Holds a named geographic point: latitude, longitude and elevation. Every setter marks HasChanged
 * and raises PropertyChanged without comparing to the current value, so assigning the same value
 * still counts as a change. The constructors set the fields directly and leave HasChanged false.
 * An owner such as VBoxSettings reads HasChanged and calls ClearHasChanged.
 */
using System.Runtime.CompilerServices;
using Racelogic.Core;
using Racelogic.Utilities.Win;
using Racelogic.FileRoutines;
using System.Xml.Schema;

namespace ZenveTec.Settings
{
    public class StaticPoint : BasePropertyChanged
    {
        private double elevationMetres;
        private double latitudeDegrees;
        private double longitudeDegrees;
        private string name;

        public StaticPoint()
        {
        }

        public StaticPoint(double latitudeDegrees, double longitudeDegrees, double elevationMetres, string name = "")
        {
            this.name = name;
            this.latitudeDegrees = latitudeDegrees;
            this.longitudeDegrees = longitudeDegrees;
            this.elevationMetres = elevationMetres;
        }

        public double ElevationMetres
        {
            get { return elevationMetres; }
            set
            {
                elevationMetres = value;
                HasChanged = true;
                RaisePropertyChanged("ElevationMetres");
            }
        }

        /// <summary>
        /// Only this class's setters set the flag. Outside code can only clear it, through
        /// ClearHasChanged.
        /// </summary>
        public bool HasChanged { get; private set; }

        /// <summary>
        /// The all-zero point counts as unset. For example (0, 0, 0) is invalid, while (0, 0, 12.5)
        /// is valid because the elevation is non-zero.
        /// </summary>
        public bool IsValid => LatitudeDegrees != 0.0 || LongitudeDegrees != 0.0 || ElevationMetres != 0.0;

        public double LatitudeDegrees
        {
            get { return latitudeDegrees; }
            set
            {
                latitudeDegrees = value;
                HasChanged = true;
                RaisePropertyChanged("LatitudeDegrees");

            }
        }

        public double LongitudeDegrees
        {
            get { return longitudeDegrees; }
            set
            {
                longitudeDegrees = value;
                HasChanged = true;
                RaisePropertyChanged("LongitudeDegrees");

            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                HasChanged = true;
                RaisePropertyChanged("Name");

            }
        }

        public void ClearHasChanged()
        {
            HasChanged = false;
        }

        public void Reset()
        {
            // Reset goes through the setters, so it leaves HasChanged true. Call ClearHasChanged
            // afterwards to get an unmodified state.
            Name = "";
            ElevationMetres = 0;
            LatitudeDegrees = 0;
            LongitudeDegrees = 0;
        }
    }
}
