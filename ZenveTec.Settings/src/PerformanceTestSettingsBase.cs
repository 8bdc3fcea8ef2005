/*
 * Keeps the full list of performance tests, exposes those marked in use, and derives the
 * end-of-test reset delay from them. Reset rebuilds the list from predefined test types through
 * the overridable CreateTest factory, so a subclass can supply its own test objects.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Racelogic.Utilities.Win;

namespace ZenveTec.Settings
{
    public class PerformanceTestSettingsBase : BasePropertyChanged, IPerformanceTestSettings
    {
        /// <summary>
        /// The collection is observable, so bound views see additions and the clearing done by
        /// Reset. The reference is readonly, so the collection is emptied and refilled rather than
        /// replaced.
        /// </summary>
        protected readonly ObservableCollection<IPerformanceTest> allTests = new();

        public PerformanceTestSettingsBase()
        {
        }

        public IList<IPerformanceTest> AllTests
        {
            get
            {
                return allTests;
            }
        }

        /// <summary>
        /// Builds a new list on every read, so changes to the returned list do not reach allTests.
        /// </summary>
        public List<IPerformanceTest> Tests
        {
            get
            {
                return allTests.Where(t => t.InUse).ToList();
            }
        }

        public virtual bool IsEndOfTestResetEnabled { get; set; }

        public virtual double EndOfTestDelaySeconds { get; set; }

        /// <summary>
        /// Returns -1 when no test is in use or reset is disabled. Otherwise it converts the delay
        /// to milliseconds, so 2.5 seconds gives 2500.
        /// </summary>
        public double EndOfTestDelayMilliseconds
        {
            get
            {
                if (Tests.Count > 0 && IsEndOfTestResetEnabled)
                {
                    return EndOfTestDelaySeconds * 1000;
                }
                return -1;
            }
        }


        protected virtual IPerformanceTest CreateTest(PerformanceTestType type)
        {
            return new PerformanceTestBase(type);
        }

        public virtual void Reset()
        {
            // Clearing first means repeated calls do not duplicate tests. With the base factory,
            // each new test starts with InUse false, and VMax and the rollout variants are not
            // added.
            allTests.Clear();

            allTests.Add(CreateTest(PerformanceTestType.ZeroToSixtyKmh));
            allTests.Add(CreateTest(PerformanceTestType.ZeroToOneHundredKmh));
            allTests.Add(CreateTest(PerformanceTestType.ZeroToTwoHundredKmh));
            allTests.Add(CreateTest(PerformanceTestType.ZeroToThreeHundredKmh));
            allTests.Add(CreateTest(PerformanceTestType.SixtyToZeroKmh));
            allTests.Add(CreateTest(PerformanceTestType.OneHundredToZeroKmh));
            allTests.Add(CreateTest(PerformanceTestType.EigthOfAMile));
            allTests.Add(CreateTest(PerformanceTestType.QuarterOfAMile));
        }
    }
}
