/*
 * Holds one user-defined maths channel (name, units, expression and validation state), keeping the
 * expression in the user's culture format for editing and giving it back in English format for
 * cloning. Property setters mark the equation as edited, while ExpressionError, the IDataErrorInfo
 * indexer and HasError report problems to the UI. Shared settings are read from application
 * resources. The CAN, OBD and maths channel collections feed AdditionalChannels, which is rebuilt
 * whenever any of them changes. Names are checked against other maths channels and CAN signals,
 * and the selected equation is never offered itself or any equation that refers to it.
 */
using Racelogic.Core;
using Racelogic.DataSource;
using Racelogic.Utilities;
using Racelogic.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using static ZenveTec.Settings.FileRoutines.Save;
using Properties = ZenveTec.Properties;
using Settings = ZenveTec.Settings;

namespace ZenveTec
{
    public class MathsChannelEquation : Settings.Maths.MathsChannelEquationBase, ICloneable, IDataErrorInfo, IComparable
    {
        /// <summary>
        /// Backing field for ExpressionError; its setter may store the too-long message in place of
        /// null.
        /// </summary>
        private string expressionError;

        private bool forceCheckError;

        /// <summary>
        /// Read once from application resources when the object is created; FormattedLengthError
        /// passes it on when building the formula.
        /// </summary>
        private SceneCanvas SceneSettings = (SceneCanvas)Application.Current.Resources["SceneCanvas"];

        public MathsChannelEquation() : base("", "")
        {
            Initialise();
            // A new blank equation asks the UI to show its errors straight away.
            ForceCheckError = true;
        }

        public MathsChannelEquation(string name, string expression) : this(name, expression, null)
        {
        }

        public MathsChannelEquation(string name, string expression, ReadOnlyCollection<ExpressionElement> elementsUsed) : base(name, expression)
        {
            // The incoming expression uses English separators and is stored in the user's culture
            // format, before Initialise builds the channel lists.
            Expression = ConvertExpressionToUiFormat(expression);
            Initialise();

            //Lets the isValid property get set to true/false if it is passed in
            if (elementsUsed != null)
            {
                // When elements are supplied they are used as given, and the builder check below
                // is skipped.
                ElementsUsed = elementsUsed;
                return;
            }

            // Without supplied elements, the used elements come from an ExpressionBuilder fed with
            // the same channels and text the editor would see.
            var checkEquation = new ExpressionBuilder();

            //These next two are now settable, but for the time being we have hard coded them
            checkEquation.AllowLogX_Y = false;
            checkEquation.IsInDegrees = false;

            checkEquation.StandardChannels = ((MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"]).StandardChannels;
            // AdditionalChannels was filled by Initialise above, so Initialise must run before
            // this line.
            checkEquation.AdditionalChannels = AdditionalChannels;
            checkEquation.Text = Expression;
            checkEquation.ForceCheckForErrors = true;

            // A copy is stored so later changes inside the builder do not reach this equation.
            if (checkEquation.ElementsUsed != null)
                ElementsUsed = new ReadOnlyCollection<ExpressionElement>(checkEquation.ElementsUsed.ToList());
            checkEquation = null;
        }

        /// <summary>
        /// IDataErrorInfo lookup: only Name and Units are validated, and any other property name
        /// gets null, meaning no error.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string message = null;
                switch (propertyName)
                {
                    case "Name":
                        message = ValidateName();
                        break;
                    case "Units":
                        message = ValidateUnits();
                        break;
                }

                return message;
            }
        }

        public override AccelerationUnit AccelerationUnits
        {
            get => base.AccelerationUnits;
            set
            {
                // Like the other overridden setters, HasChanged is set only when the value really
                // differs, so writing back the same value leaves the edited flag alone.
                if (value != base.AccelerationUnits)
                {
                    base.AccelerationUnits = value;
                    HasChanged = true;
                }
            }
        }

        public ChannelSelections AdditionalChannels { get; private set; }

