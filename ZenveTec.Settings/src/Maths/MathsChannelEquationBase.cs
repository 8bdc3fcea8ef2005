/*
 * Holds one maths channel definition (a name, an expression string, a units label, and speed,
 * distance and acceleration unit choices) and raises change notifications when any of these except
 * the element list is set to a new value. Setting any of the three unit properties also overwrites
 * a static default shared by all instances. Each new instance starts its unit fields from those
 * defaults, so the last unit picked on any channel carries over to channels created afterwards.
 * The display form of the expression is the stored expression unless a subclass overrides it.
 */
using System.Collections.ObjectModel;
using Racelogic.Utilities.Win;
using Racelogic.DataSource;
using Racelogic.WPF.Controls;

namespace ZenveTec.Settings.Maths
{
    public class MathsChannelEquationBase : BasePropertyChanged, IMathsChannel
    {
        /// <summary>
        /// Shared last-chosen units. The unit setters write them and only the field initialisers
        /// below read them, so a change affects instances built later, not existing ones.
        /// </summary>
        private static AccelerationUnit DefaultAccelerationUnits;
        private static DistanceUnit DefaultDistanceUnits;
        private static SpeedUnit DefaultSpeedUnits;

        private string name;
        private string units = "";
        private string expression = "";
        /// <summary>
        /// Field initialisers run at construction, so these capture whatever defaults are current
        /// at that moment. Before any unit setter has run, they hold each enum's default value.
        /// </summary>
        private AccelerationUnit accelerationUnits = DefaultAccelerationUnits;
        private DistanceUnit distanceUnits = DefaultDistanceUnits;
        private SpeedUnit speedUnits = DefaultSpeedUnits;
        private ReadOnlyCollection<ExpressionElement> elementsUsed;

        public MathsChannelEquationBase(string name, string expression)
        {
            // Spaces become underscores, so "Lap Time" gives "Lap_Time", and a null name stays
            // null. The Name setter does not apply this replacement.
            this.name = name?.Replace(" ", "_");
            this.expression = expression;
        }

        public virtual string Name
        {
            get
            {
                return name;
            }
            set
            {
                // The equality guard stops a repeated assignment of the same value from raising
                // PropertyChanged.
                if (value != name)
                {
                    name = value;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        public virtual string Expression
        {
            get
            {
                return expression;
            }
            set
            {
                if (value != expression)
                {
                    expression = value;
                    RaisePropertyChanged(nameof(Expression));
                }
            }
        }

        /// <summary>
        /// This is a virtual hook: the base returns Expression unchanged. No notification is raised
        /// for it when Expression changes.
        /// </summary>
        public virtual string EnglishFormattedExpression
        {
            get
            {
                return Expression;
            }
        }

        public virtual string Units
        {
            get
            {
                return units;
            }
            set
            {
                if (value != units)
                {
                    units = value;
                    RaisePropertyChanged(nameof(Units));
                }
            }
        }

        public virtual SpeedUnit SpeedUnits
        {
            get
            {
                return speedUnits;
            }
            set
            {
                if (value != speedUnits)
                {
                    speedUnits = value;
                    // This also updates the shared default, so instances created afterwards start
                    // in this unit.
                    DefaultSpeedUnits = value;
                    RaisePropertyChanged(nameof(SpeedUnits));
                }
            }
        }

        public virtual DistanceUnit DistanceUnits
        {
            get
            {
                return distanceUnits;
            }
            set
            {
                if (value != distanceUnits)
                {
                    distanceUnits = value;
                    DefaultDistanceUnits = value;
                    RaisePropertyChanged(nameof(DistanceUnits));
                }
            }
        }

        public virtual AccelerationUnit AccelerationUnits
        {
            get
            {
                return accelerationUnits;
            }
            set
            {
                if (value != accelerationUnits)
                {
                    accelerationUnits = value;
                    DefaultAccelerationUnits = value;
                    RaisePropertyChanged(nameof(AccelerationUnits));
                }
            }
        }

        public virtual ReadOnlyCollection<ExpressionElement> ElementsUsed
        {
            get
            {
                return elementsUsed;
            }
            set
            {
                // Unlike the other setters, this one has no equality check and no change
                // notification. The reference is stored as given, null included.
                elementsUsed = value;
            }
        }
    }
}
