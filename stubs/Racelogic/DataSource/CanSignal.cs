// Stand-in for the outside library's Racelogic.DataSource.CanSignal (not served by any registry).
// The base of the CAN signal classes: a named value with units, carried in a CAN frame.
using System;
using Racelogic.DataSource.Can;

namespace Racelogic.DataSource
{
    public class CanSignal : ICloneable
    {
        public string Name { get; set; }

        public string Units { get; set; }

        /// <summary>The frame that carries the signal.</summary>
        public DataFrame DataFrame { get; private set; } = new DataFrame();

        /// <summary>The frame identifier, without any flag bits.</summary>
        public uint Identifier
        {
            get => DataFrame.Identifier;
            set => DataFrame.Identifier = value;
        }

        /// <summary>True for a 29-bit frame identifier.</summary>
        public bool IsExtended
        {
            get => DataFrame.IsExtended;
            set => DataFrame.IsExtended = value;
        }

        /// <summary>Data bytes in the frame.</summary>
        public uint DataLengthCode
        {
            get => DataFrame.DataLengthCode;
            set => DataFrame.DataLengthCode = value;
        }

        /// <summary>Makes this signal the same as <paramref name="source"/> (as far as both types go).</summary>
        public virtual void Copy(CanSignal source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            Name = source.Name;
            Units = source.Units;
            DataFrame = (DataFrame)source.DataFrame.Clone();
        }

        /// <summary>A deep copy of the signal, of the same type.</summary>
        public virtual object Clone()
        {
            var clone = (CanSignal)MemberwiseClone();
            clone.DataFrame = (DataFrame)DataFrame.Clone();
            return clone;
        }

        /// <summary>True when <paramref name="obj"/> is a signal with the same definition.</summary>
        public override bool Equals(object obj)
        {
            return obj is CanSignal other
                && string.Equals(Name, other.Name)
                && string.Equals(Units, other.Units)
                && DataFrame.Equals(other.DataFrame);
        }

        public override int GetHashCode() => HashCode.Combine(Name, DataFrame);

        public override string ToString() => Name ?? string.Empty;
    }
}
