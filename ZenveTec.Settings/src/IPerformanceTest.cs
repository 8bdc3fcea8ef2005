namespace ZenveTec.Settings
{
    using Racelogic.DataSource;

    /// <summary>
    /// Interface for a Performance Test
    /// </summary>
    public interface IPerformanceTest
    {
        /// <summary>
        /// Gets or sets a value indicating whether [beep at end of test].
        /// </summary>
        /// <value>
        /// <c>true</c> if [beep at end of test]; otherwise, <c>false</c>.
        /// </value>
        bool BeepAtEndOfTest { get; set; }

        /// <summary>
        /// Gets or sets the distance units.
        /// </summary>
        /// <value>
        /// The distance units.
        /// </value>
        DistanceUnit DistanceUnits { get; set; }

        /// <summary>
        /// Gets the end of test value.
        /// </summary>
        double EndOfTestValue { get; }

        /// <summary>
        /// Gets or sets the end value.
        /// </summary>
        double EndValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [in use].
        /// </summary>
        /// <value>
        /// <c>true</c> if [in use]; otherwise, <c>false</c>.
        /// </value>
        bool InUse { get; set; }

        /// <summary>
        /// Gets or sets the mid speed.
        /// </summary>
        /// <value>
        /// The mid speed.
        /// </value>
        double MidSpeed { get; set; }

        /// <summary>
        /// Gets the mid speed in km/h
        /// </summary>
        double MidSpeedKmh { get; }

        /// <summary>
        /// Gets or sets the speed units.
        /// </summary>
        /// <value>
        /// The speed units.
        /// </value>
        SpeedUnit SpeedUnits { get; set; }

        /// <summary>
        /// Gets or sets the start speed.
        /// </summary>
        /// <value>
        /// The start speed.
        /// </value>
        double StartSpeed { get; set; }

        /// <summary>
        /// Gets the start speed in km/h
        /// </summary>
        double StartSpeedKmh { get; }

        /// <summary>
        /// Gets the test type as string.
        /// </summary>
        /// <value>
        /// The test type as string.
        /// </value>
        string TestTypeAsString { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [use mid speed].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use mid speed]; otherwise, <c>false</c>.
        /// </value>
        bool UseMidSpeed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use one foot rollout].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use one foot rollout]; otherwise, <c>false</c>.
        /// </value>
        bool UseOneFootRollout { get; set; }

        /// <summary>
        /// Gets or sets the type of the test.
        /// </summary>
        /// <value>
        /// The type of the test.
        /// </value>
        PerformanceTestType TestType { get; set; }

        /// <summary>
        /// Gets or sets the end type of the test.
        /// </summary>
        /// <value>
        /// The end type of the test.
        /// </value>
        PerformanceTestEndType EndType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is user defined.
        /// </summary>
        bool IsUserDefined { get; set; }

        /// <summary>
        /// Sets the user defined quietly.
        /// </summary>
        /// <param name="newValue">if set to <c>true</c> [new value].</param>
        void SetUserDefinedQuietly(bool newValue);

        /// <summary>
        /// Sets the test type quietly.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        void SetTestTypeQuietly(PerformanceTestType newValue);
    }
}
