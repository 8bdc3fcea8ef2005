/*
 * Wraps a settings CAN signal with the checks and unit choices a signal editor binds to. The
 * IDataErrorInfo indexer reports per-field errors, while IsValid combines the name, identifier,
 * length, range and multiplexor checks, some of which ask other listeners through the
 * weak-reference messenger. Every constructor subscribes to the inner Signal's PropertyChanged, so
 * edits to the wrapped signal re-raise the wrapper's property names (often with IsValid) and set
 * HasChanged. For vehicle database sources, construction requests matching database signals and
 * builds a list of alternative units, each with its own scale and offset. Setting SelectedUnit
 * writes that unit's name, scale and offset back into the signal, and Clone and Copy carry the
 * unit list and selection across instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using CommunityToolkit.Mvvm.Messaging;
using Messenger = CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger;
using Racelogic.CanPackage;
using Racelogic.Core;
using Racelogic.Core.Win;
using Racelogic.DataSource;
using Racelogic.DataSource.CanFd;
using Racelogic.Permissions;
using Racelogic.Utilities.Win;
using VBoxVideo.Shared;
using VBoxVideo.Shared.Messages;
using ZenveTec.Settings;
using ZenveTec.Settings.Properties;
using Extensions = Racelogic.Core.Extensions;

namespace ZenveTec
{
    public class CanSignal : Settings.CanSignal, IDataErrorInfo
    {
        /// <summary>
        /// Backing field for SelectedUnit, holding the unit, its scale and its offset; it stays
        /// null unless a unit list was built or copied in.
        /// </summary>
        private Tuple<ObdUnitTypes, double, double> selectedUnit;

        /// <summary>
        /// Only vehicle database sources look up matching database signals, so AvailableUnits stays
        /// null for every other source.
        /// </summary>
        public CanSignal(CanOrBluetoothSourceType source, string sourceFile, Racelogic.DataSource.CanFullSignal signal = null, Racelogic.DataSource.CanFullSignal multiplexorSignal = null)
            : base(source, sourceFile, AsCanFdSignal(signal), AsCanFdSignal(multiplexorSignal))
        {
            if (source == CanOrBluetoothSourceType.VehicleDatabase)
            {
                // GetAvailableUnits reads SourceFile, Name and the signal's current Scale and
                // Offset, and may set SelectedUnit, which overwrites Units, Scale and Offset.
                this.GetAvailableUnits();
            }

            // Attached after GetAvailableUnits, so the unit rewrite during construction does not
            // reach CanSignalPropertyChanged or set HasChanged through it.
            this.Signal.PropertyChanged += this.CanSignalPropertyChanged;
        }

        /// <summary>
        /// Wraps an existing settings signal without any unit lookup, so AvailableUnits stays null.
        /// </summary>
        internal CanSignal(Settings.CanSignal signal) : base(signal)
        {
            this.Signal.PropertyChanged += this.CanSignalPropertyChanged;
        }

        /// <summary>
        /// The base class keeps its signal as a CanFdFullSignal (a copy of the one given), so a
        /// plain CanFullSignal, as database files give, is copied into one first.
        /// </summary>
        private static CanFdFullSignal AsCanFdSignal(Racelogic.DataSource.CanFullSignal signal)
        {
            // A null signal stays null, and a signal that is already a CanFdFullSignal is passed
            // through unchanged for the base class to copy.
            if (signal == null || signal is CanFdFullSignal)
            {
                return (CanFdFullSignal)signal;
            }

            var fdSignal = new CanFdFullSignal();
            fdSignal.Copy(signal);
            // Set after Copy, so the plain signal's IsExtended flag decides the identifier format
            // of the FD copy.
            fdSignal.IdFormat = signal.IsExtended ? IdFormatType.Extended : IdFormatType.Standard;
            return fdSignal;
        }

        /// <summary>
        /// Used by Clone, so the copy gets its own unit array and its own PropertyChanged
        /// subscription.
        /// </summary>
        private CanSignal(CanSignal signal) : base(signal)
        {
            if (signal.AvailableUnits != null)
            {
                // A new array is made, so later changes to one instance's array do not show in the
                // other; the tuples themselves are immutable and can be shared.
                this.AvailableUnits = new Tuple<ObdUnitTypes, double, double>[signal.AvailableUnits.Length];
                for (int i = 0; i < this.AvailableUnits.Length; i++)
                {
                    this.AvailableUnits[i] = signal.AvailableUnits[i];
                }

                // Set only together with a unit list, because the setter reads value.Item1 and
                // would throw on null; it also rewrites the new signal's Units, Scale and Offset
                // from the selected tuple.
                this.SelectedUnit = signal.SelectedUnit;
            }

            this.Signal.PropertyChanged += this.CanSignalPropertyChanged;
        }

        /// <summary>
        /// Returns null when the named property has no error, including for any property name not
        /// checked here; MultiplexorSignal and MultiplexorType share one check, so the error shows
        /// on whichever field the view asks about.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string error = null;

                if (string.Equals(propertyName, nameof(this.Name)))
                {
                    error = this.ValidateProperty(this.Name, true);
                }

                if (string.Equals(propertyName, nameof(this.Units)))
                {
                    error = this.ValidateProperty(this.Units, false);
                }

                if (string.Equals(propertyName, nameof(this.MultiplexorSignal)) || string.Equals(propertyName, nameof(this.MultiplexorType)))
                {
                    // Only the SignalValue type needs a multiplexor signal, so other types never
                    // report this error.
                    if (this.MultiplexorType == MultiplexorType.SignalValue && this.MultiplexorSignal == null)
                    {
                        error = Hd2Resources.MultiplexorSignalNotSet;
                    }
                }

                if (string.Equals(propertyName, nameof(this.Multiplexor)))
                {
                    // A missing multiplexor value is reported before the range check in
                    // IsMultiplexorValid, which also treats a null value as invalid.
                    if (this.Multiplexor == null)
                    {
                        error = Hd2Resources.MultiplexorValueNotSet;
                    }
                    else if (!this.IsMultiplexorValid)
                    {
                        error = Hd2Resources.MultiplexorValueNotValid;
                    }
                }

                return error;
            }
        }

        /// <summary>
        /// Gets an array of all the units availble for this signal.
        /// Contains a tuple of the unit, the scale and the offset.
        /// </summary>
        public Tuple<ObdUnitTypes, double, double>[] AvailableUnits { get; private set; }

        /// <summary>
        /// Always empty, so errors are reported only per property through the indexer.
        /// </summary>
        public string Error => string.Empty;

        public override bool IsNameOk
        {
            get
            {
                bool returnValue = base.IsNameOk;

                if (returnValue)
                {
                    // Other listeners are asked only once the base name check passes.
                    var message = VerifyIsSignalNameOkRequestMessage.Create(this, this.Signal.Name);
                    Messenger.Default.Send(message);
                    // Each listener replies with a set of results and the name is accepted only if
                    // every entry of every reply is valid; with no replies at all, All returns
                    // true and the name passes.
                    returnValue = message.Responses.All(response => response.All(x => x.isValid));
                }

                return returnValue;
            }
        }

        /// <summary>
        /// A vehicle database signal with an encrypted data segment is valid without further checks.
        /// Raw CAN logging needs only a non-zero identifier. Otherwise every check must pass, and
        /// Bluetooth signals may keep identifier 0.
        /// </summary>
        public override bool IsValid => (this.Source == CanOrBluetoothSourceType.VehicleDatabase && this.Signal.HasEncryptedDataSegment) ||
                                        (this.LogRawCan
                                            ? this.Signal.Identifier != 0
                                            : this.IsNameOk && (this.Signal.Identifier != 0 || this.Source == CanOrBluetoothSourceType.BluetoothObd) &&
                                              this.Signal.Length != 0 && this.IsMaxMinValid && this.IsMultiplexorValid &&
                                              (this.Signal.MultiplexorType != MultiplexorType.SignalValue || this.MultiplexorSignal != null));

        public bool IsMaxMinValid
        {
            get
            {
                // Both limits at zero counts as no range set, which is always valid.
                if (this.Signal.Maximum == 0 && this.Signal.Minimum == 0) return true;

                // The helper gives the span already scaled, with min at or below max.
                Helper.GetCanChannelMaxMinValues(this.Signal, 0, 0, out double max, out double min);
                // Fails only when the user's range lies wholly below or wholly above the signal's
                // span, so partial overlap passes; for example, with a span of 0 to 255, a range
                // of 300 to 400 fails while -10 to 10 passes.
                if ((this.Signal.Minimum < min && this.Signal.Maximum < min) || (this.Signal.Minimum > max && this.Signal.Maximum > max)) return false;

                return true;
            }
        }

        public Tuple<ObdUnitTypes, double, double> SelectedUnit
        {
            get => this.selectedUnit;
            set
            {
                // The change is raised before the signal is updated, and a null value throws on
                // value.Item1 after the field is already set.
                this.selectedUnit = value;
                this.RaisePropertyChanged(nameof(this.SelectedUnit));
                // Units gets the localised name of the unit type, while scale and offset go
                // straight onto the signal; those two changes only set HasChanged through the
                // handler, as it re-raises neither.
                this.Units = Extensions.LocalisedString(value.Item1);
                this.Signal.Scale = value.Item2;
                this.Signal.Offset = value.Item3;
            }
        }

        internal bool IsMultiplexorValid
        {
            get
            {
                var returnValue = false;
                if (this.MultiplexorType == MultiplexorType.SignalValue)
                {
                    if (this.Multiplexor != null && this.MultiplexorSignal != null && !this.MultiplexorError)
                    {
                        // The helper gives the span already scaled, with min at or below max.
                        Helper.GetCanChannelMaxMinValues(this.MultiplexorSignal.Signal, 0, 0, out double max, out double min);

                        // Scales the raw multiplexor value into the multiplexor signal's units
                        // before the range check; for example, a value of 4 with scale 0.5 and
                        // offset 1 gives 3, which must lie within min and max.
                        double calcValue = (this.Multiplexor.Value * this.MultiplexorSignal.Signal.Scale) + this.MultiplexorSignal.Signal.Offset;
                        if (calcValue >= min && calcValue <= max)
                        {
                            returnValue = true;
                        }
                    }
                }
                else
                {
                    // Multiplexor types other than SignalValue need no value check.
                    returnValue = true;
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Goes through the private copy constructor so the unit list and selection come along.
        /// </summary>
        public override object Clone() => new CanSignal(this);

        public override void Copy(Settings.CanSignal copy)
        {
            base.Copy(copy);
            // When the source is a plain settings signal or has no unit list, the existing
            // AvailableUnits and selected unit are kept as they were.
            if (copy is CanSignal temp && temp.AvailableUnits != null)
            {
                this.AvailableUnits = new Tuple<ObdUnitTypes, double, double>[temp.AvailableUnits.Length];
                for (var i = 0; i < this.AvailableUnits.Length; i++)
                    this.AvailableUnits[i] = temp.AvailableUnits[i];

                this.SelectedUnit = temp.SelectedUnit;
            }
        }

        private void CanSignalPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // nameof(this.Signal.Name) yields just "Name", so these compare against the inner
            // signal's own property names.
            if (string.Equals(e.PropertyName, nameof(this.Signal.Name)))
            {
                this.RaisePropertyChanged(nameof(this.Name));
                this.RaisePropertyChanged(nameof(this.Description));
                // A name change feeds IsNameOk and so IsValid, which is raised as well.
                this.RaisePropertyChanged(nameof(this.IsValid));
            }
            else if (string.Equals(e.PropertyName, nameof(this.Signal.Units)))
            {
                this.RaisePropertyChanged(nameof(this.Units));
            }
            else if (string.Equals(e.PropertyName, nameof(this.Signal.Multiplexor)))
            {
                this.RaisePropertyChanged(nameof(this.Multiplexor));
                this.RaisePropertyChanged(nameof(this.IsValid));
            }
            else if (string.Equals(e.PropertyName, nameof(this.Signal.MultiplexorType)))
            {
                this.RaisePropertyChanged(nameof(this.MultiplexorType));
                // MultiplexorSignal is raised as well because the indexer checks it together with
                // the type.
                this.RaisePropertyChanged(nameof(this.MultiplexorSignal));
                this.RaisePropertyChanged(nameof(this.IsValid));
            }
            else if (string.Equals(e.PropertyName, nameof(this.LogRawCan)) || string.Equals(e.PropertyName, nameof(this.Signal.Identifier)) ||
                     string.Equals(e.PropertyName, nameof(this.Signal.Length)) || string.Equals(e.PropertyName, nameof(this.Signal.DataLengthCode)))
            {
                // These properties feed IsValid but have no wrapper property of their own to
                // raise.
                this.RaisePropertyChanged(nameof(this.IsValid));
            }

            // Set for every property change of the inner signal, including ones not re-raised
            // above, such as Scale and Offset.
            this.HasChanged = true;
        }

        private void GetAvailableUnits()
        {
            // The constructor already checks the source, so this guards only any other call.
            if (this.Source == CanOrBluetoothSourceType.VehicleDatabase)
            {
                // SourceFile must contain at least one "->" separator; the first two parts go to
                // the request and any further parts are ignored.
                string[] sourcePath = this.SourceFile.Split(new[] { "->" }, StringSplitOptions.None);
                var unitsList = new List<Tuple<ObdUnitTypes, double, double>>();
                var message = new RequestMatchingCanSignalsMessage(sourcePath[0], sourcePath[1], this.Name);
                // Listeners fill MatchingSignals, and a null result is treated as an empty list
                // below.
                Messenger.Default.Send(message);

                // Based on the source file and name we need to find the potential matching signals from the CAN DB
                foreach (Racelogic.CanPackage.Signal match in message.MatchingSignals ?? new List<Racelogic.CanPackage.Signal>())
                {
                    // Check the offset is zero
                    if (match.Offset == 0)
                    {
                        // Build up the units list - order defines the priority of units!!!
                        switch (CanSettings.RemoveInvalidXmlCharacters(match.Units, false))
                        {
                            // These units offer no alternatives, so the list stays empty and
                            // AvailableUnits keeps its previous value.
                            case "°F":
                            case "":
                            case "%":
                            case "rpm":
                            case "L/h":
                            case "on/off":
                            case "m/s²":
                            case "°/s":
                            case "mm":
                            case "g":
                            case "V":
                            case "mV":
                            case "m/s":
                            case "rad/s":
                            case "kPaG":
                            case "L":
                            case "mm³":
                            case "s":
                            case "Nm":
                                break;
                            // Each alternative scale is the database scale times a linear factor
                            // with offset 0; for example, with a database scale of 1, bar gets
                            // PsiToBar and millibar 1000 times PsiToBar.
                            case "psi":
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.Psi, match.Scale, 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.Bar, PressureConstants.PsiToBar * match.Scale, 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.MilliBar, (PressureConstants.PsiToBar * 1000) * match.Scale, 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.KiloPascal, PressureConstants.PsiToKiloPascal * match.Scale, 0));
                                break;
                            case "bar":
                                // Psi is reached by dividing by PsiToBar, which inverts the
                                // psi-to-bar factor.
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.Psi, match.Scale / PressureConstants.PsiToBar, 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.Bar, match.Scale, 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.MilliBar, (1000) * match.Scale, 0));
                                // Example: for bar, the kPa scale equals the bar scale times
                                // PsiToKiloPascal divided by PsiToBar.
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.KiloPascal, (PressureConstants.PsiToKiloPascal * match.Scale) / PressureConstants.PsiToBar, 0));
                                break;
                            case "mbar":
                                // Millibar is first divided by 1000 to give bar, then converted as
                                // in the bar case.
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.Psi, match.Scale / (1000 * PressureConstants.PsiToBar), 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.MilliBar, match.Scale, 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.Bar, match.Scale / 1000, 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.KiloPascal, match.Scale * PressureConstants.PsiToKiloPascal / PressureConstants.PsiToBar / 1000, 0));
                                break;
                            case "kPa":
                                // Kilopascal scales are divided by PsiToKiloPascal to reach psi,
                                // then multiplied by PsiToBar to reach bar.
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.Psi, match.Scale / PressureConstants.PsiToKiloPascal, 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.Bar, match.Scale * PressureConstants.PsiToBar / PressureConstants.PsiToKiloPascal, 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.MilliBar, match.Scale * 1000 * PressureConstants.PsiToBar / PressureConstants.PsiToKiloPascal, 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.KiloPascal, match.Scale, 0));
                                break;
                            case "km/h":
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.KilometresPerHour, match.Scale, 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.MilesPerHour, SpeedConstants.KilometresPerHourToMilesPerHour * match.Scale, 0));
                                break;
                            case "mph":
                                // Miles per hour to kilometres per hour divides by the km/h-to-mph
                                // factor.
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.KilometresPerHour, match.Scale / SpeedConstants.KilometresPerHourToMilesPerHour, 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.MilesPerHour, match.Scale, 0));
                                break;
                            case "°":
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.Degrees, match.Scale, 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.Radians, Maths.DegreesToRadians * match.Scale, 0));
                                break;
                            case "rad":
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.Degrees, Maths.RadiansToDegrees * match.Scale, 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.Radians, match.Scale, 0));
                                break;
                            case "km":
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.KilometreMetric, match.Scale, 0));
                                // Kilometres become metres (times 1000) before the metres-to-miles
                                // factor is applied.
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.MileImperial, 1000 * DistanceConstants.MetresToMiles * match.Scale, 0));
                                break;
                            case "mi":
                                // The inverse of the kilometre case: divides by 1000 times the
                                // metres-to-miles factor.
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.KilometreMetric, match.Scale / (DistanceConstants.MetresToMiles * 1000), 0));
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.MileImperial, match.Scale, 0));
                                break;
                            case "°C":
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.Celsius, match.Scale, 0));
                                // Fahrenheit scale is the Celsius scale times 9/5, stored with
                                // offset +32. Example: with a match scale of 1, Fahrenheit gets
                                // scale 1.8.
                                unitsList.Add(new Tuple<ObdUnitTypes, double, double>(ObdUnitTypes.Fahrenheit, match.Scale * 9.0 / 5.0, 32));
                                break;

                            default:
                                // Unknown units show a message box only when the licence check
                                // gets a response and that response is true; otherwise they are
                                // skipped silently.
                                var licenceManagerCheck = RegisteredFunctionCheckRequestMessage.Create(RegisteredFunction.RaceCheckUnknownCANUnits);
                                Messenger.Default.Send(licenceManagerCheck);
                                if (licenceManagerCheck.HasReceivedResponse && licenceManagerCheck.Response)
                                {
                                    // The text shows the wrapped signal's Units, not the matching
                                    // signal's units.
                                    MessageBox.Show("VehicleEcuDataBase.GetAvailableUnits() - unrecognised units (" + this.Signal.Units + ")");
                                }

                                break;
                        }
                    }

                    // No list is built when the match's offset is non-zero or its units have no
                    // alternatives.
                    if (unitsList.Count > 0)
                    {
                        this.AvailableUnits = unitsList.ToArray();
                        // The default is the entry whose scale and offset exactly equal the
                        // signal's current ones; for example, a °C match with scale 0.1 on a
                        // signal with scale 0.1 and offset 0 selects Celsius, and with no exact
                        // match the first entry wins.
                        var defaultUnit = this.AvailableUnits.Where((a) => a.Item2 == this.Signal.Scale && a.Item3 == this.Signal.Offset).FirstOrDefault();
                        this.SelectedUnit = defaultUnit ?? this.AvailableUnits[0];
                    }

                    // The loop always stops after the first match, so any later matching signals
                    // are never examined.
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the first error message found, or null when the value passes; isName selects
        /// between the name rules and the units rules.
        /// </summary>
        private string ValidateProperty(string property, bool isName)
        {
            // Name property validation
            if (isName)
            {
                // Make sure the property is not empty
                if (string.IsNullOrWhiteSpace(property))
                {
                    return Hd2Resources.ValueCannotBeEmpty;
                }

                // Make sure the first letter of the name is Alpha character
                if ((property[0] < 'a' || property[0] > 'z') && (property[0] < 'A' || property[0] > 'Z'))
                {
                    return Hd2Resources.ValueMustStartWithAlphaCharacter;
                }

                foreach (char c in property)
                {
                    // Letters, digits, underscore and space are allowed; the first other character
                    // rejects the name.
                    if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_' || c == ' ')
                    {
                    }
                    else
                    {
                        return Hd2Resources.ValueCanOnlyContainAlphaNumericCharacters;
                    }
                }

                // Listeners reply to report name conflicts (an empty reply is no conflict), and only
                // the first error is shown.
                var errors = Messenger.Default.Send(ValidateSignalNamePropertyMessage.Create(property)).Responses
                    .Where(error => !string.IsNullOrEmpty(error)).ToList();
                if (errors.Any())
                {
                    return errors[0];
                }
            }
            else
            {
                // Units property validation - check for restricted characters
                if (!VBoxVideo.Shared.Extensions.CheckForRestrictedCharacters(property, new[] { '&', '<', '>' }, true, true))
                {
                    return Hd2Resources.ValueCannotContainFollowingCharacters;
                }
            }

            // Null tells the indexer there is no error for this property.
            return null;
        }
    }
}
