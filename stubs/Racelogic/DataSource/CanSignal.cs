// Stand-in for the outside library's Racelogic.DataSource.CanSignal (not served by any registry).
// The base of the CAN signal classes: a named value with units, carried in a CAN frame. It tells when its
// name, units or frame change (the signal classes below do the same for their layout and multiplexing).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Racelogic.DataSource.Can;

namespace Racelogic.DataSource
{
    public class CanSignal : ICloneable, INotifyPropertyChanged
    {
        private string name;
        private string units;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get => name;
            set => Set(ref name, value);
        }

        public string Units
        {
            get => units;
            set => Set(ref units, value);
        }

        /// <summary>The frame that carries the signal.</summary>
        public DataFrame DataFrame { get; private set; } = new DataFrame();

        /// <summary>The frame identifier, without any flag bits.</summary>
        public uint Identifier
        {
            get => DataFrame.Identifier;
            set => SetFrame(DataFrame.Identifier, value, v => DataFrame.Identifier = v);
        }

        /// <summary>True for a 29-bit frame identifier.</summary>
        public bool IsExtended
        {
            get => DataFrame.IsExtended;
            set => SetFrame(DataFrame.IsExtended, value, v => DataFrame.IsExtended = v);
        }

        /// <summary>Data bytes in the frame.</summary>
        public uint DataLengthCode
        {
            get => DataFrame.DataLengthCode;
            set => SetFrame(DataFrame.DataLengthCode, value, v => DataFrame.DataLengthCode = v);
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
            Identifier = source.Identifier;
            IsExtended = source.IsExtended;
            DataLengthCode = source.DataLengthCode;
            DataFrame = (DataFrame)source.DataFrame.Clone();
        }

        /// <summary>A deep copy of the signal, of the same type.</summary>
        public virtual object Clone()
        {
            var clone = (CanSignal)MemberwiseClone();
            clone.DataFrame = (DataFrame)DataFrame.Clone();
            // The copy starts with no listeners of its own.
            clone.PropertyChanged = null;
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

        /// <summary>Stores the value and, when it differs from the old one, raises PropertyChanged.</summary>
        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void SetFrame<T>(T old, T value, Action<T> store, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(old, value))
            {
                store(value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
