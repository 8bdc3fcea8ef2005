using System.Collections.Generic;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Functions to Get and Set information about and advanced logging event
    /// </summary>
    public interface IAdvancedLogging
    {
        /// <summary>
        /// Gets or sets the advanced logging function to be performed.
        /// </summary>
        LogChangeFunction ChangeFunction { get; set; }

        /// <summary>
        /// Gets the value type the advanced logging function will monitor
        /// </summary>
        ElementType ElementType { get; }

        /// <summary>
        /// Gets or sets the action to be performed when the false expression is met.
        /// </summary>
        LogAction FalseAction { get; set; }

        /// <summary>
        /// Indicates if the advanced logging settings have changed.
        /// </summary>
        bool HasChanged { get; }

        /// <summary>
        /// Gets or sets the action to be performed when the true expression is met.
        /// </summary>
        LogAction TrueAction { get; set; }

        /// <summary>
        /// Clears the has changed status
        /// </summary>
        void ClearHasChanged();

        /// <summary>
        /// Gets the Data source for the advanced
        /// logging event.
        /// </summary>
        /// <param name="logEvent">The log event.</param>
        /// <param name="vciBins">The list of available VCI bins.</param>
        /// <returns>The Source</returns>
        string GetDataSource(AdvancedLoggingEvent logEvent, List<VciBin> vciBins);

        /// <summary>
        /// Gets the evaluation function for a log event.
        /// </summary>
        /// <param name="logEvent">The log event.</param>
        /// <returns>The evaluation function</returns>
        string GetEvalFunction(AdvancedLoggingEvent logEvent);
        
        /// <summary>
        /// Gets the log condition.
        /// </summary>
        /// <param name="logEvent">The logEvent to be used</param>
        /// <returns>The current value held in unit config</returns>
        LogCondition GetLogCondition(AdvancedLoggingEvent logEvent);

        /// <summary>
        /// Gets the amount of time the logevent has to be true before changing state
        /// </summary>
        /// <param name="logEvent">The log event.</param>
        /// <returns>The True Period in Seconds</returns>
        double GetTruePeriod(AdvancedLoggingEvent logEvent);
        
        /// <summary>
        /// Gets the min max values.
        /// </summary>
        /// <param name="logEvent">The log event.</param>
        /// <returns>The minimum and maximum value</returns>
        (double Minimum, double Maximum) GetMinMax(AdvancedLoggingEvent logEvent);

        /// <summary>
        /// Sets the datasource for the advanced logging event.
        /// </summary>
        /// <param name="logEvent">The log event.</param>
        /// <param name="value">The value.</param>
        /// <param name="vciBins">The list of available VCI bins.</param>
        void SetDataSource(AdvancedLoggingEvent logEvent, string value, List<VciBin> vciBins);

        /// <summary>
        /// Sets the log condition to be applied when evaluating an advanced logging event.
        /// </summary>
        /// <param name="logEvent">The logEvent to be set</param>
        /// <param name="condition">The value to be set in unit config</param>
        void SetLogCondition(AdvancedLoggingEvent logEvent, LogCondition condition);

        /// <summary>
        /// Sets the min max values.
        /// </summary>
        /// <param name="logEvent">The log event.</param>
        /// <param name="minimum">The minimum value to be set.</param>
        /// <param name="maximum">The maximum value to be set.</param>
        void SetMinMax(AdvancedLoggingEvent logEvent, double minimum, double maximum);

        /// <summary>
        /// Sets the evaluation function the for an advanced logging event.
        /// </summary>
        /// <param name="logEvent">The log event.</param>
        /// <param name="evalfn">The evaluation function</param>
        /// <param name="chngfn">The change function</param>
        void SetEvalFunction(AdvancedLoggingEvent logEvent, string evalfn, string chngfn);

        /// <summary>
        /// Sets the amount of time the logevent has to be true to change logging state
        /// </summary>
        /// <param name="logEvent">The log event.</param>
        /// <param name="valueSeconds">The value seconds.</param>
        void SetTruePeriod(AdvancedLoggingEvent logEvent, double valueSeconds);

        /// <summary>
        /// Resets the settings back to their default value.
        /// </summary>
        void Reset();
    }
}
