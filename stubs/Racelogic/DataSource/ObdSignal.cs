// Stand-in for the outside library's Racelogic.DataSource.ObdSignal (not served by any registry).
// One OBD-II PID that can be logged: what it measures, its raw layout and the units it can be shown in.
using System;
using Racelogic.Core;

namespace Racelogic.DataSource
{
    public class ObdSignal
    {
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
        }

        public ObdSignalDescription Description { get; }

        public byte Priority { get; set; }

        public Tuple<ObdUnitTypes, double>[] AvailableUnits { get; }

        public byte Pid { get; }

        public int NumberOfBytes { get; }

        public double Maximum { get; }

        public double Minimum { get; }

        public string Formula { get; }

        /// <summary>The unit shown, with its factor from the reported value.</summary>
        public Tuple<ObdUnitTypes, double> Units { get; set; }

        public uint DecimalPlaces { get; set; }

        /// <summary>Whether the signal is logged.</summary>
        public bool Log { get; set; }

        public override string ToString()
        {
            return Description.LocalisedString();
        }
    }
}
