using System;
using System.Collections.Generic;
using System.Text;
using Racelogic.Core;
using Racelogic.Utilities.Win;
using ZenveTec.Settings.Properties;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Contains sub-classes of all settings relating to the device
    /// </summary>
    /// <seealso cref="BasePropertyChanged" />
    public class GeneralSettings : BasePropertyChanged
    {
        #region Fields

        private uint minimumStationaryTimeBeforeResetSeconds;

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralSettings"/> class.
        /// </summary>
        /// <param name="isInDesignMode">if set to <c>true</c> is in design mode.</param>
        /// <param name="isEditable">if set to <c>true</c> [is editable].</param>
        /// <param name="canDisableVboxSigmaAutoDetect">if set to <c>true</c> [allow the user disable Vbox Sigma Auto Detect].</param>
        /// <param name="product">The Video VBox product type. If not set, <see cref="HdmiSettings"/> and its interdependency with <see cref="VideoSettings"/> will not be setup.</param>
        /// <param name="bluetoothsettings">Bluetooth settings</param>
        /// <param name="loggingsettings">Logging settings.</param>
        /// <param name="vbcontrollerSettings">VB Controller settings.</param>
        /// <param name="vboxsettings">VBox settings.</param>
        /// <param name="videosettings">Video settings.</param>
        public GeneralSettings(
            bool isInDesignMode, 
            bool isEditable = false, 
            bool canDisableVboxSigmaAutoDetect = false, 
            BluetoothSettings bluetoothsettings = null, 
            LoggingSettings loggingsettings = null,
            VbControllerSettings vbcontrollerSettings = null,
            VBoxSettings vboxsettings = null,
            VideoSettings videosettings = null,
            ProductType? product = null)
        {
            // Audio and InternalAudio are separate instances. Both register for product change
            // messages and reset on every product switch.
            this.Audio = new AudioSettings(isEditable);
            this.InternalAudio = new AudioSettings(isEditable);
            this.BlueTooth = bluetoothsettings ?? new BluetoothSettings();
            this.Gnss = new GnssSettings(isEditable);
            this.Logging = loggingsettings ?? new LoggingSettings(isEditable, isInDesignMode, false, false, false);
            this.Serial = new SerialSettings(isEditable);
            this.VbController = vbcontrollerSettings ?? new VbControllerSettings(isEditable, false, canDisableVboxSigmaAutoDetect);
            this.VBox = vboxsettings ?? new VBoxSettings(isEditable, false, false);
            this.Video = videosettings ?? new VideoSettings(isEditable, false);

            // With no product there is no HDMI settings object, so HDMI reset, interdependency and
            // validation are all skipped.
            if (product.HasValue)
            {
                this.Hdmi = new HdmiSettings(product.Value);
                // Must follow the Video assignment above, otherwise SetupHdmiVideoInterdependency
                // finds Video null and wires nothing.
                this.SetupHdmiVideoInterdependency();
            }

            // Design mode skips Reset, and with it the product queries made by the audio resets.
            if (!isInDesignMode)
            {
                this.Reset();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the audio settings.
        /// </summary>
        /// <value>
        /// The audio.
        /// </value>
        public AudioSettings Audio { get; private set; }

        /// <summary>
        /// Gets the internal audio.
        /// </summary>
        /// <value>
        /// The internal audio.
        /// </value>
        public AudioSettings InternalAudio { get; private set; }

        /// <summary>
        /// Gets the Bluetooth settings.
        /// </summary>
        /// <value>
        /// The Bluetooth.
        /// </value>
        public virtual IBluetoothSettings BlueTooth { get; private set; }

        /// <summary>
        /// Gets the ethernet settings.
        /// </summary>
        /// <value>
        /// The ethernet.
        /// </value>
        public virtual EthernetSettings Ethernet { get; set; }
        
        /// <summary>
        /// Gets the GNSS settings.
        /// </summary>
        /// <value>
        /// The GNSS.
        /// </value>
        public GnssSettings Gnss { get; private set; }

        /// <summary>
        /// Gets the HDMI settings.
        /// </summary>
        /// <value>
        /// The HDMI.
        /// </value>
        public virtual HdmiSettings Hdmi { get; protected set; }

        /// <summary>
        /// Gets the logging settings.
        /// </summary>
        /// <value>
        /// The logging.
        /// </value>
        public virtual ILoggingSettings Logging { get; private set; }

        /// <summary>
        /// Gets or sets the minimum time stationary before the unit logging is stopped in seconds.
        /// </summary>
        /// <value>
        /// The minimum stationary time before reset seconds.
        /// </value>
        public virtual uint MinimumStationaryTimeBeforeResetSeconds
        {
            get
            {
                return this.minimumStationaryTimeBeforeResetSeconds;
            }

            set
            {
                this.minimumStationaryTimeBeforeResetSeconds = value;
            }
        }

        /// <summary>
        /// Gets the serial settings.
        /// </summary>
        /// <value>
        /// The serial.
        /// </value>
        public SerialSettings Serial { get; private set; }

        /// <summary>
        /// Gets the name of the unit configuration section.
        /// </summary>
        /// <value>
        /// The name of the unit configuration section.
        /// </value>
        public virtual string UnitCfgSectionName => "unitcfg";

        /// <summary>
        /// Gets the name of the unit configuration user.
        /// </summary>
        /// <value>
        /// The name of the unit configuration user.
        /// </value>
        public virtual string UnitCfgUserName => null;

        /// <summary>
        /// Gets the VB Controller settings.
        /// </summary>
        /// <value>
        /// The VB Controller.
        /// </value>
        public virtual VbControllerSettings VbController { get; private set; }

        /// <summary>
        /// Gets the VBox settings.
        /// </summary>
        /// <value>
        /// The VBox.
        /// </value>
        public virtual VBoxSettings VBox { get; private set; }

        /// <summary>
        /// Gets the video settings.
        /// </summary>
        /// <value>
        /// The video.
        /// </value>
        public virtual VideoSettings Video { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Resets this instance back to its default values.
        /// </summary>
        public virtual void Reset()
        {
            this.MinimumStationaryTimeBeforeResetSeconds = 0;
            this.Audio?.Reset();
            this.InternalAudio?.Reset();
            // Null checks allow subclasses that leave some sections unset. Ethernet is never
            // assigned here, so it resets only when set from outside.
            this.BlueTooth?.Reset();
            this.Gnss?.Reset();
            this.Logging?.Reset();
            this.Serial?.Reset();
            this.VbController?.Reset();
            // Video resets before Hdmi, so the handlers wired in the constructor may react to the
            // video reset first.
            this.Video?.Reset();
            this.VBox?.Reset();
            this.Hdmi?.Reset();
            this.Ethernet?.Reset();
        }

        /// <summary>
        /// Sets up the HDMI and <see cref="VideoSettings"/> interdependency.
        /// </summary>
        protected void SetupHdmiVideoInterdependency()
        {
            if ((this.Hdmi == null) || (this.Video == null))
            {
                return;
            }

            // HDMI on disables the frames per second choice; frame rate is editable only while
            // HDMI is off.
            this.Hdmi.PropertyChanged += (s,e) =>
                                         {
                                             if (string.Equals(e.PropertyName, nameof(HdmiSettings.Mode)))
                                             {
                                                 this.Video.FramesPerSecondEnabled = this.Hdmi.Mode == HdmiMode.off;
                                             }
                                         };

            // HDMI stays available only with no frame rate or exactly thirty fps; any other rate
            // makes it unavailable.
            this.Video.PropertyChanged += (s, e) =>
                                          {
                                              if (string.Equals(e.PropertyName, nameof(VideoSettings.FramesPerSecond)))
                                              {
                                                  // A null frame rate counts as compatible with HDMI.
                                                  this.Hdmi.IsHdmiEnabled = !this.Video.FramesPerSecond.HasValue || this.Video.FramesPerSecond.Value == FramesPerSecondType.Thirty;
                                              }
                                          };
        }


        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <param name="sceneSettings">The scene settings.</param>
        /// <param name="errors">The errors.</param>
        /// <returns><c>true</c> if the validation succeeded; otherwise, <c>false</c>.</returns>
        public virtual bool Validate(ISceneSettings sceneSettings, out List<string> errors)
        {
            var isSuccessful = true;
            var errorMessage = new StringBuilder();
            errors = new List<string>();

            // Each check appends its messages and may only lower isSuccessful, so every check runs
            // and all errors are gathered.
            this.Logging.IsOkToSave(ref isSuccessful, ref errorMessage);

            // sceneSettings and its OBD and CAN parts must not be null or this line throws.
            this.VbController.IsOkToSave(this.BlueTooth, this.Serial, sceneSettings.ObdSettings.Signals.Count > 0, sceneSettings.CanSettings.BaudRate, sceneSettings.CanSettings.SendAcknowledge, sceneSettings.CanSettings.IsTerminated, ref isSuccessful, ref errorMessage);

            // Repeats the HDMI rule for settings loaded or set without going through the change
            // handlers; for example HDMI on with sixty fps fails.
            if (this.Hdmi != null && this.Hdmi.Mode != HdmiMode.off && this.Video.FramesPerSecond.HasValue && this.Video.FramesPerSecond.Value != FramesPerSecondType.Thirty)
            {
                isSuccessful = false;
                errorMessage.AppendLine(Hd2Resources.HdmiOnlyAvailableAtThirtyFramesPerSecond);
            }

            if (!isSuccessful)
            {
                // Splits the gathered text into one entry per line and drops blank lines; errors
                // stays empty when validation succeeds.
                errors.AddRange(errorMessage.ToString().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }

            return isSuccessful;
        }
        #endregion
    }
}
