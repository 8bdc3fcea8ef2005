using System;

using Racelogic.DataSource;
using Racelogic.Utilities.Win;


using ZenveTec.Settings;
using ZenveTec.Settings.Properties;


namespace ZenveTec
{
    /// <summary>
    /// Represents a single CAN signal from a CAN database plus the source, i.e. file and whether to log it.
    /// </summary>
    public class CanDataBaseSignal : BasePropertyChanged
    {
        private bool log;
        private WeakReference multiplexorSignal;

        /// <summary>
        /// The log flag is set here without a change notice.
        /// </summary>
        internal CanDataBaseSignal(CanFullSignal signal, CanOrBluetoothSourceType source, string sourceFile, bool log = false)
        {
            Signal = signal;
            SourceFile = sourceFile;
            this.log = log;
            Source = source;
        }

        /// <summary>
        /// Gets or sets a value indicating whether CAN signal is to be logged or not
        /// </summary>
        public bool Log
        {
            get
            {
                return this.log;
            }

            set
            {
                this.log = value;
                this.RaisePropertyChanged(nameof(Log));
            }
        }

        /// <summary>
        /// Gets or sets the multiplexor signal
        /// </summary>
        public CanFullSignal MultiplexorSignal
        {
            get
            {
                // Returns null unless this signal is a multiplexed signal, or once the referenced
                // multiplexor has been collected.
                return Signal.MultiplexorType != MultiplexorType.MultiplexedSignal ? null : (CanFullSignal)this.multiplexorSignal?.Target;
            }

            set
            {
                // A null value clears the reference but leaves the copied frame settings as they
                // were.
                if (value != null)
                {
                    // force these to make sure transmitter type "sees" them
                    Signal.Identifier = value.Identifier;
                    Signal.IsExtended = value.IsExtended;
                    Signal.ByteOrder = value.ByteOrder;
                    Signal.DataLengthCode = value.DataLengthCode;
                }

                // Held weakly so this signal does not keep a removed multiplexor alive.
                this.multiplexorSignal = value == null ? null : new WeakReference(value);
                this.RaisePropertyChanged(nameof(MultiplexorSignal));
            }
        }

        /// <summary>
        /// Gets source file
        /// </summary>
        public string SourceFile { get; private set; }

        /// <summary>
        /// Gets CAN Full Signal
        /// </summary>
        public CanFullSignal Signal { get; private set; }

        /// <summary>
        /// Gets source type
        /// </summary>
        public CanOrBluetoothSourceType Source { get; private set; }

        /// <summary>
        /// A signal with a name, an identifier and a length; the fix-signal window accepts no less.
        /// </summary>
        public bool IsSignalValid => !string.IsNullOrWhiteSpace(Signal.Name) && Signal.Identifier != 0 && Signal.Length != 0;

        public string NotValidError => IsSignalValid ? null : Hd2Resources.CanSignalError;

        /// <summary>
        /// A copy with a signal of its own, so edits to the copy leave this one unchanged.
        /// </summary>
        public CanDataBaseSignal Clone() => new CanDataBaseSignal((CanFullSignal)Signal.Clone(), Source, SourceFile, log) { MultiplexorSignal = MultiplexorSignal };
    }
}
