/*
 * Holds controller settings: tank periods for idle, logging and sync, VBOX Sigma auto-detection,
 * and whether the data source is FIA CAN or GNSS. When IsEditable is false the tank getters return
 * defaults, and when the data source is not editable VBoxSource always reads GNSS. EnableFiaCan
 * and AutoDetectVboxSigma are kept mutually exclusive: turning either on turns the other off, and
 * both re-raise VBoxSource. SetProperty raises OnHasChanged and PropertyChanged on a real change
 * but never sets HasChanged, and nothing in this class sets that flag to true.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Core;
using Racelogic.Utilities.Win;
using Racelogic.DataSource;
using Racelogic.CanGateway;
using Racelogic.CanPackage;
using ZenveTec.Settings.Messages;

namespace ZenveTec.Settings
{
    using System;

    public class VbControllerSettings : BasePropertyChanged
    {
        private const int DefaultTankPeriodIdle = 15000;
        private const int DefaultTankPeriodLog = 3000;
        private bool hasChanged;
        private int tankPeriodSync;
        private bool tankPeriodSyncAuto;
        private bool enableFiaCan;
        private int tankPeriodIdle = DefaultTankPeriodIdle;
        private int tankPeriodLog = DefaultTankPeriodLog;
        private bool autoDetectVboxSigma = true;

        public VbControllerSettings(bool isEditable, bool isFiaDataSourceAllowed, bool isVboxCanDataSourceAllowed, bool canDisableVboxSigmaAutoDetect)
        {
            IsEditable = isEditable;
            // The data source is editable if either source is allowed. For example, FIA false and
            // VBOX CAN true gives true.
            IsDataSourceEditable = isFiaDataSourceAllowed | isVboxCanDataSourceAllowed;
            IsFiaDataSourceAllowed = isFiaDataSourceAllowed;
            IsVboxCanDataSourceAllowed = isVboxCanDataSourceAllowed;
            // Both constructors set this true, so the AutoDetectVboxSigma getter returns the
            // stored field.
            CanDisableVBoxSigmaAutoDetect = true;
        }

        public VbControllerSettings(bool isEditable, bool isDataSourceEditable, bool canDisableVboxSigmaAutoDetect)
        {
            IsEditable = isEditable;
            IsDataSourceEditable = isDataSourceEditable;
            // This overload ties FIA permission to data-source editability and never allows VBOX
            // CAN.
            IsFiaDataSourceAllowed = isDataSourceEditable;
            IsVboxCanDataSourceAllowed = false;
            CanDisableVBoxSigmaAutoDetect = true;
        }

        public bool IsDataSourceEditable { get; private set; }
        public bool IsFiaDataSourceAllowed { get; private set; }
        public bool IsVboxCanDataSourceAllowed { get; private set; }

        public bool IsEditable { get; set; }

        public bool CanDisableVBoxSigmaAutoDetect { get; private set; }

        public bool AutoDetectVboxSigma
        {
            get
            {
                // When auto-detect cannot be disabled, it reads as on whatever is stored.
                if (!CanDisableVBoxSigmaAutoDetect)
                {
                    return true;
                }

                return autoDetectVboxSigma;
            }
            set
            {
                SetProperty(ref autoDetectVboxSigma, value);
                // Turning auto-detect on switches FIA CAN off. Only a true value reaches across,
                // so the two setters never call each other in a loop.
                if (value)
                {
                    EnableFiaCan = false;
                }

                RaisePropertyChanged("VBoxSource");
            }
        }

        public int TankPeriodIdle
        {
            get { return !IsEditable ? DefaultTankPeriodIdle : tankPeriodIdle; }
            set { SetProperty(ref tankPeriodIdle, value); }
        }

        public int TankPeriodLog
        {
            get { return !IsEditable ? DefaultTankPeriodLog : tankPeriodLog; }
            set { SetProperty(ref tankPeriodLog, value); }
        }

        public int TankPeriodSync
        {
            // When not editable, the sync period reads DefaultTankPeriodLog (3000), the same
            // default as the log period.
            get { return !IsEditable ? DefaultTankPeriodLog : tankPeriodSync; }
            set { SetProperty(ref tankPeriodSync, value); }
        }

        public bool TankPeriodSyncAuto
        {
            // When not editable, automatic sync reads as on.
            get { return !IsEditable ? true : tankPeriodSyncAuto; }
            set { SetProperty(ref tankPeriodSyncAuto, value); }
        }

        public VboxSourceType VBoxSource
        {
            get
            {
                if (!IsDataSourceEditable)
                {
                    return VboxSourceType.GNSS;
                }

                // Example: with an editable source and FIA CAN on, this reads Fia. With a
                // non-editable source it reads GNSS, whatever the stored flag.
                return EnableFiaCan ? VboxSourceType.Fia : VboxSourceType.GNSS;
            }
            set
            {
                // Any value except Fia, including GNSS, switches FIA CAN off.
                switch (value)
                {
                    case VboxSourceType.Fia:
                        EnableFiaCan = true;
                        break;
                    default:
                        EnableFiaCan = false;
                        break;
                }

                RaisePropertyChanged("VBoxSource");
                RaisePropertyChanged("EnableFiaCan");
            }
        }

        public bool EnableFiaCan
        {
            get => enableFiaCan;
            set
            {
                SetProperty(ref enableFiaCan, value);
                // Turning FIA CAN on switches auto-detect off. Turning it off leaves auto-detect
                // unchanged.
                if (value)
                {
                    AutoDetectVboxSigma = false;
                }

                RaisePropertyChanged("VBoxSource");
            }
        }

        internal bool HasChanged
        {
            get { return hasChanged; }
            set { hasChanged = value; }
        }

        public void ClearHasChanged()
        {
            HasChanged = false;
        }

        /// <summary>
        /// Both IsOkToSave overloads are empty here and leave result and error as passed in.
        /// Derived classes can override them.
        /// </summary>
        public virtual void IsOkToSave(IBluetoothSettings bluetooth, SerialSettings serial, bool obdSignalsInUse, CanBaudRateType baudRate, ref bool result, ref StringBuilder error)
        {
        }

        public virtual void IsOkToSave(IBluetoothSettings bluetooth, SerialSettings serial, bool obdSignalsInUse, CanBaudRateType baudRate, bool isCanAcknowledgeChecked, bool isCanTerminationChecked, ref bool result, ref StringBuilder error)
        {
        }

        public void Reset()
        {
            // FIA CAN is switched off first. If auto-detect is then turned on, that setter would
            // also turn FIA CAN off.
            EnableFiaCan = false;

            var productMessage = RequestProductMessage.Create();
            WeakReferenceMessenger.Default.Send(productMessage);
            var product = productMessage.Response;
            // The product comes from a messenger request. Auto-detect is on only for HD2; every
            // other product turns it off.
            AutoDetectVboxSigma = product == ProductType.HD2;
            TankPeriodLog = DefaultTankPeriodLog;
            TankPeriodIdle = DefaultTankPeriodIdle;
            TankPeriodSyncAuto = true;
            TankPeriodSync = DefaultTankPeriodLog;
            // HasChanged is cleared, but OnHasChanged has already fired for each value above that
            // differed.
            ClearHasChanged();
        }

        private void SetProperty<T>(ref T property, T value, [CallerMemberName]string propertyName = null)
        {
            // Equal values raise nothing. HasChanged is never set here.
            if (!value.Equals(property))
            {
                OnHasChanged?.Invoke(this, new HasChangedEventArgs(propertyName, property.ToString()));
                property = value;
                RaisePropertyChanged(propertyName);
            }
        }

        public Guid HasChangedIdentifier => Guid.Parse("{0F8CFCB3-EF1E-4B0E-B297-8FFC96F6B7FF}");

        public event EventHandler<HasChangedEventArgs> OnHasChanged;
    }
}
