using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Utilities;
using Racelogic.Utilities.Win;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Logging Settings
    ///</summary>
    public class LoggingSettings : BasePropertyChanged, ILoggingSettings, ICyclicLogging, IRecipient<ProductTypeChangedMessage>
    {
        #region Public Constants

        /// <summary>
        /// Minimum Stop Log Delay.
        /// </summary>
        public static int MinimumStopLogDelay => 0;

        /// <summary>
        /// Maximum Stop Log Delay.
        /// </summary>
        public static int MaximumStopLogDelay => 10000;

        /// <summary>
        /// Minimum Log Speed in Kph.
        /// </summary>
        public static int ActualMinimumLogSpeedKph = 2;

        /// <summary>
        /// Maximum Log Speed in Kph.
        /// </summary>
        public static int ActualMaximumLogSpeedKph = 999;
        #endregion

        #region Private Constants
        /// <summary>
        /// Fixed at construction; together with the selected product this decides
        /// AllowDriverNameFromCanInFileName.
        /// </summary>
        private readonly bool CanAllowDriverNameFromCanInFileName;

        private readonly bool CanAllowHardwareLogging;

        /// <summary>
        /// Default Freespace Minimum that is used on Channel 'ch_freespace'.
        /// </summary>
        private const int DefaultFreespaceMinimum = 100 * 1024 * 1024; // 100MB -> Bytes.

        /// <summary>
        /// Default Freespace Warning that is used on Channel 'ch_freespace'.
        /// </summary>
        private const int DefaultFreespaceWarning = 250 * 1024 * 1024; // 250MB -> Bytes.

        /// <summary>
        /// Default Prebuffer Period in Seconds.
        /// </summary>
        private const int DefaultPrebufferPeriodSeconds = 10;

        /// <summary>
        /// Default Stop Log Delay.
        /// </summary>
        private const int DefaultStopLogDelay = 10;

        /// <summary>
        /// Default SatsLost delay in seconds.
        /// </summary>
        private const uint DefaultSatsLostDelaySeconds = 3;
        #endregion

        #region Instance Variables
        /// <summary>
        /// The Cyclic Logging Settings
        /// </summary>
        private CyclicLoggingSettings cyclicLogging;

        private bool CanAllowCyclicLogging;


        /// <summary>
        /// The Base File Name Instance Variable
        ///</summary>
        private string baseFileName = "VBOX";

        /// <summary>
        /// The Disable Instance Variable
        ///</summary>
        private bool disable;

        /// <summary>
        /// The Format Separator Instance Variable
        ///</summary>
        private string formatSeparator = "";

        /// <summary>
        /// The Current Date Format Instance Variable
        ///</summary>
        private TimeStampDateFormat currentDateFormat;

        /// <summary>
        /// The Current Time Format Instance Variable
        ///</summary>
        private TimeStampTimeFormat currentTimeFormat;

        /// <summary>
        /// The Disable Manual Override Instance Variable
        ///</summary>
        private bool disableManualOverride;

        /// <summary>
        /// The Enable Barcode Scanner Instance Variable
        ///</summary>
        private bool enableBarcodeScanner;

        /// <summary>
        /// The Hardware Computed Channels Instance Variable
        /// </summary>
        private HardwareLogFlags hardwareLog;

        /// <summary>
        /// The has changed.
        /// </summary>
        private bool hasChanged;

        /// <summary>
        /// The Freespace Minimum Instance Variable
        ///</summary>
        private int freespaceMinimum = DefaultFreespaceMinimum;

        /// <summary>
        /// The Freespace Warning Instance Variable
        ///</summary>
        private int freespaceWarning = DefaultFreespaceWarning;

        /// <summary>
        /// The Include Serial Number Instance Variable
        ///</summary>
        private bool includeSerialNumber;

        /// <summary>
        /// The Include Time Stamp Instance Variable
        ///</summary>
        private bool includeTimeStamp;

        /// <summary>
        /// The Is Daylight Saving Time Instance Variable
        ///</summary>
        private bool isDaylightSavingTime;

        /// <summary>
        /// The Log To Instance Variable
        ///</summary>
        private LogToType logTo;

        /// <summary>
        /// The Is Warning Beep Enabled Instance Variable
        ///</summary>
        private bool isWarningBeepEnabled = true;

        /// <summary>
        /// The Mode Instance Variable
        ///</summary>
        private LogModeType mode;

        /// <summary>
        /// The Prebuffer Period Instance Variable   
        ///</summary>
        private int prebufferPeriodSeconds = DefaultPrebufferPeriodSeconds;

        /// <summary>
        /// The SatsLost Delay Enabled Instance Variable
        ///</summary>
        private bool satsLostDelayEnabled;

        /// <summary>
        /// The SatsLost Delay In Seconds
        ///</summary>
        private uint satsLostDelaySeconds = DefaultSatsLostDelaySeconds;

        /// <summary>
        /// The Stop Log Delay Instance Variable
        ///</summary>
        private int stopLogDelay = DefaultStopLogDelay;

        /// <summary>
        /// The TimeZone Instance Variable
        ///</summary>
        private TimeZoneInfo timeZone;

        /// <summary>
        /// The Time stamp format Instance Variable
        ///</summary>
        private TimeStampFormat timeStampFormat;

        /// <summary>
        /// The Use Device Info From Can File Name Instance Variable
        /// </summary>
        private bool useDriverInfoFromCan;

        /// <summary>
        /// Minimum prebuffer period for HD1
        /// </summary>
        private const int Hd1PreBufferPeriodMinimum = 5;
        /// <summary>
        /// Minimum prebuffer period for HD2
        /// </summary>
        private const int Hd2PreBufferPeriodMinimum = 0;

        /// <summary>
        /// The minimum log speed.
        /// </summary>
        private SpeedWithHysteresis minimumLogSpeed = new SpeedWithHysteresis(5, 1);
        #endregion

        #region Auto Setter Helper Instance Variables

        /// <summary>
        /// Indicate if we should send a changed message.
        /// </summary>
        private bool SuppressChangedMessage;
        #endregion
        #region Public Events

        /// <summary>
        /// On Has Changed Event Handler
        /// </summary>
        public event EventHandler<HasChangedEventArgs> OnHasChanged;

        #endregion
        #region Constructor

        /// <summary>
        /// Initialises a new instance of the LoggingSettings class.
        /// </summary>
        /// <param name="isEditable">If the settings are editable or not.</param>
        /// <param name="isInDesignMode">Indicate whether this object is created inside a WPF control in design mode.</param>
        /// <param name="allowDriverNameFromCanInFileName">Allow vbo filenames to be populated by driver names from attached CAN devices.</param>
        /// <param name="allowCyclicLogging">Do the settings support cyclic logging</param>
        /// <param name="allowHardwareLogging">Can the hardware options be logged.</param>
        public LoggingSettings(bool isEditable, bool isInDesignMode = false, bool allowDriverNameFromCanInFileName = false, bool allowCyclicLogging = false, bool allowHardwareLogging = false)
        {
            // In design mode nothing is created, so Graphics, TimeZones and the defaults are left
            // unset.
            if (!isInDesignMode)
            {
                IsEditable = isEditable;
                TimeZones = TimeZoneInfo.GetSystemTimeZones();
                // Graphics must exist before Reset, which calls Graphics.Reset and reads
                // Graphics.HasChanged.
                Graphics = new GraphicsSettings();
                CanAllowDriverNameFromCanInFileName = allowDriverNameFromCanInFileName;
                CanAllowCyclicLogging = allowCyclicLogging;
                // The field is filled even when cyclic logging is not allowed; the getter hides it
                // instead.
                CyclicLogging = new CyclicLoggingSettings();
                CanAllowHardwareLogging = allowHardwareLogging;
                // Reset runs before registration, so no product change message can arrive while
                // the defaults are half applied.
                Reset();
                WeakReferenceMessenger.Default.RegisterAll(this);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets The AbsoluteFreespaceMinimum Property
        /// </summary>
        public int AbsoluteFreespaceMinimum
        {
            get
            {
                return DefaultFreespaceMinimum;
            }
        }

        /// <summary>
        /// Gets The AbsoluteFreespaceWarning Property
        /// </summary>
        public int AbsoluteFreespaceWarning
        {
            get
            {
                // The warning threshold never falls below the minimum; a 300 MB minimum raises it
                // from 250 MB to 300 MB.
                return Math.Max(DefaultFreespaceWarning, FreespaceMinimum);
            }
        }

        /// <summary>
        /// Gets Or Sets The AdvancedLogging Property
        /// </summary>
        public virtual IAdvancedLogging AdvancedLogging { get; set; }

        /// <summary>
        /// Gets a value indicating whether The AllowDriverNameFromCanInFileName Property
        ///</summary>
        public bool AllowDriverNameFromCanInFileName => SelectedProduct != ProductType.HD1 && CanAllowDriverNameFromCanInFileName;

        /// <summary>
        /// Gets a value indicating whether The AllowHardwareLogging Property
        ///</summary>
        public bool AllowHardwareLogging => SelectedProduct != ProductType.HD1 && CanAllowHardwareLogging;
        /// <summary>
        /// Gets the AvailableModes Property
        ///</summary>
        public ReadOnlyCollection<LogModeType> AvailableModes { get; private set; }

        /// <summary>
        /// Gets the AvailableDateFormats Property
        /// </summary>
        public ReadOnlyCollection<string> AvailableDateFormats { get; private set; }

        /// <summary>
        /// Gets The AvailableTimeFormats Property
        /// </summary>
        public ReadOnlyCollection<string> AvailableTimeFormats { get; private set; }

        /// <summary>
        /// Gets or sets The BaseFileName Property
        ///</summary>
        public string BaseFileName
        {
            get { return baseFileName; }
            set { SetProperty(ref baseFileName, value); }
        }

        /// <summary>
        /// Gets or sets The CurrentDateFormat Property
        /// </summary>
        public TimeStampDateFormat CurrentDateFormat
        {
            get { return currentDateFormat; }
            set { SetProperty(ref currentDateFormat, value); }
        }

        /// <summary>
        /// Gets or sets The CurrentTimeFormat Property
        /// </summary>
        public TimeStampTimeFormat CurrentTimeFormat
        {
            get { return currentTimeFormat; }
            set { SetProperty(ref currentTimeFormat, value); }
        }
        /// <summary>
        /// Gets or sets The CyclicLogging Property
        ///</summary>
        public CyclicLoggingSettings CyclicLogging
        {
            get
            {
                // Null both for HD1 and when cyclic logging was not allowed; every caller must
                // check for null.
                if (SelectedProduct == ProductType.HD1 || !CanAllowCyclicLogging)
                {
                    return null;
                }
                return cyclicLogging;
            }
            set
            {
                cyclicLogging = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether The DisableDataLogging Property
        ///</summary>
        public bool DisableDataLogging
        {
            get { return disable; }
            set { SetProperty(ref disable, value); }
        }

        /// <summary>
        /// Gets a value indicating whether The Disable Manual Override Property
        ///</summary>
        public bool DisableManualOverride
        {
            get { return disableManualOverride; }
            set { SetProperty(ref disableManualOverride, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether The Enable Barcode Scanner Property
        ///</summary>
        public bool EnableBarcodeScanner
        {
            get { return enableBarcodeScanner; }
            set
            {
                SetProperty(ref enableBarcodeScanner, value);
                // The dependent flag IsIncludeTimeStampEnabled reads this value, so it is notified
                // as well.
                RaisePropertyChanged("IsIncludeTimeStampEnabled");
            }
        }

        /// <summary>
        /// Gets or sets The Format Separator Property
        ///</summary>
        public string FormatSeparator
        {
            get { return formatSeparator; }
            set { SetProperty(ref formatSeparator, value); }
        }

        /// <summary>
        /// Gets or sets The FreespaceMinimum Property
        ///</summary>
        public int FreespaceMinimum
        {
            // A read-only instance always reports the defaults, whatever value was stored.
            get { return IsEditable ? freespaceMinimum : DefaultFreespaceMinimum; }
            set
            {
                SetProperty(ref freespaceMinimum, value);
                // AbsoluteFreespaceWarning depends on this minimum, so its notification is raised
                // as well.
                RaisePropertyChanged("AbsoluteFreespaceWarning");
            }
        }

        /// <summary>
        /// Gets or sets The FreespaceWarning Property
        ///</summary>
        public int FreespaceWarning
        {
            get { return IsEditable ? freespaceWarning : DefaultFreespaceWarning; }
            set { SetProperty(ref freespaceWarning, value); }
        }

        /// <summary>
        /// Gets the graphics settings
        /// </summary>
        public GraphicsSettings Graphics { get; private set; }

        /// <summary>
        /// Gets or sets The hardware log.
        /// </summary>
        public HardwareLogFlags HardwareLog
        {
            get { return hardwareLog; }
            set { SetProperty(ref hardwareLog, value); }
        }

        /// <summary>
        /// Gets a value indicating whether The HasChanged Property
        ///</summary> 
        public virtual bool HasChanged
        {
            get
            {
                // The object counts as changed if it or any child settings object is dirty; a null
                // child counts as unchanged.
                if (!hasChanged && !Graphics.HasChanged && !(CyclicLogging?.HasChanged == true) && !(AdvancedLogging?.HasChanged == true))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            protected set
            {
                hasChanged = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether The IncludeSerialNumber Property
        ///</summary>
        public bool IncludeSerialNumber
        {
            get { return includeSerialNumber; }
            set { SetProperty(ref includeSerialNumber, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether The IncludeTimeStamp Property
        ///</summary>
        public bool IncludeTimeStamp
        {
            get { return includeTimeStamp; }
            set
            {
                SetProperty(ref includeTimeStamp, value);
                // The barcode option is only enabled while no timestamp is included, so its
                // notification is raised here too.
                RaisePropertyChanged("IsEnableBarcodeScannerEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether The IsDaylightSavingTime Property
        ///</summary>
        public bool IsDaylightSavingTime
        {
            get { return isDaylightSavingTime; }
            set { SetProperty(ref isDaylightSavingTime, value); }
        }

        /// <summary>
        /// Gets a value indicating whether or not the LoggingSettings object has been created inside an editable control or not.
        /// </summary>
        public bool IsEditable { get; private set; }

        /// <summary>
        /// Gets a value indicating whether The IsEnableBarcodeScannerEnabled Property
        ///</summary>
        public bool IsEnableBarcodeScannerEnabled => !IncludeTimeStamp;

        /// <summary>
        /// Gets a value indicating whether The IsIncludeTimeStampEnabled Property
        ///</summary>
        public bool IsIncludeTimeStampEnabled => !EnableBarcodeScanner;

        /// <summary>
        /// Gets or sets a value indicating whether The IsWarningBeepEnabled Property
        ///</summary>
        public bool IsWarningBeepEnabled
        {
            get { return isWarningBeepEnabled; }
            set { SetProperty(ref isWarningBeepEnabled, value); }
        }

        /// <summary>
        /// Gets or sets The LogTo Property
        ///</summary>
        public LogToType LogTo
        {
            get { return logTo; }
            set { SetProperty(ref logTo, value); }
        }

        /// <summary>
        /// Gets or sets The minimum log speed settings.
        /// </summary>
        public SpeedWithHysteresis MinimumLogSpeed
        {
            get { return minimumLogSpeed; }
            set { SetProperty(ref minimumLogSpeed, value); }
        }

        /// <summary>
        /// Gets or sets The Mode Property
        ///</summary>
        public LogModeType Mode
        {
            get { return mode; }
            set
            {
                SetProperty(ref mode, value);
                // Choosing a mode, even the current one, always resets the manual override.
                DisableManualOverride = false;
            }
        }

        /// <summary>
        /// Gets the minimum prebuffer period.
        /// </summary>
        public int PreBufferPeriodMinimum => SelectedProduct == ProductType.HD1 ? Hd1PreBufferPeriodMinimum : Hd2PreBufferPeriodMinimum;

        /// <summary>
        /// Gets the maximum prebuffer period.
        /// </summary>
        public int PreBufferPeriodMaximum => 30;

        /// <summary>
        /// Gets or sets The PrebufferPeriodSeconds Property
        ///</summary>
        public int PrebufferPeriodSeconds
        {
            get { return prebufferPeriodSeconds; }
            set { SetProperty(ref prebufferPeriodSeconds, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether The SatsLostDelayEnabled Property
        ///</summary>
        public bool SatsLostDelayEnabled
        {
            // The getter always returns false, so the stored flag is never read.
            get => false;
            set { SetProperty(ref satsLostDelayEnabled, value); }
        }

        /// <summary>
        /// Gets or sets The SatsLostDelaySeconds Property
        ///</summary>
        public uint SatsLostDelaySeconds
        {
            get { return satsLostDelaySeconds; }
            set { SetProperty(ref satsLostDelaySeconds, value); }
        }

        /// <summary>
        /// Gets or sets The StopLogDelay Property
        ///</summary>
        public int StopLogDelay
        {
            get { return stopLogDelay; }
            set { SetProperty(ref stopLogDelay, value); }
        }

        /// <summary>
        /// Gets or sets The TimeZone Property
        ///</summary>
        public TimeZoneInfo TimeZone
        {
            get { return timeZone; }
            set
            {
                // The first assignment sets the field directly, so it raises no change event and
                // does not mark the settings dirty.
                if (timeZone == null)
                {
                    timeZone = value;
                    // The daylight saving flag follows the zone at the current time.
                    isDaylightSavingTime = TimeZone.IsDaylightSavingTime(DateTime.Now);
                }
                else
                {
                    SetProperty(ref timeZone, value);
                    IsDaylightSavingTime = TimeZone.IsDaylightSavingTime(DateTime.Now);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether The TimeZones Property
        ///</summary>
        public ReadOnlyCollection<TimeZoneInfo> TimeZones { get; private set; }

        /// <summary>
        /// Gets or sets The TimeStampFormat Property
        ///</summary>
        public TimeStampFormat TimeStampFormat
        {
            get { return timeStampFormat; }
            set { SetProperty(ref timeStampFormat, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether The Use Device Info From Can File Name Property
        /// </summary>
        public bool IncludeDriverInfoFromCan
        {
            // The stored choice only counts while the product allows driver names from CAN.
            get { return AllowDriverNameFromCanInFileName && useDriverInfoFromCan; }
            set { SetProperty(ref useDriverInfoFromCan, value); }
        }
        #endregion

        private ProductType SelectedProduct
        {
            get
            {
                // Each read sends a request to the messenger and returns whatever a recipient has
                // placed in the response.
                var requestProduct = RequestProductMessage.Create();
                WeakReferenceMessenger.Default.Send(requestProduct);
                return requestProduct.Response;
            }
        }

        #region Methods

        /// <summary>
        /// Clear the HasChanged Flag 
        /// </summary>
        public virtual void ClearHasChanged()
        {
            // Children are cleared as well, since HasChanged also reports their state.
            HasChanged = false;
            Graphics.ClearHasChanged();
            CyclicLogging?.ClearHasChanged();
            AdvancedLogging?.ClearHasChanged();
        }

        /// <summary>
        /// Checks if it is OK to save using an Logging Settings.
        /// </summary>
        /// <param name="result">True if something was amended.</param>
        /// <param name="error">The error message to display if value is not OK.</param> 
        public virtual void IsOkToSave(ref bool result, ref StringBuilder error)
        {
        }

        /// <summary>
        /// Reset the Logging Settings to Default.
        /// </summary>
        public virtual void Reset()
        {
            BaseFileName = "VBOX";
            FormatSeparator = "";
            EnableBarcodeScanner = false;
            DisableDataLogging = false;
            DisableManualOverride = false;
            FreespaceMinimum = DefaultFreespaceMinimum;
            FreespaceWarning = DefaultFreespaceWarning;
            HardwareLog = HardwareLogFlags.None;
            IncludeSerialNumber = false;
            IncludeTimeStamp = false;
            LogTo = LogToType.SdCard;
            // MinimumLogSpeed is changed in place, so it raises no property change and does not
            // mark the settings dirty; the default is 15 with hysteresis 1, while the field starts
            // at 5.
            MinimumLogSpeed.Initialise(15, 1);
            PrebufferPeriodSeconds = DefaultPrebufferPeriodSeconds;
            StopLogDelay = DefaultStopLogDelay;
            // The first Reset sets the zone without marking anything dirty; later calls go through
            // SetProperty.
            TimeZone = TimeZoneInfo.Local;
            IsDaylightSavingTime = timeZone.IsDaylightSavingTime(DateTime.Now);
            IsWarningBeepEnabled = true;
            // Format lists are rebuilt before Mode is set, so the mode is chosen from the current
            // list.
            GetDateTimeFormats();
            GetAvailableModes();
            Mode = LogModeType.OnlyWhenMoving;
            SatsLostDelayEnabled = false;
            SatsLostDelaySeconds = DefaultSatsLostDelaySeconds;
            IncludeDriverInfoFromCan = false;
            Graphics.Reset();
            CyclicLogging?.Reset();
            AdvancedLogging?.Reset();
            // Cleared last because every setter above marks the settings dirty.
            ClearHasChanged();
        }

        /// <summary>
        /// Languague Has Changed
        /// </summary>
        public virtual void LanguageChanged()
        {
        }

        /// <summary>
        /// Subscribe to a <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="eventHandler">The handler.</param>
        public void SubscribeToPropertyChanged(PropertyChangedEventHandler eventHandler)
        {
            PropertyChanged += eventHandler;
        }

        /// <summary>
        /// Get default Date Format from the saved locale information.
        /// </summary>
        protected void GetDateTimeFormats()
        {
            TimeStampFormat = TimeStampFormat.TimeAndDate;
            CurrentDateFormat = TimeStampDateFormat.YearMonthDay;
            CurrentTimeFormat = TimeStampTimeFormat.HourMinuteSecond;
        }

        /// <summary>
        /// Generic Property Setter method.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="property">Instance variable of the property.</param>
        /// <param name="value">Value to set it to.</param>
        /// <param name="propertyName">The name of the property that is being set.</param>
        protected void SetProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values are ignored; null values would throw.
            if (!value.Equals(property))
            {
                // Only the change event is suppressed; PropertyChanged and HasChanged still fire.
                if (!SuppressChangedMessage)
                {
                    OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, property.ToString()));
                }
                property = value;
                RaisePropertyChanged(propertyName);
                HasChanged = true;
            }
        }

        /// <summary>
        /// Gets the available modes based on the hardware.
        /// </summary>
        private void GetAvailableModes()
        {
            List<LogModeType> modeList =
                new List<LogModeType> { LogModeType.OnlyWhenMoving, LogModeType.Continuous, LogModeType.Manual, LogModeType.Advanced };

            AvailableModes = new ReadOnlyCollection<LogModeType>(modeList);
            RaisePropertyChanged(nameof(AvailableModes));
        }
        #endregion

        /// <inheritdoc />
        public void Receive(ProductTypeChangedMessage message)
        {
            // A product change always sends logging back to the SD card.
            LogTo = LogToType.SdCard;
            RaisePropertyChanged(nameof(AllowHardwareLogging));
            RaisePropertyChanged(nameof(AllowDriverNameFromCanInFileName));
            // These values depend on SelectedProduct, so their bindings are notified again.
            RaisePropertyChanged(nameof(CyclicLogging));
        }

        /// <inheritdoc/>
        public Guid HasChangedIdentifier => Guid.Parse("{67EC137D-EC0D-4FC3-B697-436C8040533C}");

        /// <inheritdoc/>
        public void UndoChanges(XmlReader reader)
        {
            throw new NotImplementedException();
        }
    }
}
