using System;
using System.Collections.ObjectModel;
using Racelogic.Utilities.Win;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Maintains a G-ball axis's parameter and display properties.
    /// </summary>
    public class GBallAxis : BasePropertyChanged, IGBallAxis
    {
        private FillDirectionType increaseDirection;
        private ParameterProperties parameter;
        private MinMaxTestValue range;

        /// <summary>
        /// Initialises a new instance of the <see cref="GBallAxis"/> class.
        /// </summary>
        /// <param name="title">The title of the axis.</param>
        /// <param name="parameterSource">The parameter source.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="minimum">The minimum.</param>
        /// <param name="maximum">The maximum.</param>
        /// <param name="fillDirections">The available fill directions.</param>
        internal GBallAxis(string title, ParameterSourceType parameterSource, object parameter, double minimum, double maximum, System.Collections.Generic.IList<FillDirectionType> fillDirections)
        {            
            this.Title = title;
            // The range is created from the given minimum and maximum before the parameter so both
            // exist for ClearHasChanged.
            range = new MinMaxTestValue(minimum, maximum);
            this.parameter = new ParameterProperties(ElementType.GBall);
            this.parameter.ParameterSource = parameterSource;
            this.parameter.Parameter = parameter;
            this.AvailableDirections = new ReadOnlyCollection<FillDirectionType>(fillDirections);
            // The first available direction is the default, so fillDirections must hold at least
            // one entry or this throws.
            this.increaseDirection = fillDirections[0];
        }

        /// <summary>
        /// Gets the axis's available directions.
        /// </summary>
        public ReadOnlyCollection<FillDirectionType> AvailableDirections { get; private set; }

        /// <summary>
        /// Set only by IncreaseDirection; parameter and range changes are tracked by their own
        /// objects.
        /// </summary>
        internal bool HasChanged { get; private set; }

        /// <summary>
        /// Gets or sets the fill direction of the axis's increase direction.
        /// </summary>
        public FillDirectionType IncreaseDirection
        {
            get
            { 
                return this.increaseDirection; 
            }
            set
            {
                // Only a different direction raises a notification and marks the axis changed.
                if (value != this.increaseDirection)
                {
                    this.increaseDirection = value;
                    this.RaisePropertyChanged("IncreaseDirection");
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets the axis's test parameter.
        /// </summary>
        public ParameterProperties Parameter 
        { 
            get
            { 
                return this.parameter; 
            } 
        }

        /// <summary>
        /// Gets the axis's range.
        /// </summary>
        public MinMaxTestValue Range 
        { 
            get
            { 
                return this.range; 
            } 
        }

        /// <summary>
        /// Gets the axis's title.
        /// </summary>
        public string Title { get; private set; }

        #region IGBallAxis members

        IParameterProperties IGBallAxis.Parameter 
        { 
            get 
            { 
                return this.parameter; 
            } 
        }

        double IGBallAxis.Minimum 
        { 
            get
            { 
                return this.range.Minimum; 
            } 
        }
        
        double IGBallAxis.Maximum 
        { 
            get 
            { 
                return this.range.Maximum; 
            } 
        }

        #endregion

        /// <summary>
        /// Clears the parameter and range flags as well as this axis's own, so the axis and its
        /// parts all read as unchanged afterwards.
        /// </summary>
        internal void ClearHasChanged()
        {
            parameter.ClearHasChanged();
            range.ClearHasChanged();
            HasChanged = false;
        }
        
        /// <summary>
        /// Values are copied onto the existing parameter rather than replacing it, so bindings to
        /// Parameter stay attached; the load itself is not counted as a change.
        /// </summary>
        internal void LoadParameterProperties(ParameterProperties properties)
        {
            Parameter.ParameterSource = properties.ParameterSource;
            Parameter.Parameter = properties.Parameter;
            Parameter.AccelerationUnits = properties.AccelerationUnits;
            Parameter.DistanceUnits = properties.DistanceUnits;
            Parameter.SpeedUnits = properties.SpeedUnits;
            Parameter.PerformanceTestDisplay = properties.PerformanceTestDisplay;
            Parameter.ClearHasChanged();
        }
    }
}
