// Stand-in for the outside library's Racelogic.DataSource.Can.DataFrame (not served by any registry).
// The CAN frame a signal is carried in: identifier, identifier length, data length and the FD flag.
using System;

namespace Racelogic.DataSource.Can
{
    public class DataFrame : IEquatable<DataFrame>, ICloneable
    {
        /// <summary>The frame identifier, without any flag bits.</summary>
        public uint Identifier { get; set; }

        /// <summary>True for a 29-bit identifier, false for an 11-bit one.</summary>
        public bool IsExtended { get; set; }

        /// <summary>Data bytes in the frame.</summary>
        public uint DataLengthCode { get; set; } = 8;

        /// <summary>True when the frame is sent as CAN FD.</summary>
        public bool IsFlexibleDataRate { get; set; }

        public bool Equals(DataFrame other)
        {
            return other is not null
                && Identifier == other.Identifier
                && IsExtended == other.IsExtended
                && DataLengthCode == other.DataLengthCode
                && IsFlexibleDataRate == other.IsFlexibleDataRate;
        }

        public override bool Equals(object obj) => Equals(obj as DataFrame);

        public override int GetHashCode() => HashCode.Combine(Identifier, IsExtended, DataLengthCode, IsFlexibleDataRate);

        public object Clone() => MemberwiseClone();

        public override string ToString()
        {
            return IsExtended ? $"0x{Identifier:X8}" : $"0x{Identifier:X3}";
        }
    }
}
