/*
 * Models one performance test (start speed, end condition, optional mid speed, one-foot rollout
 * and units) with change notifications for binding. The setters couple fields: a non-speed end
 * type clears the mid speed, enabling mid speed forces a speed end, a non-zero start speed turns
 * rollout off, and enabling rollout zeroes the start speed. A user-defined test is left blank,
 * while a predefined one has its values filled in by SetUpTest from its test type. Changing
 * TestType or IsUserDefined reruns that setup and discards edited values. The end-of-test value
 * and test type string are computed by PerformanceTestComputed.
 */
using Racelogic.DataSource;
using Racelogic.Utilities.Win;

namespace ZenveTec.Settings
{
    public class PerformanceTestBase : BasePropertyChanged, IPerformanceTest
    {
        protected bool beepAtEndOfTest;
        protected DistanceUnit distanceUnits;
        protected PerformanceTestEndType endType;
        protected double endValue;
        protected bool inUse;
        protected double midSpeed;
        protected SpeedUnit speedUnits;
        protected double startSpeed;
        protected PerformanceTestType testType;
        protected bool useMidSpeed;
        protected bool useOneFootRollout;
        /// <summary>
        /// Defaults to true, so the parameterless constructor yields a user-defined, all-zero test.
        /// </summary>
        protected bool isUserDefined = true;
        
        public PerformanceTestBase()
        {
        }

        /// <summary>
        /// Assigns fields directly, bypassing the setters, so no coupling rule runs and no
        /// notification fires. For example, a start speed of 50 with useOneFootRollout true is kept
        /// as given. testType stays at its default.
        /// </summary>
        public PerformanceTestBase(double startSpeed, double endValue, PerformanceTestEndType endType, double midSpeed, bool useMidSpeed,
            bool useOneFootRollout, SpeedUnit speedUnits, DistanceUnit distanceUnits)
        {
            this.isUserDefined = true;
            this.startSpeed = startSpeed;
            this.endValue = endValue;
            this.endType = endType;
            this.midSpeed = midSpeed;
            this.useMidSpeed = useMidSpeed;
            this.useOneFootRollout = useOneFootRollout;
            this.speedUnits = speedUnits;
            this.distanceUnits = distanceUnits;
        }

        /// <summary>
        /// Order matters here. testType and isUserDefined must be set before SetUpTest, which reads
        /// both. SpeedUnits is applied last because SetUpTest resets it to default.
        /// </summary>
        public PerformanceTestBase(PerformanceTestType testType, SpeedUnit speedUnits = default)
        {
            this.testType = testType;
            this.isUserDefined = false;
            this.SetUpTest();
            this.SpeedUnits = speedUnits;
        }
        
        public virtual bool BeepAtEndOfTest
        {
            get
            {
                return beepAtEndOfTest;
            }
            set
            {
                if (value != beepAtEndOfTest)
                {
                    beepAtEndOfTest = value;
                    RaisePropertyChanged(nameof(BeepAtEndOfTest));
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
                    RaisePropertyChanged(nameof(DistanceUnits));
                }
            }
        }

        public virtual PerformanceTestEndType EndType
        {
            get
            {
                return endType;
            }
            set
            {
                if (value != endType)
                {
                    endType = value;
                    RaisePropertyChanged(nameof(EndType));
                    // Leaving a speed end switches mid speed off and zeroes it, and each of those
                    // raises its own notification.
                    if (value != PerformanceTestEndType.Speed)
                    {
                        UseMidSpeed = false;
                        MidSpeed = 0.0;
                    }
                }
            }
        }

        public virtual double EndValue
        {
            get
            {
                return endValue;
            }
            set
            {
                if (value != endValue)
                {
                    endValue = value;
                    RaisePropertyChanged(nameof(EndValue));
                }
            }
        }

