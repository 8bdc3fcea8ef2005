/*
 * Keeps the settings of one CAN bus for a view: the logged signals (Signals), the multiplexor
 * lists, the database signals each input source can offer, the mode, baud rate, acknowledge and
 * termination flags, and the commands the view binds to. It reaches the rest of the application
 * through WeakReferenceMessenger, sending request messages that other components answer and
 * registering for name-check, text-update and signal-fix messages. Database files load through
 * CanDataBase.Load and its static LoadComplete event; each handler detaches itself, builds a
 * read-only list, marks entries already in Signals as logged and clears IsBusy. Editing works on a
 * clone in SignalToEdit that Ok swaps back into Signals at the same index. Property setters and
 * SignalsCollectionChanged set HasChanged; Reset and ClearHasChanged clear it.
 */
using CommunityToolkit.Mvvm.Messaging;
using Messenger = CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger;
using Racelogic.CanGateway;
using Racelogic.CanPackage;
using Racelogic.Core;
using Racelogic.Core.Win;
using MelmevoCommand = Racelogic.Core.Win.RacelogicCommand;
using Racelogic.DataSource;
using Racelogic.FileRoutines;
using Racelogic.FileRoutines.Win;
using Racelogic.Permissions;
using Racelogic.Utilities;
using VBoxVideo.Can.Messages;
using VBoxVideo.Shared;
using VBoxVideo.Shared.Messages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using ZenveTec.Settings;
using ZenveTec.Settings.Properties;
using System.Windows.Threading;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;

namespace ZenveTec
{
    /// <summary>
    /// Derives from Settings.CanSettings, which supplies Signals, the CAN output objects and the
    /// backing fields that the overrides here write through SetProperty.
    /// </summary>
    public class CanSettings : Settings.CanSettings
    {
        #region --> Fields

        /// <summary>
        /// The information sent on <see cref="Token"/> when the selected CAN bus changes.
        /// </summary>
        public static readonly string SelectedCanBusChanged = nameof(SelectedCanBusChanged);

        /// <summary>
        /// The messenger token on which information about the CAN buses is sent.
        /// </summary>
        public static readonly string Token = typeof(CanSettings).FullName;

        /// <summary>
        /// MotecOverCan is created with this identifier and Reset puts it back, while the other
        /// outputs get literal identifiers in Reset.
        /// </summary>
        private static readonly uint MotecDefaultIdentifier = 2000;
        /// <summary>
        /// Backing field of CanInputSource; the setter writes it before its switch so code the
        /// switch triggers already sees the new source.
        /// </summary>
        private CanInputSourceType canInputSource;
        /// <summary>
        /// Holds only the bus-level change flag; the HasChanged getter also asks each signal and
        /// four of the output objects.
        /// </summary>
        private bool hasChanged;
        /// <summary>
        /// The code that starts a database load sets this field directly; the load handlers clear
        /// it through IsBusy, which also requeries command states.
        /// </summary>
        private bool isBusy;
        private bool isRacleogicCanOutputConfigurationAllowed;
        private bool logAllChecked;
        /// <summary>
        /// The pair is display name to DBC file name, as stored in MelmevoModuleDbcFiles; a default
        /// pair has null for both.
        /// </summary>
        private KeyValuePair<string, string> selectedMelmevoModuleDbcFile;
        private CanSignal selectedSignal;
        /// <summary>
        /// The user's own acknowledge choice; the SendAcknowledge getter can report true even when
        /// this is false.
        /// </summary>
        private bool sendAcknowledge;
        /// <summary>
        /// A clone of selectedSignal that the editor binds to; it is null when nothing is selected.
        /// </summary>
        private CanSignal signalToEdit;
        /// <summary>
        /// Starts empty rather than null, because SearchAvailableItems calls ToLower on it.
        /// </summary>
        private string textSearch = "";
        private VehicleEcuDataBase vehicleDataBase;
        private Dispatcher dispatcher;
        /// <summary>
        /// Cached answer of the host-type request; Unknown means it has not been answered yet.
        /// </summary>
        private HostApplicationType hostApplicationType = HostApplicationType.Unknown;
        /// <summary>
        /// Null until QueryMaxSignals stores a limit; the public getters read null as unlimited.
        /// </summary>
        private int? maximumNumberOfCanSignals = null;
        private int? maximumNumberOfMultiplexors = null;
        /// <summary>
        /// Both command fields are created on first read of their properties and reused afterwards.
        /// </summary>
        private ICommand sendHelpRequestCommand;
        private ICommand closeViewCommand;
        /// <summary>
        /// Never null; the property setter turns null into an empty string.
        /// </summary>
        private string baudRateWarningMessage = string.Empty;

        #endregion

        #region --> Properties

        public bool DisplayCloseButtons { get; set; } = true;

        /// <summary>
        /// ExecuteLogAllSignals turns this off so that logging a whole list does not move the
        /// selection once for every signal.
        /// </summary>
        private bool AutoSelectSignal { get; set; } = true;

        #endregion

        #region --> Constructors

        /// <summary>
        /// The order matters: the collections and commands must exist before GetAvailableModes, the
        /// vehicle database handler and the first GetAvailableCanSource call, which read them.
        /// </summary>
        public CanSettings()
        {
            // With no running WPF Application, the dispatcher of the thread that creates the
            // settings is used.
            dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            // Both limit flags start true so that the first read of either maximum sends
            // QueryMaxSignals.
            HasCanSignalLimit = true;
            HasMultiplexorLimit = true;
            SendAcknowledgeWasFalse = true;
            // Every change to the logged signals re-raises the dependent properties and marks the
            // settings changed.
            Signals.CollectionChanged += SignalsCollectionChanged;
            AddNewChannel = new MelmevoCommand(ExecuteAddNewChannel, CanAddNewChannel);
            Cancel = new MelmevoCommand(ExecuteCancel, CanCancel);
            ClearAll = new MelmevoCommand(ExecuteClearAll, CanClearAll);
            ClearSearch = new MelmevoCommand(ExecuteClearSearch, CanClearSearch);
            DeleteChannel = new MelmevoCommand(ExecuteDeleteChannel, CanDeleteChannel);
            // Export shares Clear All's enabling rule, so it is off when the list is empty or ends
            // with the driver-info signal.
            Export = new MelmevoCommand(ExecuteExport, CanClearAll);
            LoadDatabase = new MelmevoCommand(ExecuteLoadDatabase, CanLoadDatabase);
            LogDataBaseSignal = new MelmevoCommand(ExecuteLogDataBaseSignal, CanLogDataBaseSignal);
            LogAllSignals = new MelmevoCommand(ExecuteLogAllSignals, CanLogAllSignals);
            Ok = new MelmevoCommand(ExecuteOk, CanExecuteOk);
            SelectAvailableItem = new MelmevoCommand(ExecuteSelectAvailableItem, CanSelectAvailableItem);
            // Keys are localised display names and values are DBC file names; a module is listed
            // only when AddMelmevoModuleDbcFile finds its unit type.
            MelmevoModuleDbcFiles = new Dictionary<string, string>(6);
            // The number in each call is the module unit type compared with Modules.List.
            AddMelmevoModuleDbcFile("MICIN01.dbc", 74, Hd2Resources.MicroInputModule);
            AddMelmevoModuleDbcFile("MIM01.dbc", 40, Hd2Resources.MiniInputModule);
            AddMelmevoModuleDbcFile("IMU04.dbc", 23, Hd2Resources.InertialMeasurementModule);
            AddMelmevoModuleDbcFile("TC8.dbc", 5, Hd2Resources.ThermocoupleModule);
            AddMelmevoModuleDbcFile("ADC03.dbc", 15, Hd2Resources.AnalogueModule);
            AddMelmevoModuleDbcFile("FIM03.dbc", 32, Hd2Resources.FrequencyInputModule);
            // Switching any CAN output on or off changes which modes GetAvailableModes offers.
            PltOverCan.PropertyChanged += MelmevoCanOutput_PropertyChanged;
            LapTimingOverCan.PropertyChanged += MelmevoCanOutput_PropertyChanged;
            LapBeaconOverCan.PropertyChanged += MelmevoCanOutput_PropertyChanged;
            VideoOverCan.PropertyChanged += MelmevoCanOutput_PropertyChanged;
            // MotecOverCan is only created here, after the other handlers are attached, which is
            // why GetAvailableModes reads it with a null check.
            MotecOverCan = new Settings.MelmevoCanOutput(MotecDefaultIdentifier, false, false);
            MotecOverCan.PropertyChanged += MelmevoCanOutput_PropertyChanged;
            // Registered functions are asked once at construction; later registration changes are
            // not seen by these flags.
            IsRacleogicCanOutputConfigurationAllowed = CheckIsFunctionRegistered(RegisteredFunction.CanOutputUsesPlt);
            CanGatewaySupported = true;
            // ShowExtraSettings also decides below whether Auto appears in the baud-rate list.
            ShowExtraSettings = CheckIsFunctionRegistered(RegisteredFunction.Gateway062Processor);
            MultiplexorSignals = new ObservableCollection<Settings.CanSignal>();
            MultiplexorSignalsNonVehicleCan = new ObservableCollection<Settings.CanSignal>();
            MultiplexorSignalsInUse = new ObservableCollection<Settings.CanSignal>();
            GetAvailableModes();
            List<CanBaudRateType> baudRates = new List<CanBaudRateType>();
            // Distinct drops values that GetValues returns twice when two enum names share a
            // number.
            foreach (CanBaudRateType item in Enum.GetValues(typeof(CanBaudRateType)).Cast<CanBaudRateType>().Distinct())
            {
                if (item != CanBaudRateType.Auto || ShowExtraSettings)
                {
                    baudRates.Add(item);
                }
            }
            AvailableBaudRates = new ReadOnlyCollection<CanBaudRateType>(baudRates);
            baudRates = null;
            // Only 500k and 1M are offered for the module bus.
            AvailableMelmevoBaudRates = new ReadOnlyCollection<CanBaudRateType>(new List<CanBaudRateType>() { CanBaudRateType.Baud500k, CanBaudRateType.Baud1M });
            // The vehicle database gets this settings object as its owner.
            vehicleDataBase = new VehicleEcuDataBase(this, null);
            // A manufacturer or model change alters the vehicle signal list, so the log-all box is
            // rechecked; new vehicle data can change which input sources are offered.
            vehicleDataBase.PropertyChanged += (s, e) =>
            {
                if (string.Equals(e.PropertyName, "SelectedManufacturer") || string.Equals(e.PropertyName, "SelectedModel"))
                {
                    LogAllChecked = CheckForLogAllChecked();
                    if (string.Equals(e.PropertyName, "SelectedModel"))
                    {
                        RaisePropertyChanged("ShowVehicleCanConnection");
                    }
                }
                else if (string.Equals(e.PropertyName, "Data"))
                {
                    GetAvailableCanSource();
                }
            };
            // The first call may already pick an input source, which for lidar starts a DBC load.
            GetAvailableCanSource();
            // The driver-info DBC is loaded from an embedded resource; its handler stores only the
            // VTM_DriverId signal and detaches itself.
            Racelogic.FileRoutines.CanDataBase.LoadComplete += SelreDorDriverInfoDataBase_LoadComplete;
            Racelogic.FileRoutines.CanDataBase.Load("SelreDorDriverInfo.dbc", new MemoryStream(VBoxVideo.Can.Properties.Resources.SelreDorDriverInfo));
            // The handlers take the recipient as r rather than capturing this, and
            // WeakReferenceMessenger holds the recipient weakly, so these registrations alone do
            // not keep the settings alive.
            Messenger.Default.Register<CanSettings, VerifyIsSignalNameOkRequestMessage>(this, (r, m) => r.VerifyIsNameOk(m));
            Messenger.Default.Register<CanSettings, ValidateSignalNamePropertyMessage>(this, (r, m) => r.ValidateSignalNameProperty(m));
            Messenger.Default.Register<CanSettings, UpdateCanBusTextMessage>(this, (r, m) => r.UpdateText(m));
            // The signal the user put right in FixSignalWindow replaces the incomplete one.
            Messenger.Default.Register<CanSettings, FixCanSignalMessage>(this, (r, m) => { if (m.FixedSignal != null) { m.OriginalSignal.Signal.Copy(m.FixedSignal.Signal); } });
        }

