using Racelogic.Utilities.Win;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZenveTec.Settings.Properties;
using System.Text;
using CommunityToolkit.Mvvm.Messaging;
using System.Threading;
using Racelogic.CanPackage;
using Racelogic.CanGateway;
using Racelogic.DataSource;

namespace ZenveTec.Settings
{
    /// <summary>
    /// CAN has moved from HD2 app settings to CanSettings.
    /// </summary>
    public class CanSettings : BasePropertyChanged
    {
        public const string Bus1Name = "CAN Bus 1";
        public const string Bus2Name = "CAN Bus 2";
        /// <summary>
        /// Field defaults below apply before any constructor body runs, so a bus built with the
        /// parameterless constructor keeps these rates.
        /// </summary>
        protected DataRate dataRate = DataRate.FourMb;
        protected bool useCanGateway;
        protected CanBaudRateType baudRate = CanBaudRateType.e500K;
        protected CanBaudRateType melmevoBaudRate = CanBaudRateType.e500K;
        protected bool isFdEnabled;
        protected bool isBusEnabled;
        protected bool isLogging = false;
        protected bool isTerminated = false;
        protected bool isTf099Enabled;
        protected CanModeType mode;
        /// <summary>
        /// These outputs start with fixed identifiers; IsCanOutputOK compares only the enabled
        /// ones, so the 0x301 to 0x305 lines and OLED, which start enabled, are checked by default.
        /// </summary>
        private MelmevoCanOutput lapBeaconOverCan = new MelmevoCanOutput(0x7E2, false, false);
        private MelmevoCanOutput lapTimingOverCan = new MelmevoCanOutput(0x7E1, false, false);
        private MelmevoCanOutput oledOverCan = new MelmevoCanOutput(0x7E3, false, true);
        private MelmevoCanOutput pltOverCan = new MelmevoCanOutput(0x7E0, false, false);
        private MelmevoCanOutput melmevoCanOutput0x301 = new MelmevoCanOutput(0x301, false, true);
        private MelmevoCanOutput melmevoCanOutput0x302 = new MelmevoCanOutput(0x302, false, true);
        private MelmevoCanOutput melmevoCanOutput0x303 = new MelmevoCanOutput(0x303, false, true);
        private MelmevoCanOutput melmevoCanOutput0x304 = new MelmevoCanOutput(0x304, false, true);
        private MelmevoCanOutput melmevoCanOutput0x305 = new MelmevoCanOutput(0x305, false, true);
        private MelmevoCanOutput videoOverCan = new MelmevoCanOutput(0x7F0, false, false); // Disabled as default.
        /// <summary>
        /// Stays null unless the product constructor sets it; MotecI2SyncEnabled and addCanID both
        /// treat null as "not in use".
        /// </summary>
        private MelmevoCanOutput motecOverCan;
        private bool motecI2SyncEnabled;
        private bool sendAcknowledge;
        private VehicleEcuDataBase vehicleDataBase;
        private string busName;

        /// <summary>
        /// Contains the number of characters allowed for the driver info name.
        /// </summary>
        public int DriverInfoDigitLength
        {
            get { return 8; }
        }

        /// <summary>
        /// Records the Multiplexors that are still in use after delete
        /// </summary>
        public virtual ObservableCollection<CanSignal> MultiplexorSignalsInUse { get; protected set; } = new ObservableCollection<CanSignal>();

