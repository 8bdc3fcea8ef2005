using System;
using Racelogic.Utilities.Win;
using Racelogic.DataSource.CanFd;
using Racelogic.DataSource;
using ZenveTec.Settings.Properties;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Represents a CAN signal.
    /// </summary>
    public class CanSignal : BasePropertyChanged, ICloneable, IComparable
    {
        private uint cylinders = 4;
        private bool logRawCan;
        private bool multiplexorError;
        private CanSignal multiplexorSignal;

        /// <summary>
        /// Initializes a new instance of the <see cref="CanSignal"/> class.
        /// </summary>
        /// <param name="source">The source of the can signal.</param>
        /// <param name="sourceFile">The source file of the can signal (in the case of Vehicle DBC sources).</param>
        /// <param name="signal">The signal to copy, or null for a new signal.</param>
        /// <param name="multiplexorSignal">The multiplexor signal, if any.</param>
        public CanSignal(CanOrBluetoothSourceType source, string sourceFile, CanFdFullSignal signal = null, CanFdFullSignal multiplexorSignal = null)
        {
            Source = source;
            SourceFile = sourceFile;
            // The source signal is cloned so edits here never change the caller's signal; with no
            // signal a blank one is made.
            Signal = signal == null ? new CanFdFullSignal() : (CanFdFullSignal)signal.Clone();
            // FD flag is copied from the source and is false for a new signal.
            Signal.DataFrame.IsFlexibleDataRate = signal?.DataFrame.IsFlexibleDataRate == true;
            // Wraps the multiplexor in its own CanSignal with the same source and file; the
            // MultiplexorSignal setter then copies its identifier, extended flag, byte order and
            // length onto this signal.
            MultiplexorSignal = multiplexorSignal == null ? null : new CanSignal(source, sourceFile, multiplexorSignal);

            if (signal == null)
            {
                // Descriptive messages have no min and max value.
                Signal.Maximum = 0;

                Signal.Minimum = 0;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CanSignal"/> class.
        /// </summary>
        /// <param name="signal">The can signal to copy.</param>
        protected CanSignal(CanSignal signal)
        {
            Source = signal.Source;
            SourceFile = signal.SourceFile;
            // The inner signal is cloned but the multiplexor CanSignal is shared by reference with
            // the copied instance.
            Signal = signal.Signal == null ? new CanFdFullSignal() : (CanFdFullSignal)signal.Signal.Clone();
            Signal.DataFrame.IsFlexibleDataRate = signal.Signal?.DataFrame.IsFlexibleDataRate == true;
            MultiplexorSignal = signal.MultiplexorSignal;
            MultiplexorType = signal.MultiplexorType;
            Multiplexor = signal.Multiplexor;

            if (signal == null)
            {
                // Descriptive messages have no min and max value.
                Signal.Maximum = 0;

                Signal.Minimum = 0;
            }
        }

        /// <summary>
        /// Gets or sets the number of cylinders.
        /// Only applies to 210-09 messages being used in a VBO telemetry.
        /// </summary>
        /// <value>Number of cylinders.</value>
        public uint Cylinders
        {
            get
            {
                if (!SupportsCylinders)
                {
                    return cylinders;
                }

                // For the supported revs signal the cylinder count is derived from scale: a scale
                // of 30 gives 120 / 30 = 4 cylinders. The cast truncates, so a scale of 50 gives
                // 2.
                return (uint)(120d / Signal.Scale);
            }

            set
            {
                if (SupportsCylinders)
                {
                    // Stores the scale as 120 divided by the count, e.g. 6 cylinders gives a scale
                    // of 20. A count of 0 gives an infinite scale.
                    Signal.Scale = 120d / value;
                }

                // The stored field is updated even for signals that do not support cylinders,
                // which then read it back unchanged.
                if (cylinders != value)
                {
                    cylinders = value;
                    RaisePropertyChanged("Cylinders");
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets the index, in the bin list of the last save (FileRoutines.Save.GetVciBins), of the
        /// VCI bin that carries this signal, as a scene's "can.bin[n]" source names it; -1 before
        /// that.
        /// </summary>
        public int Bin { get; internal set; } = -1;

        /// <summary>
        /// Gets the frame identifier of the signal, without the extended flag.
        /// </summary>
        public uint Id => Signal.Identifier;

        /// <summary>
        /// Gets a value indicating whether the frame identifier is extended (29-bit).
        /// </summary>
        public bool IsExtended => Signal.IsExtended;

        /// <summary>
        /// Gets the description of this instance.
        /// </summary>
        /// <value>The description of this instance.</value>
        public string Description
        {
            get
            {
                return ToString();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has changed.
        /// </summary>
        /// <value><c>true</c> if this instance has changed; otherwise, <c>false</c>.</value>
        public bool HasChanged { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether this instance's name is ok.
        /// </summary>
        /// <value><c>true</c> if this instance's name is ok; otherwise, <c>false</c>.</value>
        public virtual bool IsNameOk
        {
            get
            {
                // Name is accepted when it is neither null nor empty; whitespace passes.
                return !string.IsNullOrEmpty(Signal.Name);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public virtual bool IsValid
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CanSignal"/> is to be logged in the CAN section of the output VBO.
        /// </summary>
        /// <value><c>true</c> if to be logged; otherwise, <c>false</c>.</value>
        public bool LogRawCan
        {
            get
            {
                return logRawCan;
            }

            set
            {
                logRawCan = value;
                RaisePropertyChanged("LogRawCan");
                HasChanged = true;
            }
        }

        /// <summary>
        /// Gets or sets the multiplexor value.
        /// </summary>
        /// <value>The multiplexor.</value>
        public float? Multiplexor
        {
            get
            {
                return Signal.Multiplexor;
            }

            set
            {
                // Writes the inner signal only on change but always raises the notification, so
                // bindings refresh even when the value is the same.
                if (value != Signal.Multiplexor)
                {
                    Signal.Multiplexor = value;
                }

                RaisePropertyChanged("Multiplexor");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the multiplexor is out of sequence.
        /// This is validated at load time and when the user executes the multiplexor
        /// signal verifier.
        /// </summary>
        /// <value>
        /// <c>true</c> if [multiplexor error]; otherwise, <c>false</c>.
        /// </value>
        public bool MultiplexorError
        {
            get
            {
                return multiplexorError;
            }

            set
            {
                multiplexorError = value;
            }
        }

        /// <summary>
        /// Gets or sets the multiplexor signal.
        /// </summary>
        /// <value>The multiplexor signal.</value>
        public CanSignal MultiplexorSignal
        {
            get
            {
                // Reads null unless the inner signal is Multiplexed, even if a multiplexor was
                // stored; changing the type back restores the stored one.
                if (Signal.MultiplexorType == MultiplexorType.Multiplexed)
                {
                    return multiplexorSignal;
                }
                else
                {
                    return null;
                }
            }

            set
            {
                // A null value clears the link without touching the identifier or layout of this
                // signal.
                if (value != null)
                {
                    // Make master and multiplexor can ID's,ByteOrder and DataLength the same!
                    Signal.Identifier = value.Signal.Identifier;
                    Signal.IsExtended = value.Signal.IsExtended;
                    Signal.ByteOrder = value.Signal.ByteOrder;
                    Signal.DataLengthCode = value.Signal.DataLengthCode;
                }
                multiplexorSignal = value;
                RaisePropertyChanged("MultiplexorSignal");
                // Both names are raised because the getter depends on the type as well as the
                // stored signal.
                RaisePropertyChanged("MultiplexorType");
            }
        }

        /// <summary>
        /// Gets or sets the multiplexor signal type.
        /// </summary>
        /// <value>The multiplexor signal type.</value>
        public MultiplexorType MultiplexorType
        {
            get
            {
                return Signal.MultiplexorType;
            }

            set
            {
                if (value != Signal.MultiplexorType)
                {
                    Signal.MultiplexorType = value;
                }

                RaisePropertyChanged("MultiplexorType");
                // Raised because MultiplexorSignal's getter changes with the type.
                RaisePropertyChanged("MultiplexorSignal");
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return Signal.Name;
            }

            set
            {
                if (!string.Equals(value, Signal.Name))
                {
                    Signal.Name = value;
                }

                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets the ICanSignal.
        /// </summary>
        /// <value>Can Signal.</value>
        public CanFdFullSignal Signal { get; private set; }

        /// <summary>
        /// Gets the source of the signal, i.e. Binary or Vehicle.
        /// </summary>
        public string SignalSource
        {
            get
            {
                if (Signal == null)
                {
                    // Empty when there is no inner signal, so a blank name is shown for it.
                    return "";
                }

                if (Source == CanOrBluetoothSourceType.Lidar)
                {
                    return Helper.GetLidarBinName(Signal.Name);
                }
                if (Source == CanOrBluetoothSourceType.User)
                {
                    return Source.ToString();
                }
                if (Source == CanOrBluetoothSourceType.VehicleDatabase)
                {
                    // Vehicle database signals show source and file, e.g. "VehicleDatabase->file";
                    // sources not named here show only the file.
                    return Source + "->" + SourceFile;
                }
                else
                {
                    return SourceFile;
                }
            }
        }

        /// <summary>
        /// Gets the source of the signal, i.e. Binary or Vehicle.
        /// </summary>
        public CanOrBluetoothSourceType Source { get; private set; }

        /// <summary>
        /// Gets the source of the signal. Used to compare that the
        /// signals are from the same can file.l.
        /// </summary>
        public string SourceFile { get; private set; }

        /// <summary>
        /// Gets or sets the physical units of the measurand.
        /// </summary>
        /// <value>The units.</value>
        public string Units
        {
            get
            {
                return Signal.Units;
            }

            set
            {
                if (!string.Equals(value, Signal.Units))
                {
                    Signal.Units = value;
                }

                RaisePropertyChanged("Units");
            }
        }

        private bool SupportsCylinders
        {
            get
            {
                // Cylinders are derived from scale only for the revs signal of RlModule file
                // "MICIN01"; the file match is case-sensitive, the name match is not.
                return Source == CanOrBluetoothSourceType.RlModule &&
                    string.Equals(SourceFile, "MICIN01") &&
                    string.Equals("Revs", Signal.Name, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Used for copying signals.
        /// </summary>
        public virtual object Clone()
        {
            return new CanSignal(this);
        }

        /// <summary>
        /// Compares the specified object with the current CanSignal.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Throws if obj is not a CanSignal; null names sort first.
            return NaturalStringCompare(Name, ((CanSignal)obj).Name);
        }

        private static int NaturalStringCompare(string a, string b)
        {
            if (a == null && b == null)
                return 0;
            if (a == null)
                return -1;
            if (b == null)
                return 1;

            // Walks both strings in step, comparing digit runs as numbers and other characters one
            // by one, so "Signal2" sorts before "Signal10".
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                bool aIsDigit = char.IsDigit(a[i]);
                bool bIsDigit = char.IsDigit(b[j]);

                // Both parts are numeric — compare them numerically
                if (aIsDigit && bIsDigit)
                {
                    int startA = i, startB = j;

                    // Advance to end of number in a
                    while (i < a.Length && char.IsDigit(a[i])) i++;
                    // Advance to end of number in b
                    while (j < b.Length && char.IsDigit(b[j])) j++;

                    // Extract the digit-only portions
                    int lenA = i - startA;
                    int lenB = j - startB;

                    // Skip leading zeros for proper numeric comparison
                    int numStartA = startA;
                    while (numStartA < i && a[numStartA] == '0') numStartA++;
                    int numStartB = startB;
                    while (numStartB < j && b[numStartB] == '0') numStartB++;

                    int effectiveLenA = i - numStartA;
                    int effectiveLenB = j - numStartB;

                    // More effective digits = larger number
                    if (effectiveLenA != effectiveLenB)
                    {
                        // More significant digits means a bigger number, whatever the digits are,
                        // so runs of any length compare without overflow.
                        return effectiveLenA.CompareTo(effectiveLenB);
                    }

                    // Same number of effective digits — compare digit by digit
                    for (int d = 0; d < effectiveLenA; d++)
                    {
                        int cmp = a[numStartA + d].CompareTo(b[numStartB + d]);
                        if (cmp != 0)
                            return cmp;
                    }

                    // Same numeric value — more leading zeros means smaller
                    if (lenA != lenB)
                    {
                        // Equal values with more leading zeros sort first: "07" comes before "7".
                        return lenB.CompareTo(lenA);
                    }
                }
                else
                {
                    // Non-numeric: compare character by char, case-insensitive
                    int cmp = char.ToUpperInvariant(a[i]).CompareTo(char.ToUpperInvariant(b[j]));
                    if (cmp != 0)
                        return cmp;
                    i++;
                    j++;
                }
            }

            // When one string is a prefix of the other the shorter sorts first: "Temp" before
            // "Temp1".
            return a.Length.CompareTo(b.Length);
        }

        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Signal.Name))
            {
                return Signal.Name;
            }

            // Unnamed signals show the localized "New" text.
            return Hd2Resources.New;
        }

        /// <summary>
        /// Clears the has changed property.
        /// </summary>
        public void ClearHasChanged()
        {
            HasChanged = false;
        }

        /// <summary>
        /// Copies the specified CanSignal.
        /// </summary>
        public virtual void Copy(CanSignal copy)
        {
            // The inner signal is copied into the existing instance rather than replaced; the
            // multiplexor is shared by reference and its layout is copied onto this signal.
            Signal.Copy(copy.Signal);
            SourceFile = copy.SourceFile;
            Source = copy.Source;
            MultiplexorSignal = copy.MultiplexorSignal;
            // Set through the property, so HasChanged becomes true after a copy.
            LogRawCan = copy.LogRawCan;
        }
    }
}