        /// <summary>
        /// Only IsEnabled changes matter, because the output states decide which modes
        /// GetAvailableModes offers.
        /// </summary>
        private void MelmevoCanOutput_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, "IsEnabled"))
            {
                GetAvailableModes();
            }
        }

        /// <summary>
        /// Rebuilds AvailableModes from the output states and the signal count, then corrects Mode
        /// if it is no longer offered.
        /// </summary>
        private void GetAvailableModes()
        {
            List<CanModeType> availableModes = new List<CanModeType>();
            // Normal mode is only offered when no Melmevo CAN output is enabled. Passthrough is
            // only offered with no signals. VCI mode is always offered.
            if (!PltOverCan.IsEnabled && !LapBeaconOverCan.IsEnabled && !LapTimingOverCan.IsEnabled && !VideoOverCan.IsEnabled && !(MotecOverCan?.IsEnabled ?? false))
            {
                availableModes.Add(CanModeType.Vci);
            }
            if (Signals.Count == 0)
            {
                availableModes.Add(CanModeType.RacelogicOutput);
            }
            // For example, with PltOverCan enabled and three logged signals, only RacelogicAndVci
            // is offered, so a Mode of Vci is moved to RacelogicAndVci.
            availableModes.Add(CanModeType.RacelogicAndVci);
            AvailableModes = new ReadOnlyCollection<CanModeType>(availableModes);
            availableModes = null;
            // The new list is raised before Mode changes so the bound selector already holds the
            // fallback value.
            RaisePropertyChanged("AvailableModes");
            // If the current mode has been withdrawn, it falls back to Normal, or to VCI mode
            // (always offered) when Normal is withdrawn too.
            if (!AvailableModes.Contains(Mode))
            {
                Mode = AvailableModes.Contains(CanModeType.Vci) ? CanModeType.Vci : CanModeType.RacelogicAndVci;
            }
        }

        #endregion

        #region properties

        public ICommand AddNewChannel { get; private set; }

        public ReadOnlyCollection<CanBaudRateType> AvailableBaudRates { get; private set; }

        public ReadOnlyCollection<CanDataBaseSignal> AvailableCanDataBaseSignals { get; private set; }

        public ObservableCollection<CanInputSourceType> AvailableCanInputSource { get; private set; }

        public ReadOnlyCollection<CanModeType> AvailableModes { get; private set; }

        public ReadOnlyCollection<CanBaudRateType> AvailableMelmevoBaudRates { get; private set; }

        public ReadOnlyCollection<MultiplexorType> AvailableSignalTypes { get; private set; }

        /// <summary>
        /// Equal values and, without the extra settings, Auto are ignored; an accepted value goes
        /// through SetProperty and marks the settings changed.
        /// </summary>
        public override CanBaudRateType BaudRate
        {
            get => base.BaudRate;
            set
            {
                if (value != base.BaudRate)
                {
                    // Auto baud rate is only accepted when the extra settings are enabled.
                    if (value != CanBaudRateType.Auto || ShowExtraSettings)
                    {
                        SetProperty(ref baudRate, value);
                    }
                }
            }
        }

        public ICommand Cancel { get; private set; }

        public ReadOnlyCollection<CanDataBaseSignal> CanDataBase { get; private set; }

        public HostApplicationType HostApplicationType
        {
            get
            {
                // The host type is requested once and cached. It is asked again only while the
                // reply stays Unknown.
                if (hostApplicationType == HostApplicationType.Unknown)
                {
                    RequestHostApplicationTypeMessage request = RequestHostApplicationTypeMessage.Create();
                    Messenger.Default.Send(request);
                    hostApplicationType = request.HasReceivedResponse ? request.Response : HostApplicationType.Unknown;
                }

                return hostApplicationType;
            }
        }

        public bool CanGatewaySupported { get; private set; }

        /// <summary>
        /// There is no equality check: setting the current source again still reruns the switch,
        /// the notifications and the log-all check.
        /// </summary>
        public CanInputSourceType CanInputSource
        {
            get { return canInputSource; }
            set
            {
                canInputSource = value;
                switch (value)
                {
                    case CanInputSourceType.VehicleDatabase:
                        // The vehicle database is rebuilt only when it is missing, so an existing
                        // selection of manufacturer and model stays.
                        if (VehicleDataBase == null)
                        {
                            vehicleDataBase = new VehicleEcuDataBase(this, null);
                            RaisePropertyChanged("VehicleDataBase");
                        }
                        break;

                    case CanInputSourceType.Lidar:
                        // The lidar DBC is loaded on first use only; later selections reuse
                        // LidarDataBase.
                        if (LidarDataBase == null)
                        {
                            isBusy = true;
                            // The handler is attached before Load so a completion raised during
                            // the call is still caught.
                            Racelogic.FileRoutines.CanDataBase.LoadComplete += LidarDbc_LoadComplete;
                            Racelogic.FileRoutines.CanDataBase.Load("Lidar.dbc", new MemoryStream(VBoxVideo.Can.Properties.Resources.Lidar));
                        }

                        break;
                }
                RaisePropertyChanged("CanInputSource");
                RaisePropertyChanged("ShowVehicleCanConnection");
                // The log-all box always reflects the list of the source now selected.
                LogAllChecked = CheckForLogAllChecked();
            }
        }

        public ICommand ClearAll { get; private set; }

        public ICommand ClearSearch { get; private set; }

        public ICommand DeleteChannel { get; private set; }

        public ICommand Export { get; private set; }

        /// <summary>
        /// The value comes from a reply on every read and is false when nobody answers.
        /// </summary>
        public override bool IsDemonEnabled
        {
            get
            {
                RequestIsDemonEnabledMessage request = RequestIsDemonEnabledMessage.Create();
                Messenger.Default.Send(request);
                return request.HasReceivedResponse && request.Response;
            }

            // Writes are discarded, since the getter always asks by message.
            set { }
        }

        /// <summary>
        /// The equality check avoids marking the settings changed when the same value is written
        /// back.
        /// </summary>
        public override bool IsLogging
        {
            get => base.IsLogging;
            set
            {
                if (value != base.IsLogging)
                {
                    SetProperty(ref isLogging, value);
                }
            }
        }

        public bool _IsRacleogicCanOutputConfigurationAllowed { get; private set; }

        /// <summary>
        /// A plain field: setting it raises no notification and does not mark the settings changed.
        /// </summary>
        public override bool IsRacleogicCanOutputConfigurationAllowed
        {
            get => isRacleogicCanOutputConfigurationAllowed;
            set => isRacleogicCanOutputConfigurationAllowed = value;
        }

        public override bool IsTerminated
        {
            get => base.IsTerminated;
            // SetProperty ignores equal values, so writing the current termination state changes
            // nothing.
            set => SetProperty(ref isTerminated, value);
        }

        public override bool IsTf099Enabled
        {
            get { return ShowExtraSettings && base.IsTf099Enabled; }
            set
            {
                // TF099 can only change with the extra settings, and it is read as false without
                // them.
                if (ShowExtraSettings && value != base.IsTf099Enabled)
                {
                    SetProperty(ref isTf099Enabled, value);
                    // Both are raised because their bound views depend on TF099; SendAcknowledge
                    // reads IsTf099Enabled directly.
                    RaisePropertyChanged("IsTerminated");
                    RaisePropertyChanged("SendAcknowledge");
                }
            }
        }

        public ReadOnlyCollection<CanDataBaseSignal> LidarDataBase { get; private set; }

        public ICommand LoadDatabase { get; private set; }

        /// <summary>
        /// The setter always raises, even when the value is unchanged, so callers can use it to
        /// refresh the checkbox.
        /// </summary>
        public bool LogAllChecked
        {
            get { return logAllChecked; }
            private set
            {
                logAllChecked = value;
                RaisePropertyChanged("LogAllChecked");
            }
        }

        public ICommand LogAllSignals { get; private set; }

        public ICommand LogDataBaseSignal { get; private set; }

        /// <summary>
        /// Property indicating if a Can Signal limit has been queried, and only then if a limit is actually in place
        /// When a Can Signal limit has not been queried it simply indicates that no limit was encountered up till now
        /// </summary>
        public bool HasCanSignalLimit { get; private set; }

        /// <summary>
        /// Maximum number of CAN signals possible at this time
        /// </summary>
        public int MaximumNumberOfCanSignals
        {
            get
            {
                if (HasCanSignalLimit)
                {
                    if (!maximumNumberOfCanSignals.HasValue)
                    {
                        QueryMaxSignals();
                    }
                }

                // With no limit, or before any query has set one, the count is unlimited.
                return maximumNumberOfCanSignals ?? int.MaxValue;
            }
        }


        /// <summary>
        /// Property indicating if a Multiplexor limit has been queried, and only then if a limit is actually in place
        /// When a Can Signal limit has not been queried it simply indicates that no limit was encountered up till now
        /// </summary>
        public bool HasMultiplexorLimit { get; private set; }

        /// <summary>
        /// Maximum number of Multiplexors possible at this time
        /// </summary>
        public int MaximumNumberOfMultiplexors
        {
            // Follows the same query-once rule as MaximumNumberOfCanSignals; a single
            // QueryMaxSignals call answers both.
            get
            {
                if (HasMultiplexorLimit)
                {
                    if (!maximumNumberOfMultiplexors.HasValue)
                    {
                        QueryMaxSignals();
                    }
                }

                return maximumNumberOfMultiplexors ?? int.MaxValue;
            }
        }

        /// <summary>
        /// Multiplexors in use plus user-defined ones, with duplicates counted once.
        /// </summary>
        public int CountedMultiplexors => MultiplexorSignalsInUse.Union(MultiplexorSignalsNonVehicleCan.Where(x => x.SignalSource.Equals("User"))).Count();

        /// <summary>
        /// Sends one request and takes both limits from its reply; a handler must fill it during
        /// Send, which is synchronous.
        /// </summary>
        public void QueryMaxSignals()
        {
            var request = new RequestMaximumSignalCountsMessage();
            Messenger.Default.Send(request);
            // These are assignments, not comparisons. Each limit flag takes the reply's value, and
            // the maximum is only stored when a limit exists.
            if (HasCanSignalLimit = request.HasCanSignalLimit)
            {
                maximumNumberOfCanSignals = request.MaximumCanSignals;
            }
            // The flag is raised whether or not it changed, so bound limit text refreshes after
            // every query.
            RaisePropertyChanged("HasCanSignalLimit");
            if (HasMultiplexorLimit = request.HasMultiplexorLimit)
            {
                maximumNumberOfMultiplexors = request.MaximumMultiplexors;
                // Handlers are added on every query that reports a multiplexor limit. The limit is
                // normally queried once, while the cached maximum is null.
                MultiplexorSignalsInUse.CollectionChanged += (sender, args) => RaisePropertyChanged("CountedMultiplexors");
                MultiplexorSignalsNonVehicleCan.CollectionChanged += (sender, args) => RaisePropertyChanged("CountedMultiplexors");
            }
            RaisePropertyChanged("HasMultiplexorLimit");
        }

        /// <summary>
        /// Equal values do nothing; a new mode is stored through SetProperty and marks the settings
        /// changed.
        /// </summary>
        public override CanModeType Mode
        {
            get => base.Mode;
            set
            {
                // The old acknowledge value is read before the mode changes because the mode
                // affects the computed SendAcknowledge.
                if (base.Mode != value)
                {
                    bool oldSendAcknowledge = SendAcknowledge;
                    SetProperty(ref mode, value);
                    RaisePropertyChanged("SendAcknowledge");
                    RaisePropertyChanged("SendAcknowledgeEnabled");
                    // Termination is switched off on entering Normal mode. Entering passthrough
                    // resets the GPS CAN outputs.
                    if (value == CanModeType.Vci)
                    {
                        IsTerminated = false;
                    }
                    if (value == CanModeType.RacelogicOutput)
                    {
                        ResetGpsCanOutput();
                    }
                }
            }
        }

        /// <summary>
        /// The full multiplexor list, from every source; SetMultiplexors is the only method here
        /// that fills it.
        /// </summary>
        public override ObservableCollection<Settings.CanSignal> MultiplexorSignals { get; protected set; }

        /// <summary>
        /// The subset of MultiplexorSignals that did not come from the vehicle database; user
        /// signals pick their multiplexor from here.
        /// </summary>
        public ObservableCollection<Settings.CanSignal> MultiplexorSignalsNonVehicleCan { get; private set; }

        /// <summary>
        /// Multiplexors that at least one signal in Signals references; RemoveUnusedMultiplexors
        /// prunes it after deletions.
        /// </summary>
        public override ObservableCollection<Settings.CanSignal> MultiplexorSignalsInUse { get; protected set; }

        public ICommand Ok { get; private set; }

        /// <summary>
        /// Same equality guard as BaudRate, but with no Auto restriction, since
        /// AvailableMelmevoBaudRates only holds 500k and 1M.
        /// </summary>
        public override CanBaudRateType MelmevoBaudRate
        {
            get => base.MelmevoBaudRate;
            set
            {
                if (value != base.MelmevoBaudRate)
                {
                    SetProperty(ref melmevoBaudRate, value);
                }
            }
        }

        public ReadOnlyCollection<CanDataBaseSignal> MelmevoModuleDataBase { get; private set; }

        public Dictionary<string, string> MelmevoModuleDbcFiles { get; private set; }

        /// <summary>
        /// There is no equality check, so selecting the current module again reloads its database.
        /// </summary>
        public KeyValuePair<string, string> SelectedMelmevoModuleDbcFile
        {
            get => selectedMelmevoModuleDbcFile;
            set
            {
                selectedMelmevoModuleDbcFile = value;
                RaisePropertyChanged("SelectedMelmevoModuleDbcFile");

                byte[] resource = null;
                // The file name picks the embedded resource; a default pair has a null Value,
                // which matches no case, so nothing loads.
                switch (value.Value)
                {
                    case "ADC02.dbc":
                        resource = VBoxVideo.Can.Properties.Resources.ADC02;
                        break;

                    case "ADC03.dbc":
                        resource = VBoxVideo.Can.Properties.Resources.ADC03;
                        break;

                    case "IMU04.dbc":
                        resource = VBoxVideo.Can.Properties.Resources.IMU04;
                        break;

                    case "FIM03.dbc":
                        resource = VBoxVideo.Can.Properties.Resources.FIM03;
                        break;

                    case "MIM01.dbc":
                        resource = VBoxVideo.Can.Properties.Resources.MIM01;
                        break;

                    case "TC8.dbc":
                        resource = VBoxVideo.Can.Properties.Resources.TC8;
                        break;

                    case "MICIN01.dbc":
                        resource = VBoxVideo.Can.Properties.Resources.MICIN01;
                        break;
                }

                if (resource != null)
                {
                    isBusy = true;
                    // Attached before Load starts so that a completion raised during the call is
                    // still handled.
                    Racelogic.FileRoutines.CanDataBase.LoadComplete += MelmevoModuleDbc_LoadComplete;
                    Racelogic.FileRoutines.CanDataBase.Load(value.Value, new MemoryStream(resource));
                }
            }
        }

        /// <summary>
        /// Moving the selection also moves the editor, the input source panel and, for vehicle
        /// signals, the manufacturer and model to match the signal.
        /// </summary>
        public CanSignal SelectedSignal
        {
            get { return selectedSignal; }
            set
            {
                // Assigning the signal already selected does nothing, so no prompt and no new
                // clone.
                if (value != selectedSignal)
                {
                    // Stays true unless the user cancels the unsaved-change prompt.
                    bool selected = true;
                    // Before the selection moves away from the signal being edited, an invalid
                    // edit is dropped by deleting the selected signal. A valid unsaved edit asks
                    // the user for confirmation.
                    if (signalToEdit != null)
                    {
                        if (!signalToEdit.IsValid)
                        {
                            CanSignal signal = selectedSignal;
                            // The field is cleared before deleting so that the deletion does not
                            // reenter this setter through SelectedSignal = null.
                            selectedSignal = null;
                            DeleteChannel.Execute(signal);
                        }
                        else if (value != null && signalToEdit.HasChanged && !SuppressChangedMessage)
                        {
                            if (MessageBox.Show(Hd2Resources.CanSignalHasChangedContinueWithoutSaving,
                                Hd2Resources.Confirmation, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                            {
                                selected = false;
                            }
                        }
                    }

                    // Everything below runs only when the selection really moves.
                    if (selected)
                    {
                        selectedSignal = value;
                        RaisePropertyChanged("SelectedSignal");
                        // The editor works on a clone, so edits only reach Signals through Ok.
                        SignalToEdit = (value == null) ? null : (CanSignal) value.Clone();
                        if (SignalToEdit != null)
                        {
                            // HasChanged is cleared at idle priority, after bindings have pushed
                            // their initial values into the clone. Otherwise, merely selecting a
                            // signal would mark it changed.
                            dispatcher.BeginInvoke(new Action(() => { SignalToEdit.ClearHasChanged(); }), DispatcherPriority.ApplicationIdle, null);
                        }

                        // The vehicle database is told of every accepted change, null included.
                        if (VehicleDataBase != null)
                        {
                            VehicleDataBase.SelectedSignalChanged(value);
                        }

                        if (value != null)
                        {
                            // The input source is switched to the one the signal came from, so its
                            // database list is shown beside the editor.
                            switch (value.Source)
                            {
                                case CanOrBluetoothSourceType.User:
                                    CanInputSource = CanInputSourceType.UserConfigurable;
                                    if (value.MultiplexorSignal != null)
                                    {
                                        // The clone's multiplexor is replaced by the matching
                                        // object held in MultiplexorSignalsNonVehicleCan; with
                                        // several matches the last one wins.
                                        foreach (Settings.CanSignal multiplexor in
                                            MultiplexorSignalsNonVehicleCan.Where(
                                                i => i.Signal.Equals(value.MultiplexorSignal.Signal)))
                                        {
                                            signalToEdit.MultiplexorSignal = multiplexor;
                                        }
                                    }

                                    break;

                                case CanOrBluetoothSourceType.Lidar:
                                    CanInputSource = CanInputSourceType.Lidar;
                                    break;

                                case CanOrBluetoothSourceType.RlModule:
                                    CanInputSource = CanInputSourceType.RacelogicModule;
                                    // The first module file whose file name starts with the
                                    // signal's source is selected. This reloads that module's
                                    // database.
                                    foreach (var keyValuePair in
                                        MelmevoModuleDbcFiles.Where(
                                            m => m.Value.StartsWith(value.SignalSource, StringComparison.OrdinalIgnoreCase)))
                                    {
                                        SelectedMelmevoModuleDbcFile = keyValuePair;
                                        break;
                                    }

                                    break;

                                case CanOrBluetoothSourceType.VehicleDatabase:
                                    CanInputSource = CanInputSourceType.VehicleDatabase;
                                    // SourceFile for vehicle signals has the form
                                    // "Manufacturer->Model". Any other shape leaves the vehicle
                                    // selection as it is.
                                    string[] entries = value.SourceFile.Split(new string[] { "->" }, StringSplitOptions.None);
                                    // For example, "Acme->Roadster" splits into two entries and
                                    // selects that manufacturer and model, while "Acme" alone
                                    // gives one entry and changes nothing.
                                    if (entries.Length == 2)
                                    {
                                        // The break leaves only the inner loop, so if several
                                        // manufacturers share the name, the last one with a
                                        // matching model is selected.
                                        foreach (Manufacturer man in VehicleDataBase.Data.Manufacturers.Where(man => string.Equals(man.Name, entries[0])))
                                        {
                                            foreach (Model mod in man.Models.Where(mod => string.Equals(mod.Name, entries[1])))
                                            {
                                                vehicleDataBase.SelectedManufacturer = man;
                                                vehicleDataBase.SelectedModel = mod;
                                                break;
                                            }
                                        }
                                    }

                                    break;
                            }
                        }
                    }
                    else
                    {
                        // When the user cancels, the old selection is kept. SelectedSignal is
                        // raised again asynchronously so the bound list reverts its highlight
                        // after the current binding update finishes.
                        Action ReSelectCurrentSignal = new Action(this.ReSelectCurrentSignal);
                        // The delegate runs on a thread-pool thread; ReSelectCurrentSignal then
                        // queues the notification back onto the dispatcher.
                        ReSelectCurrentSignal.BeginInvoke(delegate (IAsyncResult a)
                        {
                            ReSelectCurrentSignal.EndInvoke(a);
                        }, null);
                    }
                }
            }
        }

        public ICommand SelectAvailableItem { get; private set; }

        /// <summary>
        /// The getter has a side effect: every read updates SendAcknowledgeWasFalse.
        /// </summary>
        public override bool SendAcknowledge
        {
            get
            {
                // Acknowledge is forced on outside Normal mode, with TF099, or when any module or
                // lidar signal is logged. The stored flag only matters when none of these apply.
                bool ack = sendAcknowledge || Mode != CanModeType.Vci || IsTf099Enabled;
                // For example, in Vci mode with TF099 off and the stored flag false, one logged
                // lidar signal is enough to report true.
                if (!ack)
                {
                    foreach (Settings.CanSignal signal in Signals.Where(
                        s => s.Source == CanOrBluetoothSourceType.RlModule || s.Source == CanOrBluetoothSourceType.Lidar))
                    {
                        ack = true;
                        break;
                    }
                }

                // SendAcknowledgeWasFalse records whether the effective value was false, unless a
                // batch edit is suppressing change messages.
                if (!ack && !SuppressChangedMessage)
                {
                    SendAcknowledgeWasFalse = true;
                }
                else if (SendAcknowledgeWasFalse)
                {
                    SendAcknowledgeWasFalse = false;
                }

                return ack;
            }
            set
            {
                if (sendAcknowledge != value)
                {
                    // SetProperty marks the settings changed; turning the flag off also records
                    // that acknowledge was false.
                    SetProperty(ref sendAcknowledge, value);
                    if (!value)
                    {
                        SendAcknowledgeWasFalse = true;
                    }
                }
            }
        }

        public bool SendAcknowledgeEnabled
        {
            get
            {
                // Acknowledge is only user-editable in Normal mode with no module or lidar
                // signals, because otherwise it is forced on.
                bool enabled = Mode == CanModeType.Vci;
                if (enabled)
                {
                    foreach (Settings.CanSignal signal in Signals.Where(
                        s => s.Source == CanOrBluetoothSourceType.RlModule || s.Source == CanOrBluetoothSourceType.Lidar))
                    {
                        enabled = false;
                        break;
                    }
                }
                return enabled;
            }
        }

        /// <summary>
        /// Vehicle-database multiplexors alone do not make the multiplexor list visible.
        /// </summary>
        public bool ShowMultiplexorSignals => MultiplexorSignals.Where(s => s.Source != CanOrBluetoothSourceType.VehicleDatabase).Count() > 0;

        /// <summary>
        /// True only while the vehicle database is the source and a model is selected; the vehicle
        /// database handler raises it when the model changes.
        /// </summary>
        public bool ShowVehicleCanConnection
        {
            get { return CanInputSource == CanInputSourceType.VehicleDatabase && (VehicleDataBase.SelectedModel != null); }
        }

        /// <summary>
        /// Each read builds a new collection, so the view sees later changes only when
        /// SelectableSignals is raised, which SignalsCollectionChanged does.
        /// </summary>
        public ObservableCollection<CanSignal> SelectableSignals
        {
            get => new ObservableCollection<CanSignal>(Signals.Where(signal => signal.Source != CanOrBluetoothSourceType.DriverInfo).
                Select(signal => signal as CanSignal));
        }

        /// <summary>
        /// Counts every signal, the driver-info signal included, while SignalsInUse leaves it out;
        /// with a limit of 10 and ten signals including driver info, no more can be added although
        /// SignalsInUse shows 9.
        /// </summary>
        public bool SignalsAvailable => Signals.Count < MaximumNumberOfCanSignals;

        /// <summary>
        /// Counts logged signals other than the driver-info signal.
        /// </summary>
        public int SignalsInUse
        {
            get
            {
                int signalCount = 0;
                foreach (Settings.CanSignal signal in Signals.Where(s =>
                    s.Source != CanOrBluetoothSourceType.DriverInfo))
                {
                    ++signalCount;
                }
                return signalCount;
            }
        }

        public CanSignal SignalToEdit
        {
            get { return signalToEdit; }
            // Setting this does not mark the settings changed; SignalToEditMultiplexor is raised
            // too because it reads through the edit copy.
            set
            {
                signalToEdit = value;
                RaisePropertyChanged("SignalToEdit");
                RaisePropertyChanged("SignalToEditMultiplexor");
            }
        }

        public float? SignalToEditMultiplexor
        {
            // This shows 0 when nothing is being edited.
            get => signalToEdit?.Multiplexor ?? 0;
            // Writes to the edit copy only; with nothing being edited the value is dropped.
            set
            {
                if (signalToEdit != null)
                {
                    signalToEdit.Multiplexor = value;
                    RaisePropertyChanged("SignalToEditMultiplexor");
                }
            }
        }

        public override bool ShowExtraSettings { get; protected set; }

        /// <summary>
        /// Setting a new search text refilters the user DBC list and rechecks the log-all box,
        /// since that box uses the filtered list for user signals.
        /// </summary>
        public string TextSearch
        {
            get { return textSearch; }
            set
            {
                if (!string.Equals(value, textSearch))
                {
                    textSearch = value;
                    RaisePropertyChanged("TextSearch");
                    SearchAvailableItems();
                    LogAllChecked = CheckForLogAllChecked();
                }
            }
        }

        /// <summary>
        /// Only a real change is stored, and the mode list is rebuilt after it.
        /// </summary>
        public override bool UseCanGateway
        {
            get => base.UseCanGateway;
            set
            {
                if (value != base.UseCanGateway)
                {
                    SetProperty(ref useCanGateway, value);
                    GetAvailableModes();
                }
            }
        }

        public override VehicleEcuDataBase VehicleDataBase => vehicleDataBase;

        /// <summary>
        /// True when any logged signal, the bus-level flag, or one of PltOverCan, LapTimingOverCan,
        /// LapBeaconOverCan and VideoOverCan reports a change.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                foreach (Settings.CanSignal signal in Signals.Where(s => s.HasChanged))
                {
                    return true;
                }
                if (hasChanged || PltOverCan.HasChanged || LapTimingOverCan.HasChanged || LapBeaconOverCan.HasChanged || VideoOverCan.HasChanged)
                {
                    return true;
                }
                return false;
            }
            // Private so that outside code can only clear the flag through ClearHasChanged.
            private set => hasChanged = value;
        }

        /// <summary>
        /// Gates the load, add, delete and clear commands while a database load or a signal change
        /// is in progress.
        /// </summary>
        private bool IsBusy
        {
            get => isBusy;
            set
            {
                if (value != isBusy)
                {
                    // The flag is set on the UI thread and command states are requeried, because
                    // load callbacks may arrive on another thread.
                    dispatcher.Invoke(new Action(() =>
                    {
                        isBusy = value;
                        CommandManager.InvalidateRequerySuggested();
                    }));
                }
            }
        }

        /// <summary>
        /// Set true by the constructor, Reset and the SendAcknowledge setter when acknowledge is
        /// off; the SendAcknowledge getter also updates it.
        /// </summary>
        private bool SendAcknowledgeWasFalse { get; set; }

        /// <summary>
        /// ExecuteOk and ExecuteLogAllSignals turn this on to skip the unsaved-edit prompt,
        /// repeated lidar prompts and the SendAcknowledgeWasFalse update.
        /// </summary>
        private bool SuppressChangedMessage { get; set; }

        /// <summary>
        /// While true, SignalsCollectionChanged does nothing; ExecuteOk sets it during the swap and
        /// then calls the handler once itself.
        /// </summary>
        private bool SuppressRaiseOnChange { get; set; }

        #endregion properties

        #region methods

        /// <summary>
        /// Used while a scene file is read; the driver-info signal is not added here, because
        /// HandleDriverInfoFromCan inserts it at index 0.
        /// </summary>
        public void AddSignalInFileLoad(CanSignal newSignal)
        {
            if (!newSignal.Signal.Equals(DriverInfoSignal.Signal))
            {
                Signals.Add(newSignal);
            }
        }

        /// <summary>
        /// Clear the has changed flags for all the params
        /// </summary>
        public void ClearHasChanged()
        {
            foreach (Settings.CanSignal signal in Signals)
            {
                signal.ClearHasChanged();
            }
            PltOverCan.ClearHasChanged();
            LapTimingOverCan.ClearHasChanged();
            LapBeaconOverCan.ClearHasChanged();
            VideoOverCan.ClearHasChanged();
            HasChanged = false;
        }

        /// <summary>
        /// Null when nobody answers, otherwise whether the bus sits on a GNSS CAN port.
        /// </summary>
        public bool? GetIsGnssMessageSource
        {
            get
            {
                CheckIsGnssSourceMessage message = new CheckIsGnssSourceMessage();
                Messenger.Default.Send(message);
                return message.HasReceivedResponse ? message.Response : null;
            }
        }

        /// <summary>
        /// Gets the CAN input source if the currently loaded module is located on a GNSS or non-GNSS CAN port
        /// </summary>
        public void GetAvailableCanSource()
        {
            List<CanInputSourceType> availableSource = new List<CanInputSourceType>();
            bool? gnssCan = GetIsGnssMessageSource;
            // No GNSS answer leaves no input sources. A non-GNSS port offers user signals only.
            if (gnssCan.HasValue)
            {
                if (gnssCan.Value)
                {
                    // The vehicle database is offered only once its data has loaded; the Data
                    // change handler in the constructor calls this method again then.
                    if (VehicleDataBase != null && VehicleDataBase.Data != null)
                    {
                        availableSource.Add(CanInputSourceType.VehicleDatabase);
                    }

                    availableSource.Add(CanInputSourceType.RacelogicModule);
                    if (CheckIsFunctionRegistered(RegisteredFunction.ProcessLidarQPlus))
                    {
                        availableSource.Add(CanInputSourceType.Lidar);
                    }
                }

                availableSource.Add(CanInputSourceType.UserConfigurable);
            }

            AvailableCanInputSource = new ObservableCollection<CanInputSourceType>(availableSource);
            RaisePropertyChanged("AvailableCanInputSource");
            availableSource = null;
            if (AvailableCanInputSource.Count > 0)
            {
                // The first available source is selected, which may start a lidar load.
                CanInputSource = AvailableCanInputSource[0];
            }
        }

        /// <summary>
        /// Created on first read and reused, so every binding shares one command.
        /// </summary>
        public ICommand SendHelpRequestCommand
        {
            get
            {
                if (this.sendHelpRequestCommand == null)
                {
                    this.sendHelpRequestCommand = new MelmevoCommand(this.OnSendHelpRequest, this.CanSendHelpRequest);
                }

                return this.sendHelpRequestCommand;
            }
        }

        private bool CanSendHelpRequest(object parameter)
        {
            return true;
        }

        private void OnSendHelpRequest(object parameter)
        {
            // The parameter must be the help page name as a string, or null.
            string page = (string)parameter;
            Messenger.Default.Send(ShowHelpRequestMessage.Create(page));
        }

        public ICommand CloseViewCommand
        {
            get
            {
                if (closeViewCommand == null)
                {
                    this.closeViewCommand = new MelmevoCommand(this.OnCloseView, this.CanCloseViewRequest);
                }

                return this.closeViewCommand;
            }
        }

        private bool CanCloseViewRequest(object parameter)
        {
            return true;
        }

        private void OnCloseView(object parameter)
        {
            // The settings object is sent so the receiver knows which view asked to close.
            Messenger.Default.Send(CloseViewRequestMessage.Create(this));
        }

        /// <summary>
        /// False when no handler answers the request, so an unanswered check disables the function.
        /// </summary>
        private bool CheckIsFunctionRegistered(RegisteredFunction function)
        {
            RegisteredFunctionCheckRequestMessage request = RegisteredFunctionCheckRequestMessage.Create(function);
            Messenger.Default.Send(request);
            return request.HasReceivedResponse && request.Response;
        }

        /// <summary>
        /// Adds or removes the fixed driver-info signal. Before its DBC has loaded, a call only
        /// starts the load; the signal enters Signals on a later call, once DriverInfoSignal is
        /// set.
        /// </summary>
        public void HandleDriverInfoFromCan(bool includeDriverInfoFromCan)
        {
            if (includeDriverInfoFromCan)
            {
                if (DriverInfoSignal == null)
                {
                    isBusy = true;
                    Racelogic.FileRoutines.CanDataBase.LoadComplete += SelreDorDriverInfoDataBase_LoadComplete;
                    Racelogic.FileRoutines.CanDataBase.Load("SelreDorDriverInfo.dbc", new MemoryStream(VBoxVideo.Can.Properties.Resources.SelreDorDriverInfo));
                }
                else if (!Signals.Contains(DriverInfoSignal))
                {
                    // Inserted at index 0 so ExecuteClearAll, which deletes from the end, stops
                    // only after every other signal is gone.
                    Signals.Insert(0, DriverInfoSignal);
                }
            }
            else
            {
                // Removing a signal that is not in the list leaves Signals unchanged.
                Signals.Remove(DriverInfoSignal);
            }
        }

        public void Reset()
        {
            // Change notifications are detached during the reset and re-attached afterwards, after
            // flags are cleared, so the reset does not end up marked as changed.
            Signals.CollectionChanged -= SignalsCollectionChanged;
            // These setters mark the settings changed; ClearHasChanged at the end clears that
            // again.
            BaudRate = CanBaudRateType.Baud500k;
            MelmevoBaudRate = CanBaudRateType.Baud500k;
            Mode = CanModeType.Vci;
            // The field is written directly, so no notification fires here; SendAcknowledge is
            // raised explicitly further down.
            sendAcknowledge = false;
            IsLogging = false;
            IsTerminated = false;
            // Without the extra settings this write is ignored by the IsTf099Enabled setter, and
            // the getter already reads false.
            IsTf099Enabled = false;
            UseCanGateway = false;
            ClearAll.Execute(null); // This also clears the multiplexors in use
            // An empty list clears every multiplexor list and leaves only the plain and
            // multiplexor signal types.
            SetMultiplexors(new List<Settings.CanSignal>());
            SendAcknowledgeWasFalse = true;
            if (VehicleDataBase != null)
            {
                // Clearing the manufacturer lets the vehicle database drop its selected model and
                // signals.
                VehicleDataBase.SelectedManufacturer = null;
            }

            // These are the default identifiers of the Melmevo CAN outputs.
            PltOverCan.Reset(2016, false, false);
            LapTimingOverCan.Reset(2017, false, false);
            LapBeaconOverCan.Reset(2018, false, false);
            VideoOverCan.Reset(2032, false, false);
            // The GPS outputs go back to identifiers 0x301 to 0x305.
            ResetGpsCanOutput();
            if(MotecOverCan != null)
            {
                MotecOverCan.Reset(MotecDefaultIdentifier, false, false);
            }
            MotecI2SyncEnabled = false;
            RaisePropertyChanged("SendAcknowledge");
            RaisePropertyChanged("Signals");
            // Modes are rebuilt because the signal count and output states have just changed.
            GetAvailableModes();
            ClearHasChanged();
            Signals.CollectionChanged += SignalsCollectionChanged;
        }

        /// <summary>
        /// Adds to <paramref name="errors"/> what stops this bus from being saved: CAN outputs that
        /// share an identifier, and signals named like a channel of the other bus (spaces read as
        /// underscores). <paramref name="otherBusChannelNames"/> is null when there is no other bus.
        /// </summary>
        public void CollectErrors(List<string> errors, HashSet<string> otherBusChannelNames)
        {
            bool valid = true;
            StringBuilder outputErrors = new StringBuilder();
            // IsCanOutputOK is given an empty builder, so only the output errors it writes are
            // added, trimmed of the trailing line break.
            if (!IsCanOutputOK(ref valid, outputErrors))
            {
                errors.Add(outputErrors.ToString().TrimEnd());
            }

            if (otherBusChannelNames != null)
            {
                foreach (Settings.CanSignal signal in Signals.Where(s => otherBusChannelNames.Contains(s.Name.Replace(' ', '_'))))
                {
                    errors.Add($"{BusName}: {signal.Name} - {Hd2Resources.ValueAlreadyUsedByCanChannel}");
                }
            }
        }

        /// <summary>
        /// The warning about logged vehicle signals whose model needs another baud rate than this
        /// bus's; empty when there is none. It is written through UpdateCanBusTextMessage.
        /// </summary>
        public string BaudRateWarningMessage
        {
            get => baudRateWarningMessage;
            private set
            {
                // Null becomes empty so the IsNullOrWhiteSpace test in CheckBaudRateWarning stays
                // simple.
                baudRateWarningMessage = value ?? string.Empty;
                RaisePropertyChanged(nameof(BaudRateWarningMessage));
            }
        }

        /// <summary>
        /// Asks through CheckCanBusBaudRateMessage whether the logged signals need another baud rate;
        /// the answer comes back as <see cref="BaudRateWarningMessage"/>. With a warning the user
        /// chooses whether to save anyway. Returns false when the save should stop.
        /// </summary>
        public bool CheckBaudRateWarning()
        {
            // Cleared first so a warning from an earlier check cannot stop this save; Send is
            // synchronous, so only a reply delivered during it is seen.
            BaudRateWarningMessage = string.Empty;
            Messenger.Default.Send(CheckCanBusBaudRateMessage.Create(this, BaudRate, Signals.OfType<CanSignal>(), VehicleDataBase));
            return string.IsNullOrWhiteSpace(BaudRateWarningMessage)
                || MessageBox.Show(BaudRateWarningMessage + Environment.NewLine + Hd2Resources.SaveChanges, Hd2Resources.Warning,
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Builds the message with a heading and blank line before any output errors, and shows it
        /// only when IsCanOutputOK reports a problem.
        /// </summary>
        public bool IsOkToSave()
        {
            bool valid = true;
            StringBuilder errorMessages = new StringBuilder();
            errorMessages.AppendLine(VBoxVideo.Can.Properties.Resources.UnableToSaveScene);
            errorMessages.AppendLine();
            IsCanOutputOK(ref valid, errorMessages);
            if (!valid)
            {
                MessageBox.Show(errorMessages.ToString());
            }

            return valid;
        }

        /// <summary>
        /// Runs synchronously on the dispatcher, so callers on load threads may change the bound
        /// collections.
        /// </summary>
        public override void SetMultiplexors(List<Settings.CanSignal> newMultiplexors)
        {
            dispatcher.Invoke(new Action(() =>
            {
                // All three lists are rebuilt from newMultiplexors; entries not in it drop out,
                // even in-use ones.
                MultiplexorSignals.Clear();
                MultiplexorSignalsNonVehicleCan.Clear();
                foreach (Settings.CanSignal multiplexor in newMultiplexors)
                {
                    MultiplexorSignals.Add(multiplexor);
                    if (multiplexor.Source != CanOrBluetoothSourceType.VehicleDatabase)
                    {
                        MultiplexorSignalsNonVehicleCan.Add(multiplexor);
                    }
                }

                RaisePropertyChanged("MultiplexorSignals");
                RaisePropertyChanged("MultiplexorSignalsNonVehicleCan");
                MultiplexorSignalsInUse.Clear();
                // A multiplexor counts as in use when some logged signal's multiplexor has an
                // equal Signal; for example, of multiplexors A and B with one signal multiplexed
                // by A, only A goes into MultiplexorSignalsInUse.
                foreach (Settings.CanSignal multiplexor in newMultiplexors)
                {
                    foreach (Settings.CanSignal signal in Signals.Where(s => s.MultiplexorSignal != null && s.MultiplexorSignal.Signal.Equals(multiplexor.Signal)))
                    {
                        if (!MultiplexorSignalsInUse.Contains(multiplexor))
                        {
                            MultiplexorSignalsInUse.Add(multiplexor);
                        }
                    }
                }
                RaisePropertyChanged("ShowMultiplexorSignals");
                // The signal type list depends on whether any multiplexor is left.
                SetAvailableSignalTypes();
            }));
        }
        #endregion methods

        #region --> Private Methods

        /// <summary>
        /// The file is offered under its display name, so each display name can be added only once.
        /// </summary>
        private void AddMelmevoModuleDbcFile(string fileName, int unitType, string displayName)
        {
            // A module file is only offered when a module of that unit type is present.
            if (Modules.List.FirstOrDefault(m => m.UnitType == unitType) != null)
            {
                this.MelmevoModuleDbcFiles.Add(displayName, fileName);
            }
        }

        private bool CanAddNewChannel(object param)
        {
            // Adding is blocked during a load and once the signal limit is reached.
            return !IsBusy && SignalsAvailable;
        }

        private bool CanCancel(object param)
        {
            // Cancel only has something to revert while an edit copy exists.
            return SignalToEdit != null;
        }

        private bool CanClearAll(object param)
        {
            // Clear All is disabled when the last signal is the driver-info signal.
            // ExecuteClearAll stops at that signal, so nothing else would be removable.
            return !isBusy && Signals.Count > 0 && !(Signals[Signals.Count - 1].Source == CanOrBluetoothSourceType.DriverInfo);
        }

        private bool CanClearSearch(object param)
        {
            // Nothing to clear when the search text is already empty.
            return !string.IsNullOrEmpty(textSearch);
        }

        /// <summary>
        /// Handles a user DBC load: plain and multiplexed signals go to CanDataBase, while
        /// multiplexors go to the multiplexor lists through SetMultiplexors.
        /// </summary>
        private void CanDataBase_LoadComplete(object sender, Racelogic.FileRoutines.CanDataBase.LoadCompleteEventArgs e)
        {
            // LoadComplete is a static event shared by every load, so the handler detaches first
            // and runs for this load only.
            Racelogic.FileRoutines.CanDataBase.LoadComplete -= CanDataBase_LoadComplete;
            // A null or empty result skips the list rebuild, so the previous CanDataBase stays;
            // the search and busy flag are still updated below.
            if (e.CanSignals?.Count > 0)
            {
                List<CanDataBaseSignal> canSignalColl = new List<CanDataBaseSignal>(e.CanSignals.Count);
                List<Settings.CanSignal> multiplexorSignals = new List<Settings.CanSignal>();
                List<CanDataBaseSignal> multiplexedSignals = new List<CanDataBaseSignal>();

                foreach (CanFullSignal signal in e.CanSignals)
                {
                    signal.Units = CanSettings.RemoveInvalidXmlCharacters(signal.Units);
                    // Inverted ranges are collapsed to the minimum, so that Maximum is never below
                    // Minimum.
                    if (signal.Maximum < signal.Minimum)
                    {
                        signal.Maximum = signal.Minimum;
                    }

                    if (signal.MultiplexorType == MultiplexorType.Multiplexor)
                    {
                        // Multiplexors are wrapped as user signals tagged with the file name and
                        // are not listed in CanDataBase.
                        multiplexorSignals.Add(new CanSignal(CanOrBluetoothSourceType.User, e.TheFile.Name, signal));
                    }
                    else
                    {
                        // Entries are tagged with the file name, which the logged-state check
                        // below compares against SourceFile.
                        canSignalColl.Add(new CanDataBaseSignal(signal, CanOrBluetoothSourceType.User, e.TheFile.Name));
                        if (signal.MultiplexorType == MultiplexorType.MultiplexedSignal)
                        {
                            multiplexedSignals.Add(canSignalColl[canSignalColl.Count - 1]);
                        }
                    }

                    // This assumes the current signal was just added to canSignalColl. A logged
                    // multiplexor would instead mark the previous database entry.
                    foreach (Settings.CanSignal available in Signals.Where(s =>
                        s.Signal.Equals(signal) && s.Source == CanOrBluetoothSourceType.User && string.Equals(s.SourceFile, e.TheFile.Name)))
                    {
                        canSignalColl[canSignalColl.Count - 1].Log = true;
                        break;
                    }
                }

                // Each multiplexed signal is linked to the first multiplexor sharing its
                // identifier and frame format.
                if (multiplexedSignals.Count > 0 && multiplexorSignals.Count > 0)
                {
                    foreach (CanDataBaseSignal multiplexedSignal in multiplexedSignals)
                    {
                        foreach (Settings.CanSignal multiplexorSignal in multiplexorSignals.Where(m =>
                            m.Signal.Identifier == multiplexedSignal.Signal.Identifier && m.Signal.IsExtended == multiplexedSignal.Signal.IsExtended))
                        {
                            multiplexedSignal.MultiplexorSignal = multiplexorSignal.Signal;
                            break;
                        }
                    }
                }

                CanDataBase = new ReadOnlyCollection<CanDataBaseSignal>(canSignalColl);
                RaisePropertyChanged("CanDataBase");
                bool multiplexorFound = false;

                // Multiplexors used by already-logged signals but missing from the new file are
                // kept, so those signals keep a valid multiplexor.
                foreach (Settings.CanSignal signal in Signals.Where(s => s.MultiplexorType == MultiplexorType.MultiplexedSignal))
                {
                    multiplexorFound = false;
                    foreach (Settings.CanSignal multiplexorSignal in multiplexorSignals.Where(m => m.Signal.Equals(signal.MultiplexorSignal)))
                    {
                        multiplexorFound = true;
                        break;
                    }
                    if (!multiplexorFound)
                    {
                        // For example, if a logged signal uses multiplexor M and the new file has
                        // no M, M is still added so SetMultiplexors keeps it in the lists.
                        multiplexorSignals.Add(signal.MultiplexorSignal);
                    }
                }

                SetMultiplexors(multiplexorSignals);
                multiplexedSignals = null;
                multiplexorSignals = null;
                canSignalColl = null;
            }

            // Clearing a non-empty search runs SearchAvailableItems through the TextSearch setter.
            // Otherwise the search is run directly.
            if (!string.IsNullOrEmpty(textSearch))
            {
                TextSearch = "";
            }
            else
            {
                SearchAvailableItems();
            }

            LogAllChecked = CheckForLogAllChecked();
            // Cleared through the property so commands re-evaluate once the load has finished,
            // even when the file was empty.
            IsBusy = false;
        }

        private bool CanDeleteChannel(object param)
        {
            CanSignal canSignal = param as CanSignal;
            // A null or non-CanSignal parameter cannot be deleted.
            bool canDelete = !IsBusy && canSignal != null;
            // A multiplexor cannot be deleted while any logged signal references it.
            if (canDelete && canSignal.MultiplexorType == MultiplexorType.Multiplexor)
            {
                foreach (Settings.CanSignal signal in Signals.Where(s => s.MultiplexorSignal != null && s.MultiplexorSignal.Equals(canSignal.Signal)))
                {
                    canDelete = false;
                    break;
                }
            }
            return canDelete;
        }

        private bool CanExecuteOk(object param)
        {
            // Ok stays disabled until the edit copy passes its own validation.
            return signalToEdit != null && signalToEdit.IsValid;
        }

        private bool CanLoadDatabase(object param)
        {
            // One load at a time; every load handler clears IsBusy when it finishes.
            return !IsBusy;
        }

        private bool CanLogAllSignals(object param)
        {
            // True when the current source's list has at least one entry LogDataBaseSignal would
            // accept; already-logged entries also pass that check.
            bool ok = false;
            if (SignalsAvailable)
            {
                switch (CanInputSource)
                {
                    case CanInputSourceType.RacelogicModule:
                        KeyValuePair<string, string> dbc = SelectedMelmevoModuleDbcFile;
                        // Needs both a selected module and its loaded database.
                        if (!string.IsNullOrEmpty(dbc.Key) && MelmevoModuleDataBase != null)
                        {
                            foreach (CanDataBaseSignal signal in
                                MelmevoModuleDataBase.Where(s => LogDataBaseSignal.CanExecute(s)))
                            {
                                ok = true;
                                break;
                            }
                        }

                        break;

                    case CanInputSourceType.UserConfigurable:
                        if (CanDataBase != null && CanDataBase.Count > 0)
                        {
                            foreach (CanDataBaseSignal signal in
                                CanDataBase.Where(s => LogDataBaseSignal.CanExecute(s)))
                            {
                                ok = true;
                                break;
                            }
                        }

                        break;

                    case CanInputSourceType.Lidar:
                        if (LidarDataBase != null)
                        {
                            foreach (CanDataBaseSignal signal in
                                LidarDataBase.Where(s => LogDataBaseSignal.CanExecute(s)))
                            {
                                ok = true;
                                break;
                            }
                        }

                        break;

                    case CanInputSourceType.VehicleDatabase:
                        if (VehicleDataBase != null && VehicleDataBase.Signals != null)
                        {
                            foreach (CanDataBaseSignal vehSignal in
                                VehicleDataBase.Signals.Where(s => LogDataBaseSignal.CanExecute(s)))
                            {
                                ok = true;
                                break;
                            }
                        }

                        break;
                }
            }

            return ok;
        }

        private bool CanLogDataBaseSignal(object param)
        {
            CanDataBaseSignal signal = (CanDataBaseSignal)param;
            // Nothing can be logged once the signal limit is reached; with room left and no name
            // clash the result stays true.
            bool ok = SignalsAvailable;
            if (ok && signal != null)
            {
                // A same-named signal blocks logging unless it is the identical signal, or both
                // signals come from the vehicle database.
                foreach (Settings.CanSignal availableSignal in
                    Signals.Where(s => string.Equals(s.Signal.Name, signal.Signal.Name)))
                {
                    // For example, a logged user "Speed" blocks a vehicle-database "Speed" with
                    // other content, while two vehicle-database "Speed" signals may both be
                    // logged.
                    if (availableSignal.Source == CanOrBluetoothSourceType.VehicleDatabase && signal.Source == CanOrBluetoothSourceType.VehicleDatabase)
                    {
                        ok = true;
                    }
                    else
                    {
                        ok = availableSignal.Signal.Equals(signal.Signal);
                    }

                    if (!ok)
                    {
                        break;
                    }
                }
            }

            return ok;
        }

        /// <summary>
        /// Bound to a key press in the search box.
        /// </summary>
        private bool CanSelectAvailableItem(object param)
        {
            // Selecting an item by keyboard only works when the search narrows the list to one
            // signal.
            return AvailableCanDataBaseSignals?.Count == 1;
        }

        private bool CheckForLogAllChecked()
        {
            bool foundChecked = false;
            bool allChecked = true;
            ReadOnlyCollection<CanDataBaseSignal> colToCheck = null;
            // Reads the same list for each source as ExecuteLogAllSignals, so the box and the
            // command agree.
            switch (CanInputSource)
            {
                case CanInputSourceType.RacelogicModule:
                    colToCheck = MelmevoModuleDataBase;
                    break;

                case CanInputSourceType.UserConfigurable:
                    colToCheck = AvailableCanDataBaseSignals;
                    break;

                case CanInputSourceType.Lidar:
                    colToCheck = LidarDataBase;
                    break;

                case CanInputSourceType.VehicleDatabase:
                    if (VehicleDataBase != null && VehicleDataBase.Signals != null)
                    {
                        colToCheck = VehicleDataBase.Signals;
                    }
                    break;
            }
            // The box is checked only when at least one signal is logged and no loggable signal is
            // left unlogged. Signals that cannot be logged are ignored.
            if (colToCheck?.Count > 0)
            {
                // For example, with entries logged, unloggable-but-unlogged and logged, the result
                // is true; one unlogged entry that could be logged makes it false.
                foreach (CanDataBaseSignal signal in colToCheck)
                {
                    if (signal.Log)
                    {
                        foundChecked = true;
                    }
                    else if (LogDataBaseSignal.CanExecute(signal))
                    {
                        allChecked = false;
                        break;
                    }
                }
            }

            return allChecked && foundChecked;
        }

        /// <summary>
        /// Asks up to three separate questions; each Yes changes one setting through its setter,
        /// and No leaves that setting as it is.
        /// </summary>
        private void CheckLidarSettingsOK()
        {
            if (BaudRate != CanBaudRateType.Baud1M)
            {
                // Lidar signals need 1M baud on this bus.
                if (MessageBox.Show(
                    string.Format(Hd2Resources.BaudRateRequired, CanBaudRateType.Baud1M.LocalisedString()) + Environment.NewLine +
                        Hd2Resources.ChangeNowQuery,
                    Hd2Resources.Confirmation, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    BaudRate = CanBaudRateType.Baud1M;
                }
            }

            if (!IsTerminated)
            {
                if (MessageBox.Show(
                    Hd2Resources.TerminationRequired + Environment.NewLine +
                        Hd2Resources.EnableNow,
                    Hd2Resources.Confirmation, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    IsTerminated = true;
                }
            }

            // Passthrough cannot carry lidar signals, so the user is offered the combined mode
            // instead.
            if (Mode == CanModeType.RacelogicOutput)
            {
                if (MessageBox.Show(
                    Hd2Resources.VciModeRequired + Environment.NewLine +
                        Hd2Resources.ChangeNowQuery,
                    Hd2Resources.Confirmation, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Mode = CanModeType.RacelogicAndVci;
                }
            }
        }

        private void ExecuteAddNewChannel(object param)
        {
            // The busy flag keeps the other commands disabled while the new blank signal is added
            // and selected.
            IsBusy = true;
            Signals.Add(new CanSignal(CanOrBluetoothSourceType.User, ""));
            // Selecting the blank signal opens it in the editor; if its edit copy is still invalid
            // when the selection moves, SelectedSignal deletes it.
            SelectedSignal = Signals[Signals.Count - 1] as CanSignal;
            IsBusy = false;
        }

        /// <summary>
        /// An invalid signal is deselected, which makes SelectedSignal delete it; a valid one gets
        /// a fresh clone, dropping the unsaved edits.
        /// </summary>
        private void ExecuteCancel(object param)
        {
            if (!SelectedSignal.IsValid)
            {
                SelectedSignal = null;
            }
            else
            {
                SignalToEdit = (CanSignal)SelectedSignal.Clone();
            }
        }

        private void ExecuteClearAll(object param)
        {
            // Signals are deleted from the end and the loop stops at a driver-info signal. A
            // driver-info signal inserted at index 0 therefore survives.
            while (Signals.Count > 0)
            {
                if (Signals[Signals.Count - 1].Source == CanOrBluetoothSourceType.DriverInfo)
                {
                    break;
                }

                // Execute is called directly, so each deletion also unticks its database entry and
                // prunes the in-use multiplexors.
                DeleteChannel.Execute(Signals[Signals.Count - 1]);
            }
            // Cleared outright because no deleted signal can still use a multiplexor; a kept
            // driver-info signal is not checked.
            MultiplexorSignalsInUse.Clear();
            LogAllChecked = CheckForLogAllChecked();
        }

        private void ExecuteClearSearch(object param)
        {
            TextSearch = "";
        }

        private void ExecuteDeleteChannel(object param)
        {
            IsBusy = true;
            CanSignal canSignal = param as CanSignal;
            // Deleting a multiplexor only removes it from the multiplexor lists. Vehicle-database
            // multiplexors are never removed here.
            if (MultiplexorSignals.Contains(canSignal))
            {
                if (canSignal.Source != CanOrBluetoothSourceType.VehicleDatabase)
                {
                    if (MultiplexorSignalsInUse.Contains(canSignal))
                    {
                        MessageBox.Show(VBoxVideo.Can.Properties.Resources.CannotDeleteMultiplexorThatIsInUse, Hd2Resources.Information);
                    }
                    else
                    {
                        List<Settings.CanSignal> multiplexors = MultiplexorSignals.ToList();
                        multiplexors.Remove(canSignal);
                        SetMultiplexors(multiplexors);
                    }
                }

                RaisePropertyChanged("ShowMultiplexorSignals");
            }
            else
            {
                // After removing the signal, its database entry is found and unticked. Sources are
                // searched in a fixed order and only the first match is unticked.
                Signals.Remove(canSignal);
                CanDataBaseSignal removeItem = null;
                if (CanDataBase != null)
                {
                    foreach (CanDataBaseSignal item in
                        CanDataBase.Where(s => s.Signal.Equals(canSignal.Signal)))
                    {
                        removeItem = item;
                        break;
                    }
                }

                if (removeItem == null && MelmevoModuleDataBase != null)
                {
                    foreach (CanDataBaseSignal item in
                        MelmevoModuleDataBase.Where(s => s.Signal.Equals(canSignal.Signal)))
                    {
                        removeItem = item;
                        break;
                    }
                }

                if (removeItem == null && LidarDataBase != null)
                {
                    foreach (CanDataBaseSignal item in
                        LidarDataBase.Where(s => s.Signal.Equals(canSignal.Signal)))
                    {
                        removeItem = item;
                        break;
                    }
                }

                if (removeItem == null && VehicleDataBase != null && VehicleDataBase.Signals != null)
                {
                    foreach (CanDataBaseSignal item in
                        VehicleDataBase.Signals.Where(s => s.Signal.Equals(canSignal.Signal)))
                    {
                        removeItem = item;
                        break;
                    }
                }

                if (removeItem != null)
                {
                    removeItem.Log = false;
                }
            }

            // Matched by Signal content, so the selection is cleared even when it is a different
            // object with the same signal.
            if (SelectedSignal?.Signal.Equals(canSignal.Signal) ?? false)
            {
                SelectedSignal = null;
            }

            // Deleting a multiplexed signal may leave its multiplexor unused.
            RemoveUnusedMultiplexors();
            // Recomputed because an entry of the current source list may just have been unticked.
            LogAllChecked = CheckForLogAllChecked();
            IsBusy = false;
        }

        private void ExecuteExport(object param)
        {
            // The index only advances when nothing is removed. A deletion shifts the next signal
            // into slot i, so it must be checked in the same slot.
            for (int i = 0; i < Signals.Count;)
            {
                if (!Signals[i].IsValid)
                {
                    DeleteChannel.Execute(Signals[i]);
                }
                else
                {
                    ++i;
                }
            }

            // Nothing is exported when no valid signal is left.
            if (Signals.Count > 0)
            {
                bool containsEncryptedData = false;
                foreach (Settings.CanSignal signal in Signals.Where(s => s.Signal.IsEncrypted || s.Source == CanOrBluetoothSourceType.VehicleDatabase))
                {
                    containsEncryptedData = true;
                    break;
                }

                Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog();
                // Encrypted or vehicle-database content may only be saved as REF, so DBC is not
                // offered in the dialog.
                if (containsEncryptedData)
                {
                    saveDialog.Filter = Racelogic.FileRoutines.Resources.RefFilter;
                }
                else
                {
                    saveDialog.Filter = Racelogic.FileRoutines.Resources.DbcFilter + "|" + Racelogic.FileRoutines.Resources.RefFilter;
                }

                if (saveDialog.ShowDialog().Value)
                {
                    // The file is written on a background task so the UI stays responsive; the
                    // dialog has already closed.
                    Task.Factory.StartNew(() =>
                    {
                        Collection<CanFullSignal> saveSignals = new Collection<CanFullSignal>();
                        // Upper-cased so ".dbc" and ".DBC" both match the switch below.
                        string saveType = Path.GetExtension(saveDialog.FileName).ToUpper();
                        // Even if the user typed another extension, encrypted content is always
                        // written as .REF, and ".REF" is appended to the chosen name. Without
                        // this, encrypted signals could be written to a plain DBC.
                        if (containsEncryptedData && !string.Equals(saveType, ".REF"))
                        {
                            saveType = ".REF";
                            saveDialog.FileName = saveDialog.FileName + ".REF";
                        }

                        for (int index = 0; index < Signals.Count; index++)
                        {
                            // In a DBC export, encrypted and vehicle-database signals are skipped.
                            // In a REF export every valid signal is written.
                            if (string.Equals(saveType, ".REF") ||
                                !(Signals[index].Signal.IsEncrypted || Signals[index].Source == CanOrBluetoothSourceType.VehicleDatabase))
                            {
                                saveSignals.Add(Signals[index].Signal);

                                // A multiplexed signal is useless without its multiplexor, so the
                                // multiplexor is added once, even when it is not itself in
                                // Signals.
                                if (Signals[index].MultiplexorType == MultiplexorType.MultiplexedSignal && !saveSignals.Contains(
                                    Signals[index].MultiplexorSignal.Signal))
                                {
                                    saveSignals.Add(Signals[index].MultiplexorSignal.Signal);
                                }
                            }
                        }

                        // An extension other than .DBC or .REF matches neither case, so nothing is
                        // written.
                        switch (saveType)
                        {
                            case ".DBC":
                                Racelogic.FileRoutines.CanDataBase.SaveDbc(saveSignals, saveDialog.FileName);
                                break;

                            case ".REF":
                                Racelogic.FileRoutines.Win.CanDataBase.SaveRef(saveSignals, saveDialog.FileName, 0, true, Racelogic.FileRoutines.Win.CanDataBase.RefFileVersion.Ref3);
                                break;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Writes every signal of every manufacturer and model in the vehicle database to one DBC
        /// file, not just the logged ones.
        /// </summary>
        private void ExportVehicleCanData(object param)
        {
            Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog { Filter = Racelogic.FileRoutines.Resources.DbcFilter + "|" + Racelogic.FileRoutines.Resources.RefFilter };

            if (saveDialog.ShowDialog().Value)
            {
                Task.Factory.StartNew(() =>
               {
                   Collection<CanFullSignal> saveSignals = new Collection<CanFullSignal>();
                   foreach (Manufacturer man in VehicleDataBase.Data.Manufacturers)
                   {
                       foreach (Model mod in man.Models)
                       {
                           foreach (Racelogic.CanPackage.Signal sig in mod.Signals)
                           {
                               CanFullSignal signal = new CanFullSignal();
                               signal.Copy(sig);

                               // The group starts as manufacturer and model joined by an
                               // underscore, then loses characters DBC names cannot hold: brackets
                               // are removed, and dots, slashes, backslashes and exclamation marks
                               // become underscores.
                               signal.Group = man.Name + "_" + mod.Name;
                               signal.Group = RemoveInvalidXmlCharacters(signal.Group, true);
                               signal.Group = signal.Group.Replace("(", "");
                               signal.Group = signal.Group.Replace(")", "");
                               signal.Group = signal.Group.Replace(".", "_");
                               signal.Group = signal.Group.Replace("/", "_");
                               signal.Group = signal.Group.Replace("\\", "_");
                               signal.Group = signal.Group.Replace("!", "_");
                               // For extended frames, the top bit of the identifier is set in the
                               // group name. For example, extended 0x123 gives
                               // "Make_Model_2147483939" and standard 0x123 gives
                               // "Make_Model_291". This keeps the two frame kinds apart.
                               signal.Group = string.Format("{0}_{1}", signal.Group, signal.IsExtended ? signal.Identifier | 0x80000000 : signal.Identifier);
                               signal.Units = RemoveInvalidXmlCharacters(sig.Units, true);
                               // The DBC signal name comes from the source signal's Type.
                               signal.Name = RemoveInvalidXmlCharacters(sig.Type, true);
                               saveSignals.Add(signal);
                           }
                       }
                   }

                   Racelogic.FileRoutines.CanDataBase.SaveDbc(saveSignals, saveDialog.FileName);
               });
            }
        }

        /// <summary>
        /// The handler is attached before the load starts; CanDataBase_LoadComplete detaches it and
        /// clears IsBusy when the load ends.
        /// </summary>
        private void ExecuteLoadDatabase(object param)
        {
            IsBusy = true;
            Racelogic.FileRoutines.CanDataBase.LoadComplete += CanDataBase_LoadComplete;
            Racelogic.FileRoutines.Win.CanDataBase.Load(Racelogic.FileRoutines.CanDataBase.FileType.CanDbc, string.Empty, false);
        }

        private void ExecuteLogAllSignals(object param)
        {
            // The command parameter must be a boxed bool: true logs every loggable entry, false
            // unlogs them.
            bool check = (bool)param;
            ReadOnlyCollection<CanDataBaseSignal> col = null;
            switch (CanInputSource)
            {
                case CanInputSourceType.RacelogicModule:
                    col = MelmevoModuleDataBase;
                    break;

                case CanInputSourceType.UserConfigurable:
                    col = AvailableCanDataBaseSignals;
                    break;

                case CanInputSourceType.Lidar:
                    col = LidarDataBase;
                    break;

                case CanInputSourceType.VehicleDatabase:
                    if (VehicleDataBase != null && VehicleDataBase.Signals != null)
                    {
                        col = VehicleDataBase.Signals;
                    }
                    break;
            }
            if (col != null)
            {
                // Auto-selection and repeated lidar prompts are turned off for the batch. The
                // lidar checks run at most once per batch.
                AutoSelectSignal = false;
                foreach (CanDataBaseSignal signal in col.Where(s => LogDataBaseSignal.CanExecute(s)))
                {
                    if (check)
                    {
                        if (col == LidarDataBase && !SuppressChangedMessage)
                        {
                            SuppressChangedMessage = true;
                            CheckLidarSettingsOK();
                        }

                        // Log is set before the command runs because ExecuteLogDataBaseSignal
                        // reads it to decide whether to add or remove.
                        signal.Log = true;
                        LogDataBaseSignal.Execute(signal);
                    }
                    else
                    {
                        signal.Log = false;
                        LogDataBaseSignal.Execute(signal);
                    }
                }
                // Both flags are restored after the batch, so single-signal logging prompts and
                // auto-selects again.
                SuppressChangedMessage = false;
                AutoSelectSignal = true;
            }
        }

        /// <summary>
        /// Adds or removes one database entry in Signals according to its Log flag and keeps the
        /// in-use multiplexors and counters in step.
        /// </summary>
        private void ExecuteLogDataBaseSignal(object param)
        {
            CanDataBaseSignal signal = param as CanDataBaseSignal;
            // An incomplete signal (no name, identifier or length) is put right first: MainWindow
            // opens FixSignalWindow on CanDataBaseSignalMessage and sends the fixed signal back in
            // a FixCanSignalMessage. One still incomplete (the user cancelled) is not logged.
            if (signal.Log && !signal.IsSignalValid)
            {
                Messenger.Default.Send(CanDataBaseSignalMessage.Create(signal));
                if (!signal.IsSignalValid)
                {
                    signal.Log = false;
                    return;
                }
            }

            // Sent before the signal is added, so MainWindow sees whether it is the bus's first.
            Messenger.Default.Send(CanSignalLogStateChangedMessage.Create(signal, signal.Log));

            // If the signal is already logged from the same source, it is only selected. Otherwise
            // it is added, and it is only auto-selected when no scene is loading.
            if (signal.Log)
            {
                bool alreadyLogged = false;
                foreach (Settings.CanSignal available in Signals)
                {
                    if (available.Source == signal.Source && available.Signal.Equals(signal.Signal))
                    {
                        SelectedSignal = available as CanSignal;
                        alreadyLogged = true;
                        break;
                    }
                }

                if (!alreadyLogged)
                {
                    // Asked just before adding; while a scene is loading, the new signal is not
                    // selected.
                    IsLoadingSceneRequestMessage request = IsLoadingSceneRequestMessage.Create();
                    Messenger.Default.Send(request);

                    // The logged signal is a new CanSignal built from the database entry's source,
                    // file, signal and multiplexor.
                    Signals.Add(new CanSignal(signal.Source, signal.SourceFile, signal.Signal, signal.MultiplexorSignal));
                    if (AutoSelectSignal && !(request.HasReceivedResponse && request.Response))
                    {
                        SelectedSignal = Signals[Signals.Count - 1] as CanSignal;
                    }

                    if (Signals[Signals.Count - 1].MultiplexorSignal != null)
                    {
                        // The multiplexor is matched by Signal content in the full list and marked
                        // in use once.
                        foreach (Settings.CanSignal multiplexer in MultiplexorSignals.Where(i =>
                            i.Signal.Equals(signal.MultiplexorSignal)))
                        {
                            if (!MultiplexorSignalsInUse.Contains(multiplexer))
                            {
                                MultiplexorSignalsInUse.Add(multiplexer);
                                RaisePropertyChanged("ShowMultiplexorSignals");
                            }
                        }
                    }
                }

                // Lidar prompts are skipped during a log-all batch, which ran them once already.
                if (signal.Source == CanOrBluetoothSourceType.Lidar && !SuppressChangedMessage)
                {
                    CheckLidarSettingsOK();
                }
            }
            else
            {
                CanSignal foundSignal = null;
                // Unlogging removes the first signal equal to this one, whatever its source.
                foreach (Settings.CanSignal available in Signals.Where(s => s.Signal.Equals(signal.Signal)))
                {
                    foundSignal = available as CanSignal;
                    break;
                }

                if (foundSignal != null)
                {
                    Signals.Remove(foundSignal);
                    if (foundSignal == SelectedSignal)
                    {
                        SelectedSignal = null;
                    }

                    foundSignal = null;
                }

                // Removing a multiplexed signal may leave its multiplexor unused.
                RemoveUnusedMultiplexors();
            }

            // The log-all box and both counters change with every log or unlog.
            LogAllChecked = CheckForLogAllChecked();
            RaisePropertyChanged("SignalsAvailable");
            RaisePropertyChanged("SignalsInUse");
        }

        private void ExecuteOk(object param)
        {
            CanSignal selectedSignal = null;
            // Change prompts and collection-change side effects stay off during the swap. They are
            // raised once by the explicit SignalsCollectionChanged call at the end.
            SuppressChangedMessage = true;
            SuppressRaiseOnChange = true;
            // Clone and then Copy so that newSignal holds every edited field, including those
            // Clone may not carry.
            CanSignal newSignal = (CanSignal)SignalToEdit.Clone();
            newSignal.Copy(SignalToEdit);

            // A multiplexor being edited is updated in place. Any other signal is replaced at the
            // same index so that list order and selection position are kept.
            int index;
            // For a multiplexor, index is read but not used afterwards.
            if (MultiplexorSignals.Contains(SelectedSignal))
            {
                index = MultiplexorSignals.IndexOf(SelectedSignal);
                SelectedSignal.Copy(SignalToEdit);
            }
            else
            {
                // For example, editing the third signal gives index 2, and the new signal is
                // inserted back at index 2.
                index = Signals.IndexOf(SelectedSignal);
                // Dependants of the old signal are collected before it is removed from Signals.
                // CanSignalReplacedMessage then lets them rebind to newSignal.
                RequestElementsDependantOnSignalMessage request = new RequestElementsDependantOnSignalMessage(SelectedSignal);
                Messenger.Default.Send(request);
                // These are the signals that use the old signal as their multiplexor. They are
                // repointed to newSignal after the replacement.
                List<CanSignal> multiplexedSignals = new List<CanSignal>(Signals.Where(s => s.MultiplexorSignal != null
                    && s.MultiplexorSignal.Equals(SelectedSignal.Signal)).Select(s => s as CanSignal));
                Signals.RemoveAt(index);
                // A signal turned into a multiplexor is not put back into Signals. It moves into
                // the multiplexor list instead.
                if (newSignal.MultiplexorType != MultiplexorType.Multiplexor)
                {
                    Signals.Insert(index, newSignal);
                    // The editor now points at the object in Signals, so the ClearHasChanged call
                    // after the swap clears that entry's flag.
                    signalToEdit = Signals[index] as CanSignal;
                    if (newSignal.MultiplexorType == MultiplexorType.MultiplexedSignal)
                    {
                        Settings.CanSignal selectedMultiplexor = MultiplexorSignals.FirstOrDefault(m => m.Signal.Equals(newSignal.MultiplexorSignal.Signal));
                        if (selectedMultiplexor != null)
                        {
                            if (!MultiplexorSignalsInUse.Contains(selectedMultiplexor))
                            {
                                MultiplexorSignalsInUse.Add(selectedMultiplexor);
                                RaisePropertyChanged("ShowMultiplexorSignals");
                            }
                        }
                    }
                }
                else
                {
                    List<Settings.CanSignal> newMultiplexorList = new List<Settings.CanSignal>();
                    if (MultiplexorSignals != null)
                    {
                        foreach (Settings.CanSignal multiplexor in MultiplexorSignals)
                        {
                            newMultiplexorList.Add(multiplexor);
                        }
                    }
                    if (!newMultiplexorList.Contains(newSignal))
                    {
                        newMultiplexorList.Add(newSignal);
                    }

                    SetMultiplexors(newMultiplexorList);
                    newMultiplexorList = null;
                }

                // Sent in both cases, so dependants of a signal turned into a multiplexor are also
                // rebound.
                Messenger.Default.Send(new CanSignalReplacedMessage(newSignal, request.DependantElements));
                foreach (CanSignal multiplexed in multiplexedSignals)
                {
                    multiplexed.MultiplexorSignal = newSignal;
                }
            }
            SuppressChangedMessage = false;
            SuppressRaiseOnChange = false;
            // Called with nulls once the suppression flags are reset, so every dependent property
            // is raised once for the whole swap.
            SignalsCollectionChanged(null, null);
            // Cleared before the selection changes, so the unsaved-changes prompt in
            // SelectedSignal does not fire for the saved edit.
            SignalToEdit?.ClearHasChanged();
            // This deliberately clears the selection, because the local selectedSignal is always
            // null here. It runs after SuppressChangedMessage is reset.
            SelectedSignal = selectedSignal;
        }

        /// <summary>
        /// Toggles the only filtered entry and runs the log command, which reads Log to add or
        /// remove it.
        /// </summary>
        private void ExecuteSelectAvailableItem(object param)
        {
            AvailableCanDataBaseSignals[0].Log = !AvailableCanDataBaseSignals[0].Log;
            LogDataBaseSignal.Execute(AvailableCanDataBaseSignals[0]);
        }

        /// <summary>
        /// Handles the lidar DBC load; every entry is tagged as a lidar signal with an empty source
        /// file.
        /// </summary>
        private void LidarDbc_LoadComplete(object sender, Racelogic.FileRoutines.CanDataBase.LoadCompleteEventArgs e)
        {
            Racelogic.FileRoutines.CanDataBase.LoadComplete -= LidarDbc_LoadComplete;
            if (e.CanSignals?.Count > 0)
            {
                List<CanDataBaseSignal> canSignalColl = new List<CanDataBaseSignal>(e.CanSignals.Count);

                foreach (CanFullSignal signal in e.CanSignals)
                {
                    // Lidar signals are always marked encrypted, which forces REF export.
                    signal.IsEncrypted = true;
                    canSignalColl.Add(new CanDataBaseSignal(signal, CanOrBluetoothSourceType.Lidar, ""));
                    // Entries whose signal is already logged from lidar start ticked.
                    foreach (Settings.CanSignal available in Signals.Where(s =>
                        s.Signal.Equals(signal) && s.Source == CanOrBluetoothSourceType.Lidar))
                    {
                        canSignalColl[canSignalColl.Count - 1].Log = true;
                        break;
                    }
                }

                LidarDataBase = new ReadOnlyCollection<CanDataBaseSignal>(canSignalColl);
                RaisePropertyChanged("LidarDataBase");

                canSignalColl = null;
                LogAllChecked = CheckForLogAllChecked();
                // Only a non-empty result clears the busy flag here.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Keeps the driver-info signal as a DriverInfo CanSignal; with several VTM_DriverId
        /// entries the last one wins.
        /// </summary>
        private void SelreDorDriverInfoDataBase_LoadComplete(object sender, Racelogic.FileRoutines.CanDataBase.LoadCompleteEventArgs e)
        {
            Racelogic.FileRoutines.CanDataBase.LoadComplete -= SelreDorDriverInfoDataBase_LoadComplete;
            if (e.CanSignals != null)
            {
                // Only the VTM_DriverId signal is kept. If it is absent, DriverInfoSignal stays
                // unset.
                foreach (CanFullSignal signal in e.CanSignals.Where(s => string.Equals(s.Name, "VTM_DriverId")))
                {
                    // The nested initializer sets IsEncrypted on the object held by Signal, so the
                    // driver-info signal is always exported as REF.
                    DriverInfoSignal = new CanSignal(CanOrBluetoothSourceType.DriverInfo, e.TheFile.Name, signal)
                    {
                        Signal =
                            {
                                IsEncrypted = true
                            }
                    };
                }
            }
        }

        /// <summary>
        /// Handles a module DBC load. Unlike a user DBC, multiplexors stay in MelmevoModuleDataBase
        /// and are not passed to SetMultiplexors.
        /// </summary>
        private void MelmevoModuleDbc_LoadComplete(object sender, Racelogic.FileRoutines.CanDataBase.LoadCompleteEventArgs e)
        {
            Racelogic.FileRoutines.CanDataBase.LoadComplete -= MelmevoModuleDbc_LoadComplete;

            if (e.CanSignals != null && e.CanSignals.Count > 0)
            {
                List<CanDataBaseSignal> canSignalColl = new List<CanDataBaseSignal>(e.CanSignals.Count);
                List<CanDataBaseSignal> multiplexorSignals = new List<CanDataBaseSignal>();
                List<CanDataBaseSignal> multiplexedSignals = new List<CanDataBaseSignal>();

                foreach (CanFullSignal signal in e.CanSignals)
                {
                    // The source name is the file name without its extension. SelectedSignal
                    // matches on this with StartsWith to find the module again.
                    canSignalColl.Add(new CanDataBaseSignal(signal, CanOrBluetoothSourceType.RlModule,
                        Path.GetFileNameWithoutExtension(SelectedMelmevoModuleDbcFile.Value)));
                    if (signal.MultiplexorType == MultiplexorType.Multiplexor)
                    {
                        multiplexorSignals.Add(canSignalColl[canSignalColl.Count - 1]);
                    }
                    else if (signal.MultiplexorType == MultiplexorType.MultiplexedSignal)
                    {
                        multiplexedSignals.Add(canSignalColl[canSignalColl.Count - 1]);
                    }

                    // An entry starts ticked when an equal signal is already logged from any
                    // module.
                    foreach (Settings.CanSignal available in Signals.Where(s =>
                        s.Signal.Equals(signal) && s.Source == CanOrBluetoothSourceType.RlModule))
                    {
                        canSignalColl[canSignalColl.Count - 1].Log = true;
                        break;
                    }
                }

                // Each multiplexed entry is linked to the first multiplexor with the same
                // identifier and frame format, as in the user DBC handler.
                if (multiplexedSignals.Count > 0 && multiplexorSignals.Count > 0)
                {
                    foreach (CanDataBaseSignal multiplexedSignal in multiplexedSignals)
                    {
                        foreach (CanDataBaseSignal multiplexorSignal in multiplexorSignals.Where(m =>
                            m.Signal.Identifier == multiplexedSignal.Signal.Identifier && m.Signal.IsExtended == multiplexedSignal.Signal.IsExtended))
                        {
                            multiplexedSignal.MultiplexorSignal = multiplexorSignal.Signal;
                            break;
                        }
                    }
                }

                MelmevoModuleDataBase = new ReadOnlyCollection<CanDataBaseSignal>(canSignalColl);
                RaisePropertyChanged("MelmevoModuleDataBase");
                multiplexedSignals = null;
                multiplexorSignals = null;
                canSignalColl = null;
                LogAllChecked = CheckForLogAllChecked();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Drops multiplexors from MultiplexorSignalsInUse when no logged signal references them;
        /// MultiplexorSignals itself is untouched.
        /// </summary>
        private void RemoveUnusedMultiplexors()
        {
            bool isInUse = false;
            // The loop walks backwards so that removal does not shift entries still to be checked.
            for (int i = MultiplexorSignalsInUse.Count - 1; i >= 0; i--)
            {
                isInUse = false;
                foreach (Settings.CanSignal signal in Signals)
                {
                    if (signal.MultiplexorSignal != null && MultiplexorSignalsInUse[i].Signal.Equals(signal.MultiplexorSignal.Signal))
                    {
                        isInUse = true;
                        break;
                    }
                }

                if (!isInUse)
                {
                    // Guards the index in case the list was changed while the signals were
                    // scanned.
                    if (i < MultiplexorSignalsInUse.Count)
                    {
                        Settings.CanSignal multiplexor = MultiplexorSignalsInUse[i];
                        MultiplexorSignalsInUse.Remove(multiplexor);
                    }
                }
            }
        }

        private void ReSelectCurrentSignal()
        {
            // Invoke blocks the calling pool thread until the notification has run at Background
            // priority on the UI thread.
            dispatcher.Invoke(new Action(() => { RaisePropertyChanged("SelectedSignal"); }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Each GPS output is reset to its own identifier, 0x301 to 0x305, with the same two flags.
        /// </summary>
        private void ResetGpsCanOutput()
        {
            MelmevoCanOutput0x301.Reset(0x301, false, true);
            MelmevoCanOutput0x302.Reset(0x302, false, true);
            MelmevoCanOutput0x303.Reset(0x303, false, true);
            MelmevoCanOutput0x304.Reset(0x304, false, true);
            MelmevoCanOutput0x305.Reset(0x305, false, true);
        }

        /// <summary>
        /// An empty search keeps every entry, since every string contains the empty string;
        /// otherwise "whe" matches a name "Wheel_FL" or a group "Wheels", case aside.
        /// </summary>
        private void SearchAvailableItems()
        {
            List<CanDataBaseSignal> canSignalColl = new List<CanDataBaseSignal>();
            if (CanDataBase != null)
            {
                string textToSearchFor = TextSearch.ToLower();
                foreach (CanDataBaseSignal signal in CanDataBase.Where(i =>
                    i.Signal.Name.ToLower().Contains(textToSearchFor) || i.Signal.Group.ToLower().Contains(textToSearchFor)))
                {
                    canSignalColl.Add(signal);
                }
            }

            // A new list is published even when CanDataBase is null, so the view shows an empty
            // list.
            AvailableCanDataBaseSignals = new ReadOnlyCollection<CanDataBaseSignal>(canSignalColl);
            RaisePropertyChanged("AvailableCanDataBaseSignals");
        }

        /// <summary>
        /// Multiplexed signals are only offered once a multiplexor exists to refer to.
        /// </summary>
        private void SetAvailableSignalTypes()
        {
            List<MultiplexorType> signalTypes = new List<MultiplexorType>() { MultiplexorType.NotAMultiplexor, MultiplexorType.Multiplexor };
            if (MultiplexorSignals.Count > 0)
            {
                signalTypes.Add(MultiplexorType.MultiplexedSignal);
            }

            AvailableSignalTypes = new ReadOnlyCollection<MultiplexorType>(signalTypes);
            signalTypes = null;
            RaisePropertyChanged("AvailableSignalTypes");
        }

        private void SetProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null)
        {
            // This needs a non-null value. An equal value raises nothing and leaves HasChanged
            // alone.
            if (!value.Equals(property))
            {
                // OnHasChanged sees the property name and the new value as text before the field
                // changes.
                OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, value.ToString()));

                property = value;
                RaisePropertyChanged(propertyName);
                HasChanged = true;
            }
        }

        /// <summary>
        /// Any change to Signals can affect acknowledge, the limits, the counters, the selectable
        /// list, the signal types and the modes, so all are refreshed here.
        /// </summary>
        private void SignalsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!SuppressRaiseOnChange)
            {
                RaisePropertyChanged("BaudRate");
                RaisePropertyChanged("SendAcknowledge");
                RaisePropertyChanged("SendAcknowledgeEnabled");
                RaisePropertyChanged("SignalsAvailable");
                RaisePropertyChanged("SignalsInUse");
                RaisePropertyChanged("SelectableSignals");
                RaisePropertyChanged("Signals");
                SetAvailableSignalTypes();
                GetAvailableModes();
                // Marks the settings changed; Reset detaches this handler while it clears the list
                // so this does not stick.
                HasChanged = true;
            }
        }

        private void VerifyIsNameOk(VerifyIsSignalNameOkRequestMessage message)
        {
            // Vehicle-database signals are allowed to share names with each other.
            bool SignalsBothFromVehicleDatabase(Settings.CanSignal signal0, Settings.CanSignal signal1)
            {
                return signal0.Source == CanOrBluetoothSourceType.VehicleDatabase
                    && signal1.Source == CanOrBluetoothSourceType.VehicleDatabase;
            }
            // Exactly one reply is sent per request: false with a message on the first clash,
            // otherwise true with an empty message.
            bool response = true;
            // Names clash when they match exactly or after spaces become underscores. For example,
            // "Wheel Speed" clashes with "Wheel_Speed".
            foreach (Settings.CanSignal signal in Signals.Where(c => c != message.SignalReference &&
                (string.Equals(c.Signal.Name, message.Name) || string.Equals(c.Signal.Name.Replace(' ', '_'), message.Name.Replace(' ', '_')))))
            {
                response = false;
                // For the edit copy, a clash with its own original is allowed, and same-named
                // vehicle-database signals may coexist.
                if (message.SignalReference.Equals(SignalToEdit))
                {
                    if (signal.Equals(SelectedSignal))
                    {
                        response = true;
                    }
                    else if (message.SignalReference is CanSignal toEdit)
                    {
                        response = SignalsBothFromVehicleDatabase(toEdit, signal);
                    }
                }
                else if (message.SignalReference is CanSignal outputCan)
                {
                    // Other callers may share a name only between distinct vehicle-database
                    // signals.
                    response = SignalsBothFromVehicleDatabase(outputCan, signal) && !outputCan.Signal.Equals(signal.Signal);
                }

                if (!response)
                {
                    message.Reply(new[] { (response, Hd2Resources.ValueAlreadyUsedByCanChannel) });
                    break;
                }
            }

            if (response)
            {
                message.Reply(new[] { (response, string.Empty) });
            }
        }

        /// <summary>
        /// Every bus receives the message, so the bus name picks out the one it is meant for.
        /// </summary>
        private void UpdateText(UpdateCanBusTextMessage message)
        {
            // Only this bus's text is taken; the baud-rate warning is the only text property.
            if (string.Equals(message.BusName, BusName) && string.Equals(message.PropertyName, nameof(BaudRateWarningMessage)))
            {
                BaudRateWarningMessage = message.Value;
            }
        }

        /// <summary>
        /// Replies only on a clash; no reply means the name is accepted. Names are compared
        /// exactly, without the underscore rule of VerifyIsNameOk.
        /// </summary>
        private void ValidateSignalNameProperty(ValidateSignalNamePropertyMessage message)
        {
            if (SelectedSignal != null && !string.IsNullOrEmpty(SelectedSignal.Name))
            {
                foreach (Settings.CanSignal signal in Signals.Where(c => c != SelectedSignal && string.Equals(c.Name, message.Name)))
                {
                    message.Reply(Hd2Resources.ValueAlreadyUsedByCanChannel);
                    break;
                }
            }
        }
        #endregion --> Private Methods

        #region Has Changed
        /// <summary>
        /// Parsed from the same constant on every read, so every instance reports the same
        /// identifier.
        /// </summary>
        public Guid HasChangedIdentifier
        {
            get
            {
                return Guid.Parse("{1CE88873-25DC-42CA-B3C0-F156282F34A9}");
            }
        }
        /// <summary>
        /// Raised only by SetProperty, so collection changes and direct field writes do not fire
        /// it.
        /// </summary>
        public event EventHandler<HasChangedEventArgs> OnHasChanged;
        #endregion
    }
}
