namespace ZenveTec
{
    using System;
    using System.ComponentModel;
    using System.Windows.Threading;
    using Racelogic.Core;
    using Racelogic.DataSource;
    using Racelogic.Utilities;
    using Racelogic.Utilities.Win;
    using ZenveTec.Properties;
    using ZenveTec.Settings;

    /// <summary>
    /// Class PerformanceTest.
    /// </summary>
    /// <seealso cref="ZenveTec.Settings.PerformanceTestBase" />
    /// <seealso cref="System.ICloneable" />
    public class PerformanceTest : PerformanceTestBase, ICloneable
    {
        /// <summary>
        /// Sets any start, mid or end value that is infinity or NaN to zero.
        /// </summary>
        private static PerformanceTest.CheckTestDataIsValid CheckTest = new PerformanceTest.CheckTestDataIsValid(test =>
        {
            if (double.IsInfinity(test.StartSpeed) || double.IsNaN(test.StartSpeed))
            {
                test.StartSpeed = 0;
            }

            if (double.IsInfinity(test.MidSpeed) || double.IsNaN(test.MidSpeed))
            {
                test.MidSpeed = 0;
            }

            if (double.IsInfinity(test.EndValue) || double.IsNaN(test.EndValue))
            {
                test.EndValue = 0;
            }
        });

        /// <summary>
        /// Backing field for <see cref="HasChanged"/>.
        /// </summary>
        private bool hasChanged;

        /// <summary>
        /// Set to true to suppress OnChanged raising.
        /// </summary>
        private bool SupressOnChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="PerformanceTest"/> class.
        /// </summary>
        /// <param name="startSpeed">The start speed.</param>
        /// <param name="endValue">The end speed or time.</param>
        /// <param name="endType">The end type.</param>
        /// <param name="midSpeed">The mid speed.</param>
        /// <param name="useMidSpeed">The use mid speed.</param>
        /// <param name="useOneFootRollout">The use one foot rollout.</param>
        /// <param name="speedUnits">The speed units.</param>
        /// <param name="distanceUnits">The distance units.</param>
        internal PerformanceTest(double startSpeed, double endValue, PerformanceTestEndType endType, double midSpeed, bool useMidSpeed, bool useOneFootRollout, SpeedUnit speedUnits, Racelogic.DataSource.DistanceUnit distanceUnits)
            : base(startSpeed, endValue, endType, midSpeed, useMidSpeed, useOneFootRollout, speedUnits, distanceUnits)
        {
            // Any other property change also raises Description, so its text stays current.
            this.PropertyChanged += this.PerformanceTestPropertyChanged;
        }

