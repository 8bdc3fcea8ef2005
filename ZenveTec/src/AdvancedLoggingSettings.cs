using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// ViewModel for advanced logging settings.
    /// </summary>
    public class AdvancedLoggingSettings : ZenveTec.Settings.AdvancedLoggingSettings
    {
        /// <summary>
        /// Create an instance.
        /// </summary>
        internal AdvancedLoggingSettings()
        {
            // Both parameter objects are created and subscribed here, so HasChanged follows user
            // edits from the moment the object is built.
            startParameter = new ParameterProperties(ElementType);
            startParameter.PropertyChanged += (s, e) =>
            {
                // Only a change of source or parameter marks the settings as changed. Unit and
                // display changes on the parameter do not.
                if (string.Equals(e.PropertyName, nameof(ParameterProperties.ParameterSource)) ||
                    string.Equals(e.PropertyName, nameof(ParameterProperties.Parameter))) { HasChanged = true; }
            };
            stopParameter = new ParameterProperties(ElementType);
            stopParameter.PropertyChanged += (s, e) =>
            {
                if (string.Equals(e.PropertyName, nameof(ParameterProperties.ParameterSource)) ||
                    string.Equals(e.PropertyName, nameof(ParameterProperties.Parameter))) { HasChanged = true; }
            };
            // The action taken when the condition is true can only be None or Stop. Start appears
            // only as an action for the false case.
            AvailableTrueActions = new ReadOnlyCollection<LogAction>(new List<LogAction> { LogAction.None, LogAction.Stop });
            // AvailableFalseActions depends on TrueAction, so the list is raised again each time
            // TrueAction changes.
            PropertyChanged += (s, e) =>
            {
                if (string.Equals(e.PropertyName, nameof(TrueAction))) { RaisePropertyChanged(nameof(AvailableFalseActions)); }
            };
        }
        /// <summary>
        /// These are public static fields rather than constants, so the allowed hold-time range is
        /// shared by every instance and can be changed at run time.
        /// </summary>
        public static double StartTruePeriodMinimum = 0;
        public static double StartTruePeriodMaximum = 600;

        #region Public Properties
        /// <summary>
        /// Gets the <see cref="LogAction"/>s that can be performed when a condition is met.
        /// </summary>
        public ReadOnlyCollection<LogAction> AvailableTrueActions { get; private set; }
        /// <summary>
        /// Gets the <see cref="LogAction"/>s that can be performed when a condition is not met.
        /// </summary>
        public ReadOnlyCollection<LogAction> AvailableFalseActions
        {
            // Reading this list has a side effect: if FalseAction is no longer in it, FalseAction
            // is reset to Start. For example, if TrueAction is Stop, the list is Start and None, so a
            // FalseAction of Stop becomes Start.
            get
            {
                List<LogAction> availableFalseActions = new List<LogAction> { LogAction.Start };
                // The false action never repeats the true action. Start is always offered.
                if (TrueAction != LogAction.None) { availableFalseActions.Add(LogAction.None); }
                if (TrueAction != LogAction.Stop) { availableFalseActions.Add(LogAction.Stop); }
                if (!availableFalseActions.Contains(FalseAction)) { FalseAction = LogAction.Start; }
                return new ReadOnlyCollection<LogAction>(availableFalseActions);
            }
        }
        /// <summary>
        /// Gets/sets the function that represents the triggers and actions that are set in the control.
        /// </summary>
        public override LogChangeFunction ChangeFunction
        {
            get
            {
                // The function the unit uses for the action pair, as AdvancedLoggingComputed reads it
                // back: start and stop on both edges toggle the state, a stop on the true edge is
                // log_stop and anything else starts logging. The base value is not used when
                // reading.
                return (TrueAction, FalseAction) switch
                {
                    (LogAction.Start, LogAction.Stop) => LogChangeFunction.log_state,
                    (LogAction.Stop, _) => LogChangeFunction.log_stop,
                    _ => LogChangeFunction.log_start
                };
            }
            set { base.ChangeFunction = value; }
        }
        LogCondition startCondition;
        LogCondition stopCondition;
        ParameterProperties startParameter;
        ParameterProperties stopParameter;
        double startTruePeriod;
        double stopTruePeriod;
        /// <summary>
        /// Gets the range of values used for the start condition.
        /// </summary>
        public MinMax StartRange { get; set; } = new MinMax(0d, double.PositiveInfinity);
        /// <summary>
        /// Gets the range of values used for the stop condition.
        /// </summary>
        public MinMax StopRange { get; set; } = new MinMax(0d, double.PositiveInfinity);
        /// <summary>
        /// Gets/sets the log condition to use as the start condition.
        /// </summary>
        public LogCondition StartCondition
        {
            get => startCondition;
            set => SetProperty(ref startCondition, value);
        }
        /// <summary>
        /// Gets/sets the log condition to use as the stop condition.
        /// </summary>
        public LogCondition StopCondition
        {
            get => stopCondition;
            set => SetProperty(ref stopCondition, value);
        }
        /// <summary>
        /// Gets/sets the parameter to use as the start condition.
        /// </summary>
        public ParameterProperties StartParameter
        {
            get => startParameter;
            set => SetProperty(ref startParameter, value);
        }
        /// <summary>
        /// Gets/sets the parameter to use as the stop condition.
        /// </summary>
        public ParameterProperties StopParameter
        {
            get => stopParameter;
            set => SetProperty(ref stopParameter, value);
        }
        /// <summary>
        /// Gets/sets the number of seconds that the condition should be true before performing the specified <see cref="LogAction"/>.
        /// </summary>
        public double StartTruePeriod
        {
            get => startTruePeriod;
            set => SetProperty(ref startTruePeriod, value);
        }
        /// <summary>
        /// Gets/sets the number of seconds that the condition should be true before performing the specified <see cref="LogAction"/>.
        /// </summary>
        public double StopTruePeriod
        {
            get => stopTruePeriod;
            set => SetProperty(ref stopTruePeriod, value);
        }
        #endregion
        public override void ClearHasChanged()
        {
            // Clears the range change flags before the base call, so a range edit does not leave
            // the whole settings marked as changed.
            StartRange.ClearHasChanged();
            StopRange.ClearHasChanged();
            base.ClearHasChanged();
        }
        /// <summary>
        /// Gets a string that can be stored in log files.
        /// </summary>
        /// <param name="logEvent">The event (start or stop).</param>
        /// <param name="vciBins">List of <see cref="VciBin"/>s to take data from.</param>
        /// <returns>A string that can be used as a log data source.</returns>
        public override string GetDataSource(AdvancedLoggingEvent logEvent, List<VciBin> vciBins)
        {
            // Saves the data source of the start or stop parameter, depending on the event.
            return VVBHD.SaveDataSource(logEvent == AdvancedLoggingEvent.StartLogging ? startParameter : stopParameter,
                vciBins, false, new object[0]);
        }
        /// <summary>
        /// Gets a string that represents the logging condition.
        /// </summary>
        /// <param name="logEvent">The event (start or stop).</param>
        /// <returns>A string that represents the logging condition.</returns>
        public override string GetEvalFunction(AdvancedLoggingEvent logEvent)
        {
            // Both range limits are read again from GetMinMax, so the string always reflects the
            // current range for this event.
            return AdvancedLoggingComputed.FormatEvalFunction(GetLogCondition(logEvent), GetMinMax(logEvent).Item1,
                GetMinMax(logEvent).Item2, TrueAction, FalseAction);
        }
        /// <summary>
        /// Get the log condition to use for the event.
        /// </summary>
        /// <param name="logEvent">The event (start or stop).</param>
        /// <returns>The log condition to use as the log trigger for the specified event.</returns>
        public override LogCondition GetLogCondition(AdvancedLoggingEvent logEvent)
        {
            return logEvent == AdvancedLoggingEvent.StartLogging ? StartCondition : StopCondition;
        }
        /// <summary>
        /// Gets the maximum and minimum values to use for the logging condition.
        /// </summary>
        /// <param name="logEvent">The event (start or stop).</param>
        /// <returns>The maximum and minimum values to use for the logging condition.</returns>
        public override (double, double) GetMinMax(AdvancedLoggingEvent logEvent)
        {
            // The tuple order is (minimum, maximum).
            return logEvent == AdvancedLoggingEvent.StartLogging ? (StartRange.Minimum, StartRange.Maximum) :
                (StopRange.Minimum, StopRange.Maximum);
        }
        /// <summary>
        /// Gets the length of time that the condition for the specified event should be true before the action occurs.
        /// </summary>
        /// <param name="logEvent">The event (start or stop).</param>
        /// <returns>The length of time that the condition for the specified event should be true before the action occurs.</returns>
        public override double GetTruePeriod(AdvancedLoggingEvent logEvent)
        {
            return logEvent == AdvancedLoggingEvent.StartLogging ? startTruePeriod : stopTruePeriod;
        }
        /// <summary>
        /// Reset the advanced logging to its default values.
        /// </summary>
        public override void Reset()
        {
            // After the base defaults are restored, both triggers are set to the GPS Speed
            // parameter. Each assignment can raise PropertyChanged and so set HasChanged.
            base.Reset();
            StartParameter.ParameterSource = ParameterSourceType.Gnss;
            StartParameter.Parameter = GpsParameterSourceType.Speed;
            StopParameter.ParameterSource = ParameterSourceType.Gnss;
            StopParameter.Parameter = GpsParameterSourceType.Speed;
        }
        /// <summary>
        /// Set the parameter source to use for the specified event.
        /// </summary>
        /// <param name="logEvent">The event (start or stop).</param>
        /// <param name="dataSource">The data source string to set.</param>
        /// <param name="vciBins">List of <see cref="VciBin"/>s to take data from.</param>
        public override void SetDataSource(AdvancedLoggingEvent logEvent, string dataSource, List<VciBin> vciBins)
        {
            // If the string cannot be loaded, the parameter keeps its current values. Its change
            // flag is still cleared below.
            ParameterProperties logTrigger = VVBHD.LoadDataSource(dataSource, ElementType, vciBins, null);
            ParameterProperties advancedLog = logEvent == AdvancedLoggingEvent.StartLogging ? StartParameter : StopParameter;
            if (logTrigger != null)
            {
                // Source is copied before Parameter, so the parameter is set against the matching
                // source.
                advancedLog.ParameterSource = logTrigger.ParameterSource;
                advancedLog.Parameter = logTrigger.Parameter;
                advancedLog.AccelerationUnits = logTrigger.AccelerationUnits;
                advancedLog.DistanceUnits = logTrigger.DistanceUnits;
                advancedLog.SpeedUnits = logTrigger.SpeedUnits;
                advancedLog.PerformanceTestDisplay = logTrigger.PerformanceTestDisplay;
            }
            // Loading from storage must not count as a user edit, so the flag is cleared whether
            // or not the load worked.
            advancedLog.ClearHasChanged();
        }
        /// <summary>
        /// Set the condition string to use for logging.
        /// </summary>
        /// <param name="logEvent">The event (start or stop).</param>
        /// <param name="evalfn">A string that represents the logging condition.</param>
        /// <param name="chngfn">A string that represents the triggers and actions that are set in the control.</param>
        public override void SetEvalFunction(AdvancedLoggingEvent logEvent, string evalfn, string chngfn)
        {
            // If parsing fails, every current value is left as it was.
            if (AdvancedLoggingComputed.ParseEvalFunction(evalfn, chngfn, out LogCondition condition, out double minValue,
                out double maxValue, out LogAction trueAction, out LogAction falseAction))
            {
                // TrueAction is set before FalseAction. Changing TrueAction raises
                // AvailableFalseActions, and reading that list can reset FalseAction to Start.
                // Assigning FalseAction afterwards keeps the parsed value.
                TrueAction = trueAction;
                FalseAction = falseAction;
                SetLogCondition(logEvent, condition);
                // Only the minimum is taken from the string; the current maximum is kept. A parsed
                // maximum is applied only for between, the one condition that uses both limits.
                SetMinMax(logEvent, minValue, GetMinMax(logEvent).Item2);
                if (condition == LogCondition.between) { SetMinMax(logEvent, minValue, maxValue); }
            }
        }
        /// <summary>
        /// Set the condition to use as a log trigger.
        /// </summary>
        /// <param name="logEvent">The event (start or stop).</param>
        /// <param name="condition">The log condition to use as the log trigger for the specified event.</param>
        public override void SetLogCondition(AdvancedLoggingEvent logEvent, LogCondition condition)
        {
            // Any event other than Start is treated as Stop.
            if (logEvent == AdvancedLoggingEvent.StartLogging) { StartCondition = condition; }
            else { StopCondition = condition; }
        }
        /// <summary>
        /// Set the maximum and minimum values to use for the logging condition.
        /// </summary>
        /// <param name="logEvent">The event (start or stop).</param>
        /// <param name="minimum">Minimum value to compare against.</param>
        /// <param name="maximum">Maximum value to compare against.</param>
        public override void SetMinMax(AdvancedLoggingEvent logEvent, double minimum, double maximum)
        {
            // Any event other than Start is treated as Stop.
            if (logEvent == AdvancedLoggingEvent.StartLogging)
            {
                StartRange.Minimum = minimum;
                StartRange.Maximum = maximum;
            }
            else
            {
                StopRange.Minimum = minimum;
                StopRange.Maximum = maximum;
            }
        }
        /// <summary>
        /// Set the length of time that the condition for the specified event should be true before the action occurs.
        /// </summary>
        /// <param name="logEvent">The event (start or stop).</param>
        /// <param name="valueSeconds">The length of time that the condition for the specified event should be true before the action occurs.</param>
        public override void SetTruePeriod(AdvancedLoggingEvent logEvent, double valueSeconds)
        {
            // Any event other than Start is treated as Stop.
            if (logEvent == AdvancedLoggingEvent.StartLogging) { StartTruePeriod = valueSeconds; }
            else { StopTruePeriod = valueSeconds; }
        }
    }
}
