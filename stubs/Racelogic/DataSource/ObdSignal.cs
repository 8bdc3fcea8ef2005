// Stand-in for the outside library's Racelogic.DataSource.ObdSignal (not served by any registry).
// One OBD-II PID that can be logged: what it measures, its raw layout and the units it can be shown in.
// It remembers whether its settings (priority, unit, decimal places, logging) changed since last cleared.
using System;
using Racelogic.Core;

namespace Racelogic.DataSource
{
    public class ObdSignal : ICloneable, IComparable
    {
        private byte priority;
        private Tuple<ObdUnitTypes, double> units;
        private uint decimalPlaces;
        private bool log;

        /// <summary>Digits kept for the integer part when a value is written as text.</summary>
        public const int IntegerCount = 5;

        /// <param name="description">What the signal measures.</param>
        /// <param name="priority">How often the logger polls it (1 is the most often).</param>
        /// <param name="availableUnits">Units the signal can be shown in, each with its factor from the
        /// reported value; the first is the unit the signal is reported in.</param>
        /// <param name="pid">The OBD-II parameter id (service 01).</param>
        /// <param name="numberOfBytes">Data bytes of the reply (A, B...).</param>
        /// <param name="maximum">Largest value the formula can give.</param>
        /// <param name="minimum">Smallest value the formula can give.</param>
        /// <param name="formula">How the value is made from the data bytes, e.g. "((256*A)+B)/4".</param>
        public ObdSignal(ObdSignalDescription description, byte priority, Tuple<ObdUnitTypes, double>[] availableUnits,
            byte pid, int numberOfBytes, double maximum, double minimum, string formula)
        {
            if (availableUnits == null || availableUnits.Length == 0)
            {
                throw new ArgumentException("An OBD signal needs at least one unit.", nameof(availableUnits));
            }

            Description = description;
            Priority = priority;
            AvailableUnits = (Tuple<ObdUnitTypes, double>[])availableUnits.Clone();
            Pid = pid;
            NumberOfBytes = numberOfBytes;
            Maximum = maximum;
            Minimum = minimum;
            Formula = formula;
            Units = AvailableUnits[0];
            DecimalPlaces = 2;
            HasChanged = false;
        }

        public ObdSignalDescription Description { get; }

        public byte Priority
        {
            get => priority;
            set => Set(ref priority, value);
        }

        public Tuple<ObdUnitTypes, double>[] AvailableUnits { get; }

        public byte Pid { get; }

        public int NumberOfBytes { get; }

        public double Maximum { get; }

        public double Minimum { get; }

        public string Formula { get; }

        /// <summary>The unit shown, with its factor from the reported value.</summary>
        public Tuple<ObdUnitTypes, double> Units
        {
            get => units;
            set => Set(ref units, value);
        }

        public uint DecimalPlaces
        {
            get => decimalPlaces;
            set => Set(ref decimalPlaces, value);
        }

        /// <summary>Whether the signal is logged.</summary>
        public bool Log
        {
            get => log;
            set => Set(ref log, value);
        }

        /// <summary>True when a setting changed since the signal was made or last cleared.</summary>
        public bool HasChanged { get; private set; }

        public void ClearHasChanged()
        {
            HasChanged = false;
        }

        /// <summary>An independent copy (with the same change state).</summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>Takes the settings of <paramref name="source"/> (a signal of the same PID), marking a change
        /// where they differ.</summary>
        public void Copy(ObdSignal source)
        {
            Priority = source.Priority;
            Units = source.Units;
            DecimalPlaces = source.DecimalPlaces;
            Log = source.Log;
        }

        public override string ToString()
        {
            return Description.LocalisedString();
        }

        /// <summary>
        /// Signals sort by the name they are shown under.
        /// </summary>
        public int CompareTo(object obj)
        {
            return string.Compare(ToString(), ((ObdSignal)obj).ToString(), StringComparison.CurrentCultureIgnoreCase);
        }

        private void Set<T>(ref T field, T value)
        {
            if (!Equals(field, value))
            {
                field = value;
                HasChanged = true;
            }
        }
    }
}