        /// <summary>
        /// Performance test constructor.
        /// </summary>
        /// <param name="testType">Performance test type</param>
        /// <param name="speedUnits">Speed Units type. Only in use when testType is user defined, in other circumstances, this will be ignored.</param>
        internal PerformanceTest(PerformanceTestType testType, SpeedUnit speedUnits = default)
            : base(testType, speedUnits)
        {
            this.PropertyChanged += this.PerformanceTestPropertyChanged;
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description => this.ToString();

        /// <summary>
        /// Gets or sets the speed or time which will end the test.
        /// </summary>
        /// <value>The end speed/time.</value>
        public override double EndValue
        {
            get => base.EndValue;
            set
            {
                base.EndValue = value;
                this.HasChanged = true;
                // The NaN and infinity check is queued on the dispatcher, so the bad value holds
                // briefly before it is replaced by 0.
                PerformanceTest.CheckForInfinityAndNan check = new PerformanceTest.CheckForInfinityAndNan(() =>
                {
                    if (double.IsInfinity(value) || double.IsNaN(value))
                    {
                        this.EndValue = 0;
                    }
                });
                Dispatcher.CurrentDispatcher.BeginInvoke(check);
            }
        }

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in use.
        /// </summary>
        /// <value><c>true</c> if this instance is in use; otherwise, <c>false</c>.</value>
        public override bool InUse
        {
            get => base.InUse;
            set
            {
                // No change event and no change mark when the value is the same.
                if (value == this.inUse)
                {
                    return;
                }

                this.inUse = value;
                this.RaisePropertyChangedOnUI("InUse");
                this.HasChanged = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is user defined.
        /// </summary>
        /// <value><c>true</c> if this instance is user defined; otherwise, <c>false</c>.</value>
        public override bool IsUserDefined
        {
            get => base.IsUserDefined;
            set
            {
                if (value == this.isUserDefined)
                {
                    return;
                }

                this.isUserDefined = value;
                // SetUpTest rewrites the fields, so changes are suppressed to keep them from
                // marking the test as changed.
                this.SupressOnChanged = true;
                this.SetUpTest();
                this.SupressOnChanged = false;
                this.RaisePropertyChanged("IsUserDefined");
                this.HasChanged = true;
            }
        }

        /// <summary>
        /// Gets or sets the mid speed.
        /// </summary>
        /// <value>The mid speed.</value>
        public override double MidSpeed
        {
            get => base.MidSpeed;
            set
            {
                base.MidSpeed = value;
                this.HasChanged = true;
                // Validation is queued on the current thread's dispatcher, which must be pumping
                // for it to run.
                Dispatcher.CurrentDispatcher.BeginInvoke(PerformanceTest.CheckTest, this);
            }
        }

        /// <summary>
        /// Gets or sets the start speed.
        /// </summary>
        /// <value>The start speed.</value>
        public override double StartSpeed
        {
            get => base.StartSpeed;
            set
            {
                base.StartSpeed = value;
                this.HasChanged = true;
                Dispatcher.CurrentDispatcher.BeginInvoke(PerformanceTest.CheckTest, this);
            }
        }

        /// <summary>
        /// Gets or sets the type of the test.
        /// </summary>
        /// <value>The type of the test.</value>
        public override PerformanceTestType TestType
        {
            get => base.TestType;
            set
            {
                if (value == this.testType)
                {
                    return;
                }

                this.testType = value;
                this.SupressOnChanged = true;
                this.SetUpTest();
                this.SupressOnChanged = false;
                this.RaisePropertyChanged("TestType");
                this.HasChanged = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has changed.
        /// </summary>
        /// <value><c>true</c> if this instance has changed; otherwise, <c>false</c>.</value>
        internal bool HasChanged
        {
            get => this.hasChanged;
            set
            {
                // Only setting to true is blocked while suppressed; clearing always goes through.
                if (value && this.SupressOnChanged)
                {
                    return;
                }

                this.hasChanged = value;
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>System.Object.</returns>
        public object Clone()
        {
            // Construct with the same type and units, then overwrite every field with Copy.
            PerformanceTest performanceTest = new(this.testType, this.speedUnits);
            performanceTest.Copy(this);
            return performanceTest;
        }

        /// <summary>
        /// Defines the String type of return value.
        /// </summary>
        /// <returns>A <see cref="System.String">System.String</see> that represents the test name.</returns>
        public override string ToString()
        {
            if (this.IsUserDefined)
            {
                // The mid speed fills slot {5}; for example 0.0 mph - 30.0 mph - 60.0 mph, or 0.0
                // mph - 60.0 mph when no mid speed is used.
                return string.Format("{0} {1} -{5} {2} {3}{4}", this.StartSpeed.ToString("0.0"), this.speedUnits.LocalisedString(), this.endValue.ToString("0.0"), this.EndType == PerformanceTestEndType.Speed ? this.speedUnits.LocalisedString() : this.DistanceUnits.LocalisedString(), this.UseOneFootRollout ? " " + Resources.UseOneFootRollOutAbbreviated : string.Empty, this.useMidSpeed ? $" {this.midSpeed.ToString("0.0")} {this.speedUnits.LocalisedString()} -" : string.Empty);
            }
            else if (this.TestType == PerformanceTestType.VMax)
            {
                return this.TestType.LocalisedString() + " " + this.SpeedUnits.LocalisedString();
            }
            else
            {
                return this.TestType.LocalisedString();
            }
        }

        /// <summary>
        /// Clears the has changed.
        /// </summary>
        internal void ClearHasChanged() => this.HasChanged = false;

        /// <summary>
        /// Copies the specified performance test.
        /// </summary>
        /// <param name="performanceTest">The performance test.</param>
        /// <param name="raiseDescriptionChanged">If true, raised the property changed for the description property.</param>
        internal void Copy(PerformanceTest performanceTest, bool raiseDescriptionChanged = false)
        {
            // Fields are set directly, so no change events fire and HasChanged is not set.
            this.isUserDefined = performanceTest.isUserDefined;
            this.beepAtEndOfTest = performanceTest.beepAtEndOfTest;
            this.distanceUnits = performanceTest.distanceUnits;
            this.endType = performanceTest.endType;
            this.endValue = performanceTest.endValue;
            this.midSpeed = performanceTest.midSpeed;
            this.speedUnits = performanceTest.speedUnits;
            this.startSpeed = performanceTest.startSpeed;
            this.testType = performanceTest.testType;
            this.useMidSpeed = performanceTest.useMidSpeed;
            this.useOneFootRollout = performanceTest.useOneFootRollout;

            if (raiseDescriptionChanged)
            {
                this.RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// Performances the test property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void PerformanceTestPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Skipping Description keeps its own change event from firing again and looping.
            if (string.Equals(e.PropertyName, "Description"))
            {
                return;
            }

            this.RaisePropertyChanged("Description");
        }

        /// <summary>
        /// Defines the <see cref="CheckForInfinityAndNan"/>
        /// </summary>
        private delegate void CheckForInfinityAndNan();

        /// <summary>
        /// Defines the <see cref="CheckTestDataIsValid"/>
        /// Checks the values of a test and sets them to zero if infinity or NaN.
        /// </summary>
        /// <param name="test">The test<see cref="PerformanceTest"/></param>
        private delegate void CheckTestDataIsValid(PerformanceTest test);
    }
}