        /// <summary>
        /// A predefined VMax test returns double.MaxValue. Every other test maps EndValue through
        /// PerformanceTestComputed using the test type string and both unit settings.
        /// </summary>
        public virtual double EndOfTestValue
        {
            get
            {
                if (!IsUserDefined && TestType == PerformanceTestType.VMax)
                {
                    return double.MaxValue;
                }

                return PerformanceTestComputed.GetEndOfTestValue(TestTypeAsString, EndValue,
                    DistanceUnits, SpeedUnits);
            }
        }

        public virtual bool InUse
        {
            get
            {
                return inUse;
            }
            set
            {
                if (value != inUse)
                {
                    inUse = value;
                    RaisePropertyChanged(nameof(InUse));
                }
            }
        }

        public virtual bool IsUserDefined
        {
            get
            {
                return isUserDefined;
            }
            // There is no equality check, so assigning even the current value reruns SetUpTest,
            // which resets every test value before notifying.
            set
            {
                this.isUserDefined = value;
                SetUpTest();
                RaisePropertyChanged(nameof(IsUserDefined));
            }
        }

        public virtual double MidSpeed
        {
            get
            {
                return midSpeed;
            }
            set
            {
                if (value != midSpeed)
                {
                    midSpeed = value;
                    RaisePropertyChanged(nameof(MidSpeed));
                }
            }
        }

        public double MidSpeedKmh
        {
            get
            {
                return PerformanceTestComputed.GetMidSpeedKmh(UseMidSpeed, MidSpeed,
                    SpeedUnits);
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
                    RaisePropertyChanged(nameof(SpeedUnits));
                }
            }
        }

        public virtual double StartSpeed
        {
            get
            {
                return startSpeed;
            }
            set
            {
                if (value != startSpeed)
                {
                    startSpeed = value;
                    RaisePropertyChanged(nameof(StartSpeed));

                    // Rollout is kept only while the start speed is zero, mirroring the
                    // UseOneFootRollout setter. Setting StartSpeed to 0 leaves rollout untouched.
                    if (value != 0)
                    {
                        UseOneFootRollout = false;
                    }
                }
            }
        }

        public double StartSpeedKmh
        {
            get
            {
                return PerformanceTestComputed.GetStartSpeedKmh(StartSpeed, SpeedUnits);
            }
        }
        
        public virtual PerformanceTestType TestType
        {
            get
            {
                return testType;
            }
            set
            {
                if (value != testType)
                {
                    this.testType = value;
                    SetUpTest();
                    RaisePropertyChanged(nameof(TestType));
                }
            }
        }

        public virtual string TestTypeAsString
        {
            get
            {
                // A predefined VMax test is reported as "accel_speed" whatever its fields hold.
                // Every other test derives the string from mid speed use, end type, start speed
                // and end value.
                if (!IsUserDefined && TestType == PerformanceTestType.VMax)
                {
                    return "accel_speed";
                }

                return PerformanceTestComputed.GetTestTypeAsString(UseMidSpeed, EndType, StartSpeed, EndValue);
            }
        }

        public virtual bool UseMidSpeed
        {
            get
            {
                return useMidSpeed;
            }
            set
            {
                if (value != useMidSpeed)
                {
                    useMidSpeed = value;
                    RaisePropertyChanged(nameof(UseMidSpeed));

                    // Enabling mid speed forces a Speed end and clears EndValue to 0. The EndType
                    // setter's own clearing does not fire, because the new end type is Speed.
                    if (value == true && endType != PerformanceTestEndType.Speed)
                    {
                        EndType = PerformanceTestEndType.Speed;
                        EndValue = 0.0;
                    }
                }
            }
        }

