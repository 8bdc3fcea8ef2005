// Stand-in for the outside library's Racelogic.DataSource.CanFullSignal (not served by any registry).
// A CAN signal with its place in the frame, how its bits are read and scaled, and its part in multiplexing.
using System;
using System.Linq;

namespace Racelogic.DataSource
{
    public class CanFullSignal : CanSignal
    {
        private uint length = 8;
        private MultiplexorType multiplexorType = MultiplexorType.None;
        private float? multiplexor;

        /// <summary>The group the signal belongs to; a database file gives the name of its message.</summary>
        public string Group { get; set; }

        public ByteOrder ByteOrder { get; set; } = ByteOrder.Intel;

        public DataFormat DataFormat { get; set; } = DataFormat.Unsigned;

        /// <summary>First bit of the signal in the frame.</summary>
        public uint StartBit { get; set; }

        /// <summary>Length of the signal in bits.</summary>
        public uint Length
        {
            get => length;
            set => Set(ref length, value);
        }

        /// <summary>Value = raw * Scale + Offset.</summary>
        public double Scale { get; set; } = 1.0;

        public double Offset { get; set; }

        public double Maximum { get; set; }

        public double Minimum { get; set; }

        public MultiplexorType MultiplexorType
        {
            get => multiplexorType;
            set => Set(ref multiplexorType, value);
        }

        /// <summary>For a multiplexed signal, the multiplexor value that selects it.</summary>
        public float? Multiplexor
        {
            get => multiplexor;
            set => Set(ref multiplexor, value);
        }

        public bool IsEncrypted { get; set; }

        /// <summary>The signal's definition in encrypted form, when it was supplied that way.</summary>
        public byte[] EncryptedData { get; set; }

        public override void Copy(CanSignal source)
        {
            base.Copy(source);
            if (source is CanFullSignal full)
            {
                Group = full.Group;
                ByteOrder = full.ByteOrder;
                DataFormat = full.DataFormat;
                StartBit = full.StartBit;
                Length = full.Length;
                Scale = full.Scale;
                Offset = full.Offset;
                Maximum = full.Maximum;
                Minimum = full.Minimum;
                MultiplexorType = full.MultiplexorType;
                Multiplexor = full.Multiplexor;
                IsEncrypted = full.IsEncrypted;
                EncryptedData = (byte[])full.EncryptedData?.Clone();
            }
        }

        public override object Clone()
        {
            var clone = (CanFullSignal)base.Clone();
            clone.EncryptedData = (byte[])EncryptedData?.Clone();
            return clone;
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj)
                && obj is CanFullSignal other
                && ByteOrder == other.ByteOrder
                && DataFormat == other.DataFormat
                && StartBit == other.StartBit
                && Length == other.Length
                && Scale.Equals(other.Scale)
                && Offset.Equals(other.Offset)
                && Maximum.Equals(other.Maximum)
                && Minimum.Equals(other.Minimum)
                && MultiplexorType == other.MultiplexorType
                && Multiplexor == other.Multiplexor
                && IsEncrypted == other.IsEncrypted
                && (EncryptedData ?? Array.Empty<byte>()).SequenceEqual(other.EncryptedData ?? Array.Empty<byte>());
        }

        public override int GetHashCode() => HashCode.Combine(base.GetHashCode(), StartBit, Length, MultiplexorType, Multiplexor);
    }
}