        /// <summary>
        /// Constructor
        /// </summary>
        public CanSettings()
        {
            //Default settings
            Signals = new ObservableCollection<CanSignal>();
            MultiplexorSignals = new ObservableCollection<CanSignal>();
            // Registers every IRecipient interface this instance implements with the default weak
            // messenger; weak references mean the registration does not keep the settings alive.
            CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.RegisterAll(WeakReferenceMessenger.Default, this);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="busName">The name of the bus.</param>
        /// <param name="product">The product the settings belong to.</param>
        public CanSettings(ProductType product, string busName)
            : this()
        {
            // HD1 never enables a bus by default; other products enable only the bus named exactly
            // "CAN Bus 1" (ordinal, case-sensitive), so "CAN Bus 2" starts off.
            if (product == ProductType.HD1)
            {
                isBusEnabled = false;
            }
            else
            {
                isBusEnabled = string.Equals(busName, Bus1Name);
            }
            // Assigned through the property so a change notification is raised; only settings
            // built with a product get a Motec output.
            MotecOverCan = new MelmevoCanOutput(0x7D0, false, false);
            BusName = busName;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the name of the bus (<see cref="Bus1Name"/> or <see cref="Bus2Name"/>).
        /// </summary>
        public string BusName
        {
            get
            {
                return busName;
            }
            set
            {
                busName = value;
                RaisePropertyChanged(nameof(BusName));
            }
        }

        /// <summary>
        /// Gets or sets the data rate of a non FD bus.
        /// </summary>
        public virtual DataRate DataRate
        {
            get
            {
                return dataRate;
            }
            set
            {
                dataRate = value;
                RaisePropertyChanged("DataRate");
            }
        }

        /// <summary>
        /// Gets or sets the baud rate of a non-FD bus.
        /// </summary>
        public virtual CanBaudRateType BaudRate
        {
            get
            {
                return baudRate;
            }
            set
            {
                baudRate = value;
                RaisePropertyChanged("BaudRate");
            }
        }

        /// <summary>
        /// Contains the can settings for the vpm driver info option.
        /// </summary>
        public CanSignal DriverInfoSignal { get; protected internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether the bus is enabled.
        /// </summary>
        public virtual bool IsBusEnabled
        {
            get
            {
                return isBusEnabled;
            }
            set
            {
                // No change notification is raised here, unlike Mode or IsTerminated, so bound
                // views do not refresh from this setter alone.
                isBusEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the bus is enabled.
        /// </summary>
        public virtual bool IsDemonEnabled
        {
            get
            {
                // Always false in this class and the setter discards values; a derived class must
                // override both to support it.
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the bus is flexible data rate enabled.
        /// </summary>
        public virtual bool IsFdEnabled
        {
            get
            {
                return isFdEnabled;
            }
            set
            {
                isFdEnabled = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the software supports any extra settings
        /// depending on the app and product.
        /// </summary>
        public virtual bool ShowExtraSettings
        {
            get;
            protected set;
        }

        /// <summary>
        /// Is Logging is adding CAN Signals to the VBO file.
        /// </summary>
        public virtual bool IsLogging
        {
            get
            {
                return isLogging;
            }

            set
            {
                isLogging = value;
                RaisePropertyChanged("IsLogging");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Racleogic can output configuration is allowed.
        /// </summary>
        public virtual bool IsRacleogicCanOutputConfigurationAllowed
        {
            get
            {
                // Always false here; the setter is a no-op so bindings can write without effect
                // unless overridden.
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the OLED CAN is supported.
        /// </summary>
        public virtual bool IsOledCanSupported
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Bus is terminated.
        /// </summary>
        public virtual bool IsTerminated
        {
            get
            {
                // Reads true whenever TF099 is enabled, even if the stored flag is false; clearing
                // IsTerminated while TF099 is on leaves it reading true.
                return isTerminated || IsTf099Enabled;
            }
            set
            {
                // Compares against the stored flag, not the combined getter, so setting the same
                // stored value raises nothing.
                if (isTerminated != value)
                {
                    isTerminated = value;
                    RaisePropertyChanged(nameof(IsTerminated));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the TF099 module is detected.
        /// </summary>
        public virtual bool IsTf099Enabled
        {
            get
            {
                return isTf099Enabled;
            }

            set
            {
                isTf099Enabled = value;
                // No IsTerminated notification is raised here, although the IsTerminated getter
                // depends on this flag.
                RaisePropertyChanged(nameof(IsTf099Enabled));
            }
        }

        /// <summary>
        /// Gets or sets Lap Beacon Over CAN.
        /// </summary>
        public MelmevoCanOutput LapBeaconOverCan
        {
            get
            {
                return lapBeaconOverCan;
            }
            private set
            {
                lapBeaconOverCan = value;
            }
        }

        /// <summary>
        /// Gets or sets Lap Timing Over CAN.
        /// </summary>
        public MelmevoCanOutput LapTimingOverCan
        {
            get
            {
                return lapTimingOverCan;
            }
            private set
            {
                lapTimingOverCan = value;
            }
        }

        /// <summary>
        /// Returns true if there are any CAN Signals which are Leddar Binary.
        /// </summary>
        public bool LeddarInUse
        {
            get
            {
                bool result = false;
                // True as soon as any signal has the Lidar source; an empty signal list gives
                // false.
                foreach (var sig in Signals.Where(s => s.Source.Equals(CanOrBluetoothSourceType.Lidar)))
                {
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// Gets or sets the mode of the bus CAN1/CAN2/CANFD1/CANFD2.
        /// </summary>
        public virtual CanModeType Mode
        {
            get
            {
                return mode;
            }

            set
            {
                // Notifies only on an actual change, so reassigning the same mode is silent.
                if (mode != value)
                {
                    mode = value;
                    RaisePropertyChanged("Mode");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Motec Over can.
        /// </summary>
        public MelmevoCanOutput MotecOverCan
        {
            get
            {
                return motecOverCan;
            }

            protected set
            {
                motecOverCan = value;
                RaisePropertyChanged("MotecOverCan");
            }
        }

        /// <summary>
        /// Gets or sets the Mootec Sync over CAN setting.
        /// </summary>
        public bool MotecI2SyncEnabled
        {
            get
            {
                // Without a Motec output the sync flag always reads false and writes are dropped,
                // so enabling sync before the output exists has no lasting effect.
                if (motecOverCan != null)
                {
                    return motecI2SyncEnabled;
                }
                return false;
            }

            set
            {
                if (motecOverCan != null)
                {
                    motecI2SyncEnabled = value;
                    RaisePropertyChanged("MotecI2SyncEnabled");
                }
            }
        }

        /// <summary>
        /// Records the Multiplexors that have been loaded
        /// </summary>
        public virtual ObservableCollection<CanSignal> MultiplexorSignals { get; protected set; }

        /// <summary>
        /// Gets or sets the OLED Over CAN Settings.
        /// </summary>
        public MelmevoCanOutput OledOverCan
        {
            get
            {
                return oledOverCan;
            }

            set
            {
                oledOverCan = value;
            }
        }

        /// <summary>
        /// Gets or sets Plt Over CAN.
        /// </summary>
        public MelmevoCanOutput PltOverCan
        {
            get
            {
                return pltOverCan;
            }
            private set
            {
                pltOverCan = value;
            }
        }

        /// <summary>
        /// Gets or sets Melmevo CAN output line 0x301
        /// </summary>
        public MelmevoCanOutput MelmevoCanOutput0x301
        {
            get
            {
                return melmevoCanOutput0x301;
            }
            private set
            {
                melmevoCanOutput0x301 = value;
            }
        }

        /// <summary>
        /// Gets or sets Melmevo CAN output line 0x302
        /// </summary>
        public MelmevoCanOutput MelmevoCanOutput0x302
        {
            get
            {
                return melmevoCanOutput0x302;
            }
            private set
            {
                melmevoCanOutput0x302 = value;
            }
        }

        /// <summary>
        /// Gets or sets the Melmevo CAN output line 0x303
        /// </summary>
        public MelmevoCanOutput MelmevoCanOutput0x303
        {
            get
            {
                return melmevoCanOutput0x303;
            }
            private set
            {
                melmevoCanOutput0x303 = value;
            }
        }

        /// <summary>
        /// Gets or sets the Melmevo CAN output line 0x304
        /// </summary>
        public MelmevoCanOutput MelmevoCanOutput0x304
        {
            get
            {
                return melmevoCanOutput0x304;
            }
            private set
            {
                melmevoCanOutput0x304 = value;
            }
        }

        /// <summary>
        /// Gets or sets Melmevo CAN output line 0x305
        /// </summary>
        public MelmevoCanOutput MelmevoCanOutput0x305
        {
            get
            {
                return melmevoCanOutput0x305;
            }
            private set
            {
                melmevoCanOutput0x305 = value;
            }
        }

        /// <summary>
        /// Gets or sets the  baud rate of a melmevo CAN output.
        /// </summary>
        public virtual CanBaudRateType MelmevoBaudRate
        {
            get
            {
                return melmevoBaudRate;
            }
            set
            {
                melmevoBaudRate = value;
                RaisePropertyChanged("MelmevoBaudRate");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to send Acknowledge messages.
        /// </summary>
        public virtual bool SendAcknowledge
        {
            get
            {
                return sendAcknowledge;
            }
            set
            {
                sendAcknowledge = value;
            }
        }

        /// <summary>
        /// Gets the CAN signals of the bus.
        /// </summary>
        public ObservableCollection<CanSignal> Signals { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the CAN Gateway device is in use.
        /// </summary>
        public virtual bool UseCanGateway
        {
            get
            {
                return useCanGateway;
            }
            set
            {
                useCanGateway = value;
            }
        }

        /// <summary>
        /// Gets or sets Video Over CAN.
        /// </summary>
        public MelmevoCanOutput VideoOverCan
        {
            get
            {
                return videoOverCan;
            }

            private set
            {
                videoOverCan = value;
            }
        }

        /// <summary>
        /// Gets the VEHICLE DATA BASE singleton instance.
        /// </summary>
        public virtual VehicleEcuDataBase VehicleDataBase
        {
            get
            {
                // Builds the database on first read only; LazyInitializer makes concurrent first
                // reads agree on one stored instance, though the factory may run more than once.
                return LazyInitializer.EnsureInitialized(ref vehicleDataBase, CreateVehicleDataBase);
            }
        }

        /// <summary>
        /// Gets the selected product from App Settings. The default product uses HD1,
        /// and will be change after the app settings loaded.
        /// </summary>
        protected ProductType SelectedProduct
        {
            get
            {
                // Asks whichever recipient answers for the current product, so the result depends
                // on what is registered at the moment of the call.
                var requestProductMessage = RequestProductMessage.Create();
                WeakReferenceMessenger.Default.Send(requestProductMessage);
                return requestProductMessage.Response;
            }
        }

        /// <summary>
        /// Create the VEHICLE DATA BASE singleton instance.
        /// </summary>
        /// <returns>Returns a new instance for VEHICLE DATA BASE.</returns>
        protected virtual VehicleEcuDataBase CreateVehicleDataBase()
        {
            // HD1 loads database format 4, every other product format 1; the product is read once,
            // when the database is first created, and not re-read later.
            int format = SelectedProduct == ProductType.HD1 ? 4 : 1;
            // Loads synchronously, so the first VehicleDataBase read blocks until the file is
            // loaded.
            return new VehicleEcuDataBase(false, "", format);
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Rectifies any signal names which are unable to be stored in a XML file.
        /// </summary>
        /// <param name="value">Can Signal Name.</param>
        /// <returns>Returns a can signal name rectified of characters than can not be stored in an xml file.</returns>
        public static string RemoveInvalidXmlCharacters(string value, bool checkExtraCharacters = false)
        {
            // Replaces the three XML-reserved characters one for one, so the length is kept; "A<B"
            // becomes "A_B". A null value throws.
            value = value.Replace('<', '_');
            value = value.Replace('>', '_');
            value = value.Replace('&', '_');
            // With the extra flag, space, hyphen and dot also become underscores: "Oil temp-1.5"
            // becomes "Oil_temp_1_5".
            if (checkExtraCharacters)
            {
                value = value.Replace(' ', '_');
                value = value.Replace('-', '_');
                value = value.Replace('.', '_');
            }
            return value;
        }

        /// <summary>
        /// Check for duplicate identifiers in MelmevoCanOutput
        /// Checked line by line for every setting enabled.
        /// Separated to also include can output added programatically (diff strings and rightclick).
        /// </summary>
        /// <param name="result">Set to false when a duplicate identifier is found.</param>
        /// <param name="sb">Receives a line for each duplicate identifier.</param>
        /// <returns>The value of result after the check.</returns>
        public bool IsCanOutputOK(ref bool result, StringBuilder sb)
        {
            // A disabled bus skips the check entirely and returns result unchanged.
            if (Mode != CanModeType.Vci)
            {
                // An identifier counts as a duplicate only if both its value and its extended flag
                // match, so 0x301 standard and 0x301 extended do not clash.
                var idsInUse = new List<(uint id, bool isExtended)>(); //Tuple<uint, bool>(id, IsExtended)
                var duplicateId = new List<(uint id, bool isExtended)>(); //Tuple<uint, bool>(id, IsExtended)

                addCanID(MelmevoCanOutput0x301, ref result, sb, ref idsInUse, ref duplicateId);
                addCanID(MelmevoCanOutput0x302, ref result, sb, ref idsInUse, ref duplicateId);
                addCanID(MelmevoCanOutput0x303, ref result, sb, ref idsInUse, ref duplicateId);
                addCanID(MelmevoCanOutput0x304, ref result, sb, ref idsInUse, ref duplicateId);
                addCanID(MelmevoCanOutput0x305, ref result, sb, ref idsInUse, ref duplicateId);
                addCanID(VideoOverCan, ref result, sb, ref idsInUse, ref duplicateId);
                addCanID(LapTimingOverCan, ref result, sb, ref idsInUse, ref duplicateId);
                addCanID(PltOverCan, ref result, sb, ref idsInUse, ref duplicateId);
                addCanID(MotecOverCan, ref result, sb, ref idsInUse, ref duplicateId);
                addCanID(LapBeaconOverCan, ref result, sb, ref idsInUse, ref duplicateId);
                addCanID(OledOverCan, ref result, sb, ref idsInUse, ref duplicateId);

                static void addCanID(MelmevoCanOutput canOutput, ref bool r, StringBuilder sb, ref List<(uint id, bool isExtended)> idsInUse, ref List<(uint id, bool isExtended)> duplicateId)
                {
                    // Null or disabled outputs are ignored, so a missing Motec output never
                    // reports a clash.
                    if (canOutput?.IsEnabled == true)
                    {
                        (uint, bool) item = new(canOutput.Identifier, canOutput.IsExtended);
                        if (idsInUse.Contains(item))
                        {
                            // Each duplicate pair is reported once, even when three or more
                            // outputs share it.
                            if (!duplicateId.Contains(item))
                            {
                                duplicateId.Add(item);
                                // Extended identifiers print as 8 hex digits and standard ones as
                                // 3, e.g. 0x7E0 or 0x000007E0.
                                sb.AppendLine($"{Hd2Resources.DuplicateCanOutputIdentifier} : 0x{item.Item1.ToString(item.Item2 ? "X8" : "X3")}");
                            }
                            // The flag is only ever cleared here, never set true, so a false
                            // passed in stays false.
                            r = false;
                        }
                        idsInUse.Add(item);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Set the multiplexors and which are in use
        /// </summary>
        /// <param name="newMultiplexors">The multiplexors to set.</param>
        public virtual void SetMultiplexors(List<CanSignal> newMultiplexors)
        {
            // MultiplexorSignals is cleared and refilled in place so existing bindings keep the
            // same collection instance.
            MultiplexorSignals.Clear();
            foreach (var newMultiplexor in newMultiplexors)
            {
                MultiplexorSignals.Add(newMultiplexor);
            }
            RaisePropertyChanged(nameof(MultiplexorSignals));

            MultiplexorSignalsInUse.Clear();
            foreach (var multiplexor in newMultiplexors)
            {
                // A multiplexor counts as in use when some signal's multiplexor wraps a signal
                // equal to it; signals without a multiplexor are skipped.
                foreach (var sig in Signals.Where(s => s.MultiplexorSignal != null && s.MultiplexorSignal.Signal.Equals(multiplexor.Signal)))
                {
                    // Several signals can share one multiplexor; this keeps it listed once.
                    if (!MultiplexorSignalsInUse.Contains(multiplexor))
                    {
                        MultiplexorSignalsInUse.Add(multiplexor);
                    }
                }
            }
        }
        #endregion Methods
    }
}