        public virtual bool UseOneFootRollout
        {
            get
            {
                return useOneFootRollout;
            }
            set
            {
                if (value != useOneFootRollout)
                {
                    useOneFootRollout = value;
                    RaisePropertyChanged(nameof(UseOneFootRollout));

                    if (value == true)
                    {
                        // Setting StartSpeed to 0 does not turn rollout back off, since the
                        // StartSpeed setter clears it only for non-zero values, so the two setters
                        // do not call each other in a loop.
                        StartSpeed = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Changes the type without rerunning SetUpTest or notifying, so every other field keeps
        /// its current value.
        /// </summary>
        public void SetTestTypeQuietly(PerformanceTestType newValue)
        {
            this.testType = newValue;
        }

        /// <summary>
        /// Changes the flag without rerunning SetUpTest or notifying, unlike the IsUserDefined
        /// setter.
        /// </summary>
        public void SetUserDefinedQuietly(bool newValue)
        {
            this.isUserDefined = newValue;
        }

        /// <summary>
        /// Resets through the property setters, so each value that actually changes raises a
        /// notification and the coupling rules run in this order. UseOneFootRollout is not in this
        /// reset list; the cases below set it where the type calls for it.
        /// </summary>
        protected void SetUpTest()
        {
            SpeedUnits = default;
            DistanceUnits = default;
            EndType = PerformanceTestEndType.Speed;
            MidSpeed = 0;
            UseMidSpeed = false;
            StartSpeed = 0;
            EndValue = 0;

            // User-defined tests stop here with the blank values set above.
            if (isUserDefined)
            {
                return;
            }

            switch (TestType)
            {
                // Each pair shares an end speed, and rollout is on only for the rollout variant.
                // For example, ZeroToOneHundredKmhOneFootRollout gives EndValue 100, rollout true
                // and start speed 0.
                case PerformanceTestType.ZeroToSixtyKmh:
                case PerformanceTestType.ZeroToSixtyKmhOneFootRollout:
                    EndValue = 60;
                    UseOneFootRollout = testType == PerformanceTestType.ZeroToSixtyKmhOneFootRollout;
                    break;
                case PerformanceTestType.ZeroToOneHundredKmh:
                case PerformanceTestType.ZeroToOneHundredKmhOneFootRollout:
                    EndValue = 100;
                    UseOneFootRollout = testType == PerformanceTestType.ZeroToOneHundredKmhOneFootRollout;
                    break;
                case PerformanceTestType.ZeroToTwoHundredKmh:
                case PerformanceTestType.ZeroToTwoHundredKmhOneFootRollout:
                    EndValue = 200;
                    UseOneFootRollout = testType == PerformanceTestType.ZeroToTwoHundredKmhOneFootRollout;
                    break;
                case PerformanceTestType.ZeroToThreeHundredKmh:
                case PerformanceTestType.ZeroToThreeHundredKmhOneFootRollout:
                    EndValue = 300;
                    UseOneFootRollout = testType == PerformanceTestType.ZeroToThreeHundredKmhOneFootRollout;
                    break;
                // Braking tests set a start speed and keep the end value of 0 from the reset. The
                // non-zero start also turns rollout off through the StartSpeed setter.
                case PerformanceTestType.SixtyToZeroKmh:
                    StartSpeed = 60;
                    break;
                case PerformanceTestType.OneHundredToZeroKmh:
                    StartSpeed = 100;
                    break;
                // Distance-ended tests switch EndType to Distance. 201.168 is an eighth of a mile
                // in metres (660 ft × 0.3048), and 402.336 below is a quarter.
                case PerformanceTestType.EigthOfAMile:
                case PerformanceTestType.EigthOfAMileOneFootRollout:
                    EndType = PerformanceTestEndType.Distance;
                    EndValue = 201.168;
                    UseOneFootRollout = testType == PerformanceTestType.EigthOfAMileOneFootRollout;
                    break;
                case PerformanceTestType.QuarterOfAMile:
                case PerformanceTestType.QuarterOfAMileOneFootRollout:
                    EndType = PerformanceTestEndType.Distance;
                    EndValue = 402.336;
                    UseOneFootRollout = testType == PerformanceTestType.QuarterOfAMileOneFootRollout;
                    break;
                // double.MaxValue acts as an end value no run can reach, and EndOfTestValue
                // returns the same value for predefined VMax.
                case PerformanceTestType.VMax:
                    EndValue = double.MaxValue;
                    break;
                default:
                    break;
            }
        }
    }
}