        public override DistanceUnit DistanceUnits
        {
            get => base.DistanceUnits;
            set
            {
                if (value != base.DistanceUnits)
                {
                    base.DistanceUnits = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Reverses ConvertExpressionToUiFormat, decimal separator first. For example, with "," as
        /// decimal and ";" as list separator, "max(1,5;2)" becomes "max(1.5;2)" and then
        /// "max(1.5,2)". Swapping the steps would turn the decimal comma into a list comma.
        /// </summary>
        public override string EnglishFormattedExpression
        {
            get
            {
                string output = Expression;

                // Dispatcher.Invoke runs the replacement synchronously on the UI thread, so the UI
                // thread's culture is used and output is set before it is returned.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // v17 Replace the seperator character from culturescale back to English US
                    // 14.2 Replace the seperator character
                    if (CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator != ".")
                        output = output.Replace(CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator, ".");
                    //14.3 Replace the seperator character from culturescale back to English US
                    if (CultureInfo.CurrentUICulture.TextInfo.ListSeparator.First() != ',')
                        output = output.Replace(CultureInfo.CurrentUICulture.TextInfo.ListSeparator.First().ToString(), ",");
                });

                return output;
            }
        }

        /// <summary>
        /// No whole-object error is reported; errors are given per property through the indexer.
        /// </summary>
        public string Error => null;

        public override string Expression
        {
            get => base.Expression;
            set
            {
                if (value != base.Expression)
                {
                    base.Expression = value;
                    HasChanged = true;
                    // A changed expression clears any earlier error, keeping the too-long check.
                    ExpressionError = FormattedLengthError ? Properties.NotTranslated.MathsChannelIsTooLong : null;
                }
            }
        }

        public string ExpressionError
        {
            get => expressionError;
            set
            {
                // The comparison uses the value passed in, so assigning null while the formula is
                // too long still ends with the too-long message stored.
                if (value != expressionError)
                {
                    expressionError = value;
                    if (expressionError == null && FormattedLengthError)
                        expressionError = Properties.NotTranslated.MathsChannelIsTooLong;
                    RaisePropertyChanged("ExpressionError");
                }
            }
        }

        /// <summary>
        /// Check if the maths channel is too long after it has been formatted
        /// </summary>
        private bool FormattedLengthError
        {
            get
            {
                // Empty or blank expressions never count as too long.
                if (string.IsNullOrWhiteSpace(Expression))
                    return false;

                try
                {
                    // The formula is built in the form used for saving, with this equation's
                    // VciBins and the selected product.
                    var formula = GetMathsChannnelSource(SceneSettings, this, VciBins, UserSettings.SelectedProduct);
                    var formattedLength = formula.Length;

                    //each '<' entry will expand to 4 bytes
                    //each '>' entry will expand to 4 bytes
                    //each '&' entry will expand to 5 bytes

                    var indexes = Settings.FileRoutines.AllIndexesOf(formula, "<", false);
                    // Each character already counts once in Length, so only the extra bytes are
                    // added: 3 for '<' and '>', 4 for '&'.
                    formattedLength += 3 * indexes.Count;
                    indexes = Settings.FileRoutines.AllIndexesOf(formula, ">", false);
                    formattedLength += 3 * indexes.Count;
                    indexes = Settings.FileRoutines.AllIndexesOf(formula, "&", false);
                    formattedLength += 4 * indexes.Count;

                    // The limit is 4095. For example, a 4090-character formula with two '&' gives
                    // 4090 + 8 = 4098, which is too long.
                    return formattedLength > (1024 * 4) - 1;
                }
                catch
                {
                    // Any failure while building the formula is treated as not too long.
                    return false;
                }
            }
        }

        public bool ForceCheckError
        {
            get => forceCheckError;
            set
            {
                if (value != forceCheckError)
                {
                    forceCheckError = value;
                    RaisePropertyChanged("ForceCheckError");
                }
            }
        }

        /// <summary>
        /// An empty expression counts as an error even when no error text is set.
        /// </summary>
        public bool HasError => !string.IsNullOrEmpty(ExpressionError) || !IsNameOk || string.IsNullOrEmpty(Expression);

        public bool IsNameOk => ValidateName() == null;

        public override string Name
        {
            get => base.Name;
            set
            {
                if (value != base.Name)
                {
                    base.Name = value;
                    HasChanged = true;
                }
            }
        }

        public override SpeedUnit SpeedUnits
        {
            get => base.SpeedUnits;
            set
            {
                if (value != base.SpeedUnits)
                {
                    base.SpeedUnits = value;
                    HasChanged = true;
                }
            }
        }

        public override string Units
        {
            get => base.Units;
            set
            {
                if (value != base.Units)
                {
                    base.Units = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Vci Bin information used by this equation
        /// </summary>
        internal List<Settings.VciBin> VciBins { get; set; }

        internal Dictionary<object, string> ChannelsUsed { get; set; }

        internal bool ContainsMathsChannel
        {
            get
            {
                // True when any "add_" element used here matches a current maths channel whose
                // name, with spaces and hyphens turned into underscores, follows "add_". For
                // example, "Lap Time-2" matches "add_Lap_Time_2". The first match returns true.
                if (ElementsUsed != null && ElementsUsed.Count > 0)
                {
                    var items = (MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"];
                    var results = ElementsUsed.Where(e => e.InsertText.StartsWith("add_"));
                    foreach (var element in results)
                    {
                        var maths = items.Equations.Where(eqn => string.Equals(element.InsertText, "add_" + eqn.Name.Replace(" ", "_").Replace("-", "_")));
                        foreach (var i in maths)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Indicates if the equation has been edited
        /// </summary>
        internal bool HasChanged { get; private set; }

        public object Clone()
        {
            // The English-format expression is passed because the constructor converts it to UI
            // format again.
            var mathsChannelEquation = new MathsChannelEquation(Name, EnglishFormattedExpression);

            // ChannelsUsed entries are copied pair by pair, so the clone gets its own dictionary.
            foreach (var pair in ChannelsUsed)
                mathsChannelEquation.ChannelsUsed.Add(pair.Key, pair.Value);

            mathsChannelEquation.ExpressionError = ExpressionError;
            mathsChannelEquation.ForceCheckError = ForceCheckError;
            mathsChannelEquation.AccelerationUnits = AccelerationUnits;
            mathsChannelEquation.DistanceUnits = DistanceUnits;
            mathsChannelEquation.SpeedUnits = SpeedUnits;
            mathsChannelEquation.Units = Units;

            // ElementsUsed is copied after construction, replacing whatever the builder check in
            // the constructor found.
            if (ElementsUsed != null)
                mathsChannelEquation.ElementsUsed = new ReadOnlyCollection<ExpressionElement>(ElementsUsed.ToList());
            else
                mathsChannelEquation.ElementsUsed = null;

            // The setters above marked the clone as edited, so the flag is cleared to make it
            // start unchanged.
            mathsChannelEquation.ClearHasChanged();
            return mathsChannelEquation;
        }

        /// <summary>
        /// Orders by Name using culture-sensitive string.Compare; a null obj or one that is not a
        /// MathsChannelEquation throws.
        /// </summary>
        public int CompareTo(object obj) => string.Compare(Name, ((MathsChannelEquation)obj).Name);

        public override string ToString() => Name;

        internal void ClearHasChanged() => HasChanged = false;

        /// <summary>
        /// Goes through the setters, so HasChanged becomes true if any copied value differs. The
        /// channel dictionary and element list are copied, not shared.
        /// </summary>
        internal void Copy(MathsChannelEquation copy)
        {
            Name = copy.Name;
            Units = copy.Units;
            Expression = copy.Expression;
            ExpressionError = copy.ExpressionError;
            ForceCheckError = copy.ForceCheckError;
            ChannelsUsed.Clear();

            foreach (var pair in copy.ChannelsUsed)
                ChannelsUsed.Add(pair.Key, pair.Value);

            if (copy.ElementsUsed != null)
                ElementsUsed = new ReadOnlyCollection<ExpressionElement>(copy.ElementsUsed.ToList());
            else
                ElementsUsed = null;

            AccelerationUnits = copy.AccelerationUnits;
            DistanceUnits = copy.DistanceUnits;
            SpeedUnits = copy.SpeedUnits;
        }

        private void CanSignals_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => UpdateAdditionalChannels();

        /// <summary>
        /// Converts English separators to the UI culture, list separator first. For example, with
        /// ";" and ",", "max(1.5,2)" becomes "max(1.5;2)" and then "max(1,5;2)". Doing the decimal
        /// step first would let the list step rewrite the new commas.
        /// </summary>
        private string ConvertExpressionToUiFormat(string expression)
        {
            string output = expression;

            Application.Current.Dispatcher.Invoke(() =>
            {
                //List seperator
                if (!CultureInfo.CurrentUICulture.TextInfo.ListSeparator.First().Equals(','))
                    output = output.Replace(",", CultureInfo.CurrentUICulture.TextInfo.ListSeparator.First().ToString());

                //Decimal seperator
                if (CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator != ".")
                    output = output.Replace(".", CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator);
            });

            return output;
        }

        /// <summary>
        /// Collects the selected equation and every equation that uses it through "add_" plus its
        /// name, directly or through others. For example, with A selected, B using add_A and C
        /// using add_B, the result is A, B, C.
        /// </summary>
        private void GetReferencedEquations(ObservableCollection<MathsChannelEquation> equations, MathsChannelEquation selectedEquation,
            List<MathsChannelEquation> referencedEquations)
        {
            if (selectedEquation != null && !string.IsNullOrEmpty(selectedEquation.Name))
            {
                // Spaces and hyphens are replaced here, as in ContainsMathsChannel.
                var results = equations.Where(e => e == selectedEquation || e.Expression.Contains("add_" + selectedEquation.Name.Replace(' ', '_').Replace('-', '_')));
                foreach (var r in results)
                {
                    // The Contains check stops the recursion from looping when equations refer to
                    // each other in a circle.
                    if (!referencedEquations.Contains(r))
                    {
                        referencedEquations.Add(r);
                        GetReferencedEquations(equations, r, referencedEquations);
                    }
                }
            }
        }

        private void Initialise()
        {
            // ChannelsUsed and AdditionalChannels are created here, so each constructor must call
            // Initialise before using them.
            ChannelsUsed = new Dictionary<object, string>();
            AdditionalChannels = new ChannelSelections();

            var mathSettings = (MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"];

            // CollectionChangedEventManager holds weak references, so these shared settings
            // collections do not keep this equation alive. Any change to the two CAN signal lists,
            // the equations or the OBD signals rebuilds AdditionalChannels.
            CollectionChangedEventManager.AddHandler(((CanSettings)Application.Current.Resources["CanSettings"]).Signals, (s, e) => CanSignals_CollectionChanged(s, e));
            CollectionChangedEventManager.AddHandler(((CanSettings)Application.Current.Resources["CanSettings2"]).Signals, (s, e) => CanSignals_CollectionChanged(s, e));
            CollectionChangedEventManager.AddHandler(mathSettings.Equations, (s, e) => MathsEquations_CollectionChanged(s, e));

            var obdSettings = (ObdSettings)Application.Current.Resources["ObdSettings"];
            if (obdSettings != null && obdSettings.Signals != null)
                CollectionChangedEventManager.AddHandler(obdSettings.Signals, (s, e) => ObdMathsEquations_CollectionChanged(s, e));

            UpdateAdditionalChannels();
        }

        private void MathsEquations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => UpdateAdditionalChannels();

        private void ObdMathsEquations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => UpdateAdditionalChannels();

        /// <summary>
        /// Matches name and units both, ignoring case.
        /// </summary>
        private bool AdditionalChannelsContainsChannel(string name, string units)
        {
            var result = false;
            foreach (var a in AdditionalChannels.Where(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) && string.Equals(c.Units, units, StringComparison.OrdinalIgnoreCase)))
            {
                result = true;
                break;
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the channel list from scratch in a fixed order: valid signals from both CAN
        /// settings, then logged OBD signals, then usable maths channels. A property change is
        /// raised when done.
        /// </summary>
        private void UpdateAdditionalChannels()
        {
            AdditionalChannels.Clear();

            var count = 0;
            var newName = string.Empty;

            foreach (var sig in ((CanSettings)Application.Current.Resources["CanSettings"]).Signals)
            {
                if (sig.IsValid)
                {
                    count = 1;
                    newName = sig.Signal.Name;
                    // A clash extends the name already built rather than the original, and count
                    // restarts per signal. For example, "Speed" becomes "Speed_1", and if that
                    // exists too, "Speed_1_2".
                    while (AdditionalChannelsContainsChannel(newName, sig.Signal.Units))
                    {
                        newName = $"{newName}_{count++}";
                    }

                    AdditionalChannels.Add(new ChannelSelection(newName, sig.Signal.Units));
                }
            }

            foreach (var sig in ((CanSettings)Application.Current.Resources["CanSettings2"]).Signals)
            {
                if (sig.IsValid)
                {
                    count = 1;
                    newName = sig.Signal.Name;
                    while (AdditionalChannelsContainsChannel(newName, sig.Signal.Units))
                    {
                        newName = $"{newName}_{count++}";
                    }
                    AdditionalChannels.Add(new ChannelSelection(newName, sig.Signal.Units));
                }
            }

            // Only OBD signals marked for logging are added, and a clash gets a single "_obd"
            // suffix without any further check.
            foreach (var sig in ((ObdSettings)Application.Current.Resources["ObdSettings"]).Signals.Where(s => s.Log))
            {
                newName = sig.ToString();
                if (AdditionalChannelsContainsChannel(newName, sig.Units.Item1.LocalisedString()))
                {
                    newName = newName + "_obd";
                }
                AdditionalChannels.Add(new ChannelSelection(newName, sig.Units.Item1.LocalisedString()));
            }

            var mcs = (MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"];
            var referencedEquations = new List<MathsChannelEquation>();
            // Equations found here are left out below, so the selected equation cannot be offered
            // an equation that depends on it and thus make a circular reference.
            GetReferencedEquations(mcs.Equations, mcs.SelectedEquation, referencedEquations);
            // Maths channels with errors are skipped, and those added have empty units.
            foreach (var equation in mcs.Equations.Where(m => !m.HasError && !m.Equals(mcs.SelectedEquation)))
            {
                if (!referencedEquations.Contains(equation))
                    AdditionalChannels.Add(new ChannelSelection(equation.Name, ""));
            }

            RaisePropertyChanged("AdditionalChannels");
        }

        /// <summary>
        /// Checks are made in order (empty name, forbidden characters, a name taken by another
        /// maths channel, a name taken by a CAN signal), and the first failure is returned.
        /// </summary>
        private string ValidateName()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                return Properties.Resources.ValueCannotBeEmpty;
            }

            if (!AddToLibraryViewModel.CheckNameOk(Name, new[] { '&', '<', '>' }, false, true))
            {
                return string.Format(Properties.Resources.ValueCannotContainTheseCharacters, "& < >");
            }

            var mcs = (MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"];

            // The maths channel check runs only when a named equation is selected; both this
            // equation and the selected one are left out of the comparison.
            if (mcs.SelectedEquation != null && !string.IsNullOrEmpty(mcs.SelectedEquation.Name) && IsNameUsedByMathsChannel(Name, this, mcs.SelectedEquation))
            {
                return Properties.Resources.NameAlreadyUsedByMathsChannel;
            }
            else if (IsNameUsedByCanChannel(Name))
            {
                return Properties.Resources.NameAlreadyUsedByCanChannel;
            }
            return null;
        }

        /// <summary>
        /// Usable where no instance exists; the given equations are left out of the maths channel
        /// check.
        /// </summary>
        internal static bool IsNameAvailable(string name, params MathsChannelEquation[] exclude) => !IsNameUsedByMathsChannel(name, exclude) && !IsNameUsedByCanChannel(name);

        private static bool IsNameUsedByMathsChannel(string name, params MathsChannelEquation[] exclude)
        {
            var mcs = (MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"];
            // Name comparison is exact and case-sensitive.
            return mcs.Equations.Any(m => !exclude.Contains(m) && string.Equals(m.Name, name));
        }

        private static bool IsNameUsedByCanChannel(string name)
        {
            CanSettings cs1 = ((CanSettings)Application.Current.Resources["CanSettings"]);
            CanSettings cs2 = ((CanSettings)Application.Current.Resources["CanSettings2"]);

            // Both CAN settings are checked, including signals that are not valid.
            return cs1.Signals.Any(c => string.Equals(c.Signal.Name, name)) || cs2.Signals.Any(c => string.Equals(c.Signal.Name, name));
        }

        /// <summary>
        /// Units may be empty; only the forbidden characters are rejected.
        /// </summary>
        private string ValidateUnits()
        {
            if (!AddToLibraryViewModel.CheckNameOk(Units, new[] { '&', '<', '>' }, false, true))
            {
                return string.Format(Properties.Resources.ValueCannotContainTheseCharacters, "& < >");
            }
            return null;
        }
    }
}
