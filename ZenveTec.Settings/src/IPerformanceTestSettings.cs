namespace ZenveTec.Settings
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for Performance Test settings
    /// </summary>
    public interface IPerformanceTestSettings
    {
        /// <summary>
        /// Gets all tests.
        /// </summary>
        IList<IPerformanceTest> AllTests { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is end of test reset enabled.
        /// </summary>
        bool IsEndOfTestResetEnabled { get; set; }

        /// <summary>
        /// Gets the end of test delay milliseconds.
        /// </summary>
        double EndOfTestDelayMilliseconds { get; }

        /// <summary>
        /// Gets or sets the end of test delay seconds.
        /// </summary>
        double EndOfTestDelaySeconds { get; set; }

        /// <summary>
        /// Gets the tests.
        /// </summary>
        List<IPerformanceTest> Tests { get; }
    }
}
