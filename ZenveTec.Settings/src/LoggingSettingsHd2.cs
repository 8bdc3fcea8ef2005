using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Collections.Generic;
using Racelogic.Core;
using Racelogic.DataSource;
using Racelogic.Utilities;
using Racelogic.Utilities.Win;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Advance Logging Options.
    /// </summary>
    public static class AdvancedLoggingComputed
    {
        #region Parsing.

        /// <summary>
        /// Parse an ElapsedFunction and ChangeFunction.
        /// </summary>
        /// <param name="evalfn">The ElapsedFunction.</param>
        /// <param name="chngfn">The ChangeFunction.</param>
        /// <param name="condition">This contains the action to perform for the condition.</param>
        /// <param name="minimum">The minimum value.</param>
        /// <param name="maximum">The maximum value if required, otherwise this is set to zero.</param>
        /// <param name="trueAction">The TrueAction.</param>
        /// <param name="falseAction">The FalseAction.</param>
        /// <returns>True if The ElapsedFunction and ChangeFunction was parsed OK, otherwise false.</returns>
        public static bool ParseEvalFunction(string evalfn, string chngfn, out LogCondition condition, out double minimum, out double maximum, out LogAction trueAction, out LogAction falseAction)
        {
            // Every out value is given a default first so the method can return false at any
            // point; on failure callers must ignore these values.
            condition = LogCondition.equal;
            minimum = 0;
            maximum = 0;
            trueAction = LogAction.Start;
            falseAction = LogAction.None;

            LogChangeFunction lcf;

            // The change function is parsed first; an unknown name fails before the condition text
            // is read.
            if (!Enum.TryParse(chngfn, out lcf))
            {
                return false;
            }

            switch (lcf)
            {
                // log_state drives both edges: start when the condition turns true, stop when it
                // turns false.
                case LogChangeFunction.log_state:
                    trueAction = LogAction.Start;
                    falseAction = LogAction.Stop;
                    break;

                // log_start and log_stop act only on the true edge; the false edge does nothing.
                case LogChangeFunction.log_start:
                    trueAction = LogAction.Start;
                    falseAction = LogAction.None;
                    break;

                case LogChangeFunction.log_stop:
                    trueAction = LogAction.Stop;
                    falseAction = LogAction.None;
                    break;

                default:
                    return false;
            }

            // Splitting on brackets and commas turns "between(10,20)" into the tokens between, 10
            // and 20; empty entries are dropped, so extra commas or brackets are tolerated.
            var tokens = evalfn.Split(new char[] { '(', ',', ')' }, StringSplitOptions.RemoveEmptyEntries);

            // At least a condition name and one number are required; "equal" alone fails.
            if (tokens.Length >= 2)
            {
                LogCondition lc;

                // A leading "!" is accepted on any condition name, but it only changes the actions
                // for between.
                if (Enum.TryParse(tokens[0], out lc) || (tokens[0].StartsWith("!") && Enum.TryParse(tokens[0].Remove(0, 1), out lc)))
                {
                    double dmin;
                    double dmax = 0;
                    bool invert = false;

                    // Numbers are parsed with the invariant culture so a decimal point is always
                    // '.', whatever the machine locale.
                    if (double.TryParse(tokens[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dmin))
                    {
                        // With only two tokens the maximum stays zero; with three or more the
                        // third must be a number, and any further tokens are ignored.
                        if (tokens.Length == 2 || double.TryParse(tokens[2], NumberStyles.Float, CultureInfo.InvariantCulture, out dmax))
                        {
                            invert = tokens[0].StartsWith("!");

                            condition = lc;
                            minimum = dmin;

                            // The maximum is only kept for between; for other conditions a parsed
                            // third number is dropped and maximum returns as zero.
                            if (condition == LogCondition.between)
                            {
                                maximum = dmax;

                                // A negated between swaps the actions, so logging stops inside the
                                // range and starts outside it; this overrides the actions chosen
                                // from the change function above.
                                if (invert) { trueAction = LogAction.Stop; falseAction = LogAction.Start; }
                            }

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Format an ElapsedFunction.
        /// </summary>
        /// <param name="condition">The log condition.</param>
        /// <param name="minimum">The minimum value.</param>
        /// <param name="maximum">The maximum value.</param>
        /// <param name="trueAction">The TrueAction.</param>
        /// <param name="falseAction">The FalseAction.</param>
        /// <returns>The ElapsedFunction string.</returns>
        public static string FormatEvalFunction(LogCondition condition, double minimum, double maximum, LogAction trueAction, LogAction falseAction)
        {
            // Only between writes a maximum, and only the exact Stop/Start action pair writes the
            // "!" prefix, matching what ParseEvalFunction reads back.
            if (condition == LogCondition.between)
            {
                if (trueAction == LogAction.Stop && falseAction == LogAction.Start)
                {
                    // Numbers are formatted with the invariant culture, as ParseEvalFunction reads
                    // them, whatever the decimal separator of the machine.
                    return string.Format(CultureInfo.InvariantCulture, "!{0}({1},{2})", condition, minimum, maximum);
                }
                else
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}({1},{2})", condition, minimum, maximum);
                }
            }
            else
            {
                // For single-value conditions the maximum is dropped, e.g. above with 30 gives
                // "above(30)".
                return string.Format(CultureInfo.InvariantCulture, "{0}({1})", condition, minimum);
            }
        }

        #endregion
    }
    /// <summary>
    /// Advance Logging Options for HD2.
    /// </summary>
    public class AdvancedLoggingSettings : BasePropertyChanged, IAdvancedLogging
    {
        #region Instance Variables.

        /// <summary>
        /// The HasChanged Instance Variable
        ///</summary>
        private bool hasChanged;

        /// <summary>
        /// The Start Logging Condition Instance Variable
        ///</summary>
        private LogCondition startCondition;
        /// <summary>
        /// The Stop Logging Condition Instance Variable
        ///</summary>
        private LogCondition stopCondition;

        /// <summary>
        /// The Start Logging Minimum Instance Variable
        ///</summary>
        private double startMinimum;

        /// <summary>
        /// The Stop Logging Minimum Instance Variable
        ///</summary>
        private double stopMinimum;

        /// <summary>
        /// The False Action Instance Variable
        ///</summary>
        private LogAction falseAction = LogAction.Stop;

        /// <summary>
        /// The True Action Instance Variable
        ///</summary>
        private LogAction trueAction = LogAction.Start;

        /// <summary>
        /// The Start Logging True Period Instance Variable
        ///</summary>
        private double startTruePeriod;

        /// <summary>
        /// The Stop Logging True Period Instance Variable
        ///</summary>
        private double stopTruePeriod;

        /// <summary>
        /// The Start Logging Data Source Instance Variable
        ///</summary>
        private string startDataSource = "";

        /// <summary>
        /// The Stop Logging Data Source Instance Variable
        ///</summary>
        private string stopDataSource = "";

        /// <summary>
        /// The Start Logging Maximum Instance Variable
        ///</summary>
        private double startMaximum = 1;

        /// <summary>
        /// The Stop Logging Maximum Instance Variable
        ///</summary>
        private double stopMaximum = 1;

        #endregion

        #region IAdvancedLogging implementation.

        /// <summary>
        /// Gets the ChangeFunction Property.
        /// </summary>
        public virtual LogChangeFunction ChangeFunction { get; set; }

        /// <summary>
        /// Gets the ElementType Property
        ///</summary>
        public ElementType ElementType => ElementType.Gauge;

        /// <summary>
        /// Gets or sets What to do when the Condition is False.
        /// </summary>
        public LogAction FalseAction
        {
            get { return falseAction; }
            // TrueAction and FalseAction are shared by the start and stop events; setting them for
            // one event changes what the other reports.
            set { SetProperty(ref falseAction, value); }
        }

        /// <summary>
        /// Gets a value indicating whether The HasChanged Property
        ///</summary> 
        public bool HasChanged
        {
            get { return hasChanged; }
            // Only the actions mark this object dirty; SetLogCondition, SetMinMax, SetTruePeriod
            // and SetDataSource write fields directly and leave HasChanged untouched.
            protected set
            {
                hasChanged = value;
            }
        }

        /// <summary>
        /// Gets or sets What to do when the Condition is True.
        /// </summary>
        public LogAction TrueAction
        {
            get { return trueAction; }
            set { SetProperty(ref trueAction, value); }
        }

        /// <summary>
        /// Clear the HasChanged Flag 
        /// </summary> 
        public virtual void ClearHasChanged()
        {
            HasChanged = false;
        }

        /// <summary>
        /// Get the DataSource for a certain element.
        /// </summary>
        /// <param name="logEvent">The logEvent to get the DataSource for.</param>
        /// <param name="vciBins"> The VCI Bins.</param>
        /// <returns>The DataSource.</returns>
        public virtual String GetDataSource(AdvancedLoggingEvent logEvent, List<VciBin> vciBins)
        {
            // The VCI bins are not used here; any event other than StartLogging is treated as the
            // stop event.
            return (logEvent == AdvancedLoggingEvent.StartLogging) ? startDataSource : stopDataSource;
        }

        /// <summary>
        /// Get the ElapsedFunction for a certain element and event.
        /// </summary>
        /// <param name="logEvent">The logEvent to get the ElapsedFunction for.</param>
        /// <returns>The ElapsedFunction.</returns>
        public virtual string GetEvalFunction(AdvancedLoggingEvent logEvent)
        {
            LogCondition condition = GetLogCondition(logEvent);
            var minMax = GetMinMax(logEvent);
            double minimum = minMax.Item1;
            double maximum = minMax.Item2;
            // The shared TrueAction and FalseAction decide whether a between condition is written
            // with "!".
            return AdvancedLoggingComputed.FormatEvalFunction(condition, minimum, maximum, TrueAction, FalseAction);
        }

        /// <summary>
        /// Get the LogCondition to action for a certain event.
        /// </summary>
        /// <param name="logEvent">The logEvent to get the ElapsedFunction for.</param>
        /// <returns>The LogCondition for the specified element and event.</returns>
        public virtual LogCondition GetLogCondition(AdvancedLoggingEvent logEvent)
        {
            return (logEvent == AdvancedLoggingEvent.StartLogging) ? startCondition : stopCondition;
        }

        /// <summary>
        /// Get the min and max for a certain event and element.
        /// </summary>
        /// <param name="logEvent">The logEvent to get the min and max for.</param>
        /// <returns>The min and max.</returns>
        public virtual (double Minimum, double Maximum) GetMinMax(AdvancedLoggingEvent logEvent)
        {
            // Start maxima default to 1, so an unset between condition reads as a range from 0 to
            // 1.
            return logEvent == AdvancedLoggingEvent.StartLogging ? (startMinimum, startMaximum) : (stopMinimum, stopMaximum);
        }

        /// <summary>
        /// Get the TruePeriod in seconds for a certain event.
        /// </summary>
        /// <param name="logEvent">The logEvent to get the TruePeriod for.</param>
        /// <returns>The TruePeriod in seconds for the specified element and event.</returns>
        public virtual double GetTruePeriod(AdvancedLoggingEvent logEvent)
        {
            return (logEvent == AdvancedLoggingEvent.StartLogging) ? startTruePeriod : stopTruePeriod;
        }

        /// <summary>
        /// Set the DataSource for a certain element.
        /// </summary>
        /// <param name="logEvent">The element and logEvent to set the DataSource for.</param>
        /// <param name="value">The DataSource.</param>
        /// <param name="vciBins">The VCI Bins.</param>
        public virtual void SetDataSource(AdvancedLoggingEvent logEvent, String value, List<VciBin> vciBins)
        {
            if (logEvent == AdvancedLoggingEvent.StartLogging)
            {
                // A null source is stored as an empty string, so GetDataSource never returns null.
                startDataSource = value ?? "";
            }
            else
            {
                stopDataSource = value ?? "";
            }
        }

        /// <summary>
        /// Set the ElapsedFunction and ChangeFunction for an element's event.
        /// </summary>
        /// <param name="logEvent">The logEvent to set the ElapsedFunction and ChangeFunction for.</param> 
        /// <param name="evalfn">The ElapsedFunction.</param>
        /// <param name="chngfn">The ChangeFunction.</param>
        public virtual void SetEvalFunction(AdvancedLoggingEvent logEvent, string evalfn, string chngfn)
        {
            LogCondition condition;
            double minimum;
            double maximum;
            LogAction trueAction;
            LogAction falseAction;

            // A string that does not parse leaves every value unchanged.
            if (AdvancedLoggingComputed.ParseEvalFunction(evalfn, chngfn, out condition, out minimum, out maximum, out trueAction, out falseAction))
            {
                // The parsed actions overwrite the shared pair for both events, not just logEvent.
                TrueAction = trueAction;
                FalseAction = falseAction;

                SetLogCondition(logEvent, condition);
                // The minimum is written while the stored maximum is kept, because the parser
                // returns zero as the maximum for any condition other than between.
                SetMinMax(logEvent, minimum, GetMinMax(logEvent).Maximum);

                if (condition == LogCondition.between) // If narrow definition of between set the maximum too.
                {
                    SetMinMax(logEvent, minimum, maximum);
                }
            }
        }

        /// <summary>
        /// Set the LogCondition to action for an element.
        /// </summary>
        /// <param name="logEvent">The element and logEvent to set the LogCondition for.</param>
        /// <param name="condition">The LogCondition.</param>
        public virtual void SetLogCondition(AdvancedLoggingEvent logEvent, LogCondition condition)
        {
            if (logEvent == AdvancedLoggingEvent.StartLogging)
            {
                startCondition = condition;
            }
            else
            {
                stopCondition = condition;
            }
        }

        /// <summary>
        /// Set the min and max for an element and event.
        /// </summary>
        /// <param name="logEvent">The logEvent to set the min and max for.</param>
        /// <param name="minimum">The minimum value.</param>        
        /// <param name="maximum">The maximum value.</param>        
        public virtual void SetMinMax(AdvancedLoggingEvent logEvent, double minimum, double maximum)
        {
            if (logEvent == AdvancedLoggingEvent.StartLogging)
            {
                startMinimum = minimum;
                startMaximum = maximum;
            }
            else
            {
                stopMinimum = minimum;
                stopMaximum = maximum;
            }
        }

        /// <summary>
        /// Set the TruePeriod in seconds for an element's event.
        /// </summary>
        /// <param name="logEvent">The logEvent to set the TruePeriod for.</param>
        /// <param name="valueSeconds">The value in seconds.</param>
        public virtual void SetTruePeriod(AdvancedLoggingEvent logEvent, double valueSeconds)
        {
            if (logEvent == AdvancedLoggingEvent.StartLogging)
            {
                startTruePeriod = valueSeconds;
            }
            else
            {
                stopTruePeriod = valueSeconds;
            }
        }

        /// <summary>
        /// Reset the Advanced Logging Options to default.
        /// </summary>
        public virtual void Reset()
        {
            // Reset sets the actions through SetProperty, which raises OnHasChanged and marks the
            // object dirty; the caller clears the flag afterwards.
            TrueAction = LogAction.Start;
            FalseAction = LogAction.Stop;

            SetLogCondition(AdvancedLoggingEvent.StartLogging, LogCondition.equal);
            SetLogCondition(AdvancedLoggingEvent.StopLogging, LogCondition.equal);

            // Both ranges return to 0 to 1, matching the field defaults.
            SetMinMax(AdvancedLoggingEvent.StartLogging, 0, 1);
            SetMinMax(AdvancedLoggingEvent.StopLogging, 0, 1);

            SetTruePeriod(AdvancedLoggingEvent.StartLogging, 0);
            SetTruePeriod(AdvancedLoggingEvent.StopLogging, 0);
        }

        /// <summary>
        /// Generic Property Setter method.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="property">Instance variable of the property.</param>
        /// <param name="value">Value to set it to.</param>
        /// <param name="propertyName">The name of the property that is being set.</param>
        protected void SetProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null)
        {
            // A null value would throw here, so T must be a non-null value or reference.
            if (!value.Equals(property))
            {
                // The event reports the old value, so it is raised before the field changes.
                OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, property.ToString()));
                property = value;
                RaisePropertyChanged(propertyName);
                HasChanged = true;
            }
        }

        /// <inheritdoc />
        public Guid HasChangedIdentifier => Guid.Parse("{E58CC122-8BB2-4E59-ADEB-B09E5483F643}");

        /// <inheritdoc />
        public event EventHandler<HasChangedEventArgs> OnHasChanged;

        /// <inheritdoc />
        public void UndoChanges(XmlReader reader)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
