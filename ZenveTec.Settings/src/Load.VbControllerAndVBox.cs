/*
 * Reads the vbcontroller and vbox sections of a settings XML document into an ISceneSettings
 * object, mostly into its GeneralSettings. Each method walks the child elements of its element in
 * document order and switches on local names, so namespace prefixes are ignored and a name seen
 * twice is applied twice, with the later one winning. Values that fail to parse are skipped, so
 * the setting keeps whatever the caller's sceneSettings already held, and those existing values
 * act as the defaults. Unknown top-level names under vbcontroller and vbox, and unknown logging
 * children, are added as text to the warnings list rather than thrown; unknown names deeper down
 * are ignored without a warning. VBox returns the split points produced by the lap timing section.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Racelogic.DataSource;
using Racelogic.FileRoutines;
using System.Globalization;
using System.Xml.Linq;

namespace ZenveTec.Settings;
public static partial class FileRoutines
{
    public static partial class Load
    {
        /// <summary>
        /// Applies each child of the vbcontroller element to sceneSettings in document order. Only
        /// logging and system are understood, and any other child adds a warning and is skipped.
        /// Every write goes straight into the objects the caller passed in, so a failure partway
        /// through leaves the earlier children already applied.
        /// </summary>
        public static void VbController(XElement vbControllerElement, ISceneSettings sceneSettings, List<string> warnings)
        {
            // Fetched once; every case below, including the nested loops, writes through this same
            // object.
            var generalSettings = sceneSettings.GeneralSettings;

            foreach (XElement vbControllerSubElement in vbControllerElement.Elements())
            {
                switch (vbControllerSubElement.Name.LocalName)
                {
                    case "logging":
                        // A missing name (or mode, as Save.VbController writes it) attribute leaves
                        // the current logging mode untouched, and so does a name that matches no
                        // case below.
                        var modeName = vbControllerSubElement.Attributes().FirstOrDefault(x => x.Name.LocalName == "name" || x.Name.LocalName == "mode");
                        if (modeName != null)
                        {
                            // Only these five values are recognised. moving and speed are the only
                            // ones that also set DisableManualOverride, and no case clears it, so
                            // a true value already present survives a later mode such as
                            // continuous.
                            switch (modeName.Value)
                            {
                                case "video_vbox":
                                    // video_vbox gives the same mode as moving and speed but
                                    // leaves DisableManualOverride as it was.
                                    generalSettings.Logging.Mode = LogModeType.OnlyWhenMoving;
                                    break;
                                case "continuous":
                                    generalSettings.Logging.Mode = LogModeType.Continuous;
                                    break;
                                case "buttons_only":
                                    generalSettings.Logging.Mode = LogModeType.Manual;
                                    break;
                                case "data":
                                    generalSettings.Logging.Mode = LogModeType.Advanced;
                                    break;
                                case "moving":
                                case "speed":
                                    generalSettings.Logging.Mode = LogModeType.OnlyWhenMoving;
                                    generalSettings.Logging.DisableManualOverride = true;
                                    break;
                            }
                        }
                        // Children are handled after the mode attribute, in document order. Each
                        // recognised child has its own set of attributes, and any other child name
                        // is reported in warnings.
                        foreach (XElement loggingElement in vbControllerSubElement.Elements())
                        {
                            switch (loggingElement.Name.LocalName)
                            {
                                case "options":
                                    // Flags here are compared with the exact, case-sensitive
                                    // string "true", so "True" or "1" read as false.
                                    foreach (XAttribute option in loggingElement.Attributes())
                                    {
                                        switch (option.Name.LocalName)
                                        {
                                            case "no_cam_no_video":
                                                generalSettings.Video.NoCameraNoVideo = string.Equals(option.Value, "true");
                                                break;
                                            case "disable_datalogging":
                                                generalSettings.Logging.DisableDataLogging = string.Equals(option.Value, "true");
                                                break;
                                            case "disable_log_warn_beep":
                                                // Inverted: disable_log_warn_beep="true" turns the
                                                // beep off, and any other value, including an empty
                                                // one, turns it on.
                                                generalSettings.Logging.IsWarningBeepEnabled = !string.Equals(option.Value, "true");
                                                break;
                                            case "hwlog":
                                                // Only a 0x-prefixed hex string with at least one
                                                // digit after the prefix is read. For example "0x1F"
                                                // is stripped to "1F", parsed as 31 and cast to
                                                // HardwareLogFlags. A value without the prefix, or
                                                // with non-hex characters, leaves HardwareLog
                                                // unchanged.
                                                if (option.Value.Length >= 3 && option.Value.StartsWith("0x") && int.TryParse(option.Value.Remove(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int hardwareLogFlags))
                                                {
                                                    // Any exception raised while assigning the flags is
                                                    // swallowed, so HardwareLog keeps its previous value
                                                    // and loading carries on with the next option.
                                                    try
                                                    {
                                                        generalSettings.Logging.HardwareLog = (HardwareLogFlags)hardwareLogFlags;
                                                    }
                                                    catch { }
                                                }
                                                break;
                                            case "canlog":
                                                // CAN logging lives on the scene's CanSettings
                                                // rather than on GeneralSettings, which is why this
                                                // method takes the whole sceneSettings.
                                                sceneSettings.CanSettings.IsLogging = string.Equals(option.Value, "true");
                                                break;
                                            case "spd_log_stop_delay":
                                                if (int.TryParse(option.Value, out int logStopDelay))
                                                {
                                                    // The file stores milliseconds, and integer division
                                                    // truncates to whole seconds, so 2500 becomes 2 and
                                                    // any value under 1000 becomes 0.
                                                    generalSettings.Logging.StopLogDelay = logStopDelay / 1000;
                                                }
                                                break;
                                            case "sats_lost_delay":
                                                if (uint.TryParse(option.Value, out uint satsLostDelay))
                                                {
                                                    //Set whether to enable based on whether delay is set to max value.
                                                    generalSettings.Logging.SatsLostDelayEnabled = satsLostDelay != uint.MaxValue;
                                                    // When the delay is uint.MaxValue the feature is
                                                    // switched off and SatsLostDelaySeconds is not
                                                    // touched, keeping its earlier value.
                                                    if (generalSettings.Logging.SatsLostDelayEnabled)
                                                    {
                                                        // Milliseconds to whole seconds by truncating
                                                        // division, so 30000 gives 30 and 999 gives 0.
                                                        generalSettings.Logging.SatsLostDelaySeconds = satsLostDelay / 1000;
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                    break;
                                case "freespace":
                                    // Only minimum and warning are read, as plain integers with no
                                    // unit conversion. Other attribute names, and values that are
                                    // not whole numbers, are ignored.
                                    foreach (XAttribute attribute in loggingElement.Attributes())
                                    {
                                        switch (attribute.Name.LocalName)
                                        {
                                            case "minimum":
                                                if (int.TryParse(attribute.Value, out int freespaceMinimum))
                                                {
                                                    generalSettings.Logging.FreespaceMinimum = freespaceMinimum;
                                                }
                                                break;
                                            case "warning":
                                                if (int.TryParse(attribute.Value, out int freespaceWarning))
                                                {
                                                    generalSettings.Logging.FreespaceWarning = freespaceWarning;
                                                }
                                                break;
                                        }
                                    }
                                    break;
                                case "cyclic":
                                    // Cyclic settings exist only when the Logging object
                                    // implements ICyclicLogging and its CyclicLogging is not null;
                                    // otherwise the whole element is skipped without a warning.
                                    // When they exist, the element being present is enough to
                                    // enable cyclic logging, even with no attributes.
                                    if (generalSettings.Logging is ICyclicLogging cyclicLogging && cyclicLogging.CyclicLogging != null)
                                    {
                                        cyclicLogging.CyclicLogging.IsEnabled = true;
                                        foreach (XAttribute attribute in loggingElement.Attributes())
                                        {
                                            // Attribute values are sizes in bytes. Any attribute
                                            // whose value is not a valid long is skipped before
                                            // its name is even checked.
                                            if (long.TryParse(attribute.Value, out long valueBytes))
                                            {
                                                switch (attribute.Name.LocalName)
                                                {
                                                    case "rsvd_vbo":
                                                        // Bytes become mebibytes through two truncating
                                                        // divisions by 1024, so 5,000,000 bytes gives 4 and
                                                        // 1,048,575 bytes gives 0.
                                                        cyclicLogging.CyclicLogging.DiskSpaceReservedForVboFilesMb = (int)(valueBytes / 1024 / 1024);
                                                        break;
                                                    case "min_req_sz":
                                                        cyclicLogging.CyclicLogging.MinimumSpaceRequiredForMp4VboFilePairMb = (int)(valueBytes / 1024 / 1024);
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case "drives":
                                    // Only drive children are read; any other child of drives is
                                    // ignored without a warning.
                                    foreach (XElement xElement in loggingElement.Elements().Where(r => string.Equals(r.Name.LocalName, "drive")))
                                    {
                                        // Save.VbController writes priority and drive_type where
                                        // older files have type and label.
                                        var type = xElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "type") || string.Equals(a.Name.LocalName, "priority"));
                                        // Only drives of type (priority) "10" are considered. If
                                        // several match, the last usb or card label read wins.
                                        if (type != null && type.Value == "10")
                                        {
                                            // label and drive_type are alternative names, and the
                                            // first one present on the element is used. A value
                                            // other than usb or card leaves LogTo unchanged.
                                            var label = xElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "label") || string.Equals(a.Name.LocalName, "drive_type"));
                                            if (label != null)
                                            {
                                                //if a drive named card or usb, then set log to teh card or USB drive
                                                if (string.Equals(label.Value, "usb"))
                                                {
                                                    generalSettings.Logging.LogTo = LogToType.UsbDrive;
                                                }
                                                else if (string.Equals(label.Value, "card"))
                                                {
                                                    generalSettings.Logging.LogTo = LogToType.SdCard;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case "filenames":
                                    // Attributes are applied in document order, and both
                                    // userbasename and datetimefmt depend on FormatSeparator.
                                    // _formatseparator therefore has to come before them to take
                                    // effect; if it comes later, those two use whatever separator
                                    // was already set.
                                    foreach (XAttribute attribute in loggingElement.Attributes())
                                    {
                                        switch (attribute.Name.LocalName)
                                        {
                                            case "_formatseparator":
                                                generalSettings.Logging.FormatSeparator = attribute.Value;
                                                break;
                                            case "userbasename":
                                                // A trailing separator is stripped from the base
                                                // name, so with separator "_" the value "run_"
                                                // becomes "run". With no separator set, or no
                                                // trailing match, the value is kept whole.
                                                if (!string.IsNullOrEmpty(generalSettings.Logging.FormatSeparator) && attribute.Value.EndsWith(generalSettings.Logging.FormatSeparator))
                                                {
                                                    generalSettings.Logging.BaseFileName = attribute.Value.Remove(attribute.Value.Length - generalSettings.Logging.FormatSeparator.Length);
                                                }
                                                else
                                                {
                                                    generalSettings.Logging.BaseFileName = attribute.Value;
                                                }
                                                break;
                                            case "datetimefmt":
                                                // An empty datetimefmt turns the timestamp off.
                                                // timeAndDateFormat then stays 0, and the switch
                                                // below still sets TimeStampFormat to TimeAndDate.
                                                generalSettings.Logging.IncludeTimeStamp = !string.IsNullOrEmpty(attribute.Value);
                                                // Bit value 1 records that a date part was found and
                                                // bit value 2 that a time part was found; the
                                                // combination picks TimeStampFormat below.
                                                int timeAndDateFormat = 0;
                                                if (generalSettings.Logging.IncludeTimeStamp)
                                                {
                                                    var unparsedString = attribute.Value;
                                                    // A leading date part is either year, month and day
                                                    // or month and day alone, each token followed by the
                                                    // separator. With separator "-", "%Y-%m-%d-" is 6
                                                    // format characters plus 3 separators, 9 in all,
                                                    // which is why 6 + 3 × separator length is removed.
                                                    // A lower-case %y selects the short year format.
                                                    if (unparsedString.StartsWith($"%Y{generalSettings.Logging.FormatSeparator}") || unparsedString.StartsWith($"%y{generalSettings.Logging.FormatSeparator}"))
                                                    {
                                                        timeAndDateFormat |= 1;
                                                        generalSettings.Logging.CurrentDateFormat = attribute.Value.StartsWith($"%Y{generalSettings.Logging.FormatSeparator}") ? TimeStampDateFormat.YearMonthDay : TimeStampDateFormat.ShortYearMonthDay;
                                                        unparsedString = unparsedString.Remove(0, 6 + (3 * generalSettings.Logging.FormatSeparator.Length));
                                                    }
                                                    else if (unparsedString.StartsWith($"%m{generalSettings.Logging.FormatSeparator}"))
                                                    {
                                                        timeAndDateFormat |= 1;
                                                        generalSettings.Logging.CurrentDateFormat = TimeStampDateFormat.MonthDay;
                                                        unparsedString = unparsedString.Remove(0, 4 + (2 * generalSettings.Logging.FormatSeparator.Length));
                                                    }
                                                    // The text left after the date is checked only at
                                                    // its end. Ending in %M plus the separator means
                                                    // hours and minutes, and ending in %S plus the
                                                    // separator means hours, minutes and seconds. For
                                                    // example "%Y-%m-%d-%H-%M-%S-" leaves "%H-%M-%S-",
                                                    // which ends in "%S-", so both bits end up set.
                                                    if (unparsedString.EndsWith($"%M{generalSettings.Logging.FormatSeparator}") || unparsedString.EndsWith($"%S{generalSettings.Logging.FormatSeparator}"))
                                                    {
                                                        generalSettings.Logging.CurrentTimeFormat = unparsedString.EndsWith($"%M{generalSettings.Logging.FormatSeparator}") ? TimeStampTimeFormat.HourMinute : TimeStampTimeFormat.HourMinuteSecond;
                                                        timeAndDateFormat |= 2;
                                                    }
                                                }
                                                // A value of 1 means date only and 2 means time
                                                // only. Both 3 (both parts found) and 0 (neither
                                                // found, or no timestamp) fall through to
                                                // TimeAndDate, so a non-empty format matching
                                                // neither pattern still gives TimeAndDate and leaves
                                                // the date and time formats as they were.
                                                switch (timeAndDateFormat)
                                                {
                                                    case 1:
                                                        generalSettings.Logging.TimeStampFormat = TimeStampFormat.Date;
                                                        break;
                                                    case 2:
                                                        generalSettings.Logging.TimeStampFormat = TimeStampFormat.Time;
                                                        break;
                                                    default:
                                                        generalSettings.Logging.TimeStampFormat = TimeStampFormat.TimeAndDate;
                                                        break;
                                                }
                                                break;
                                            case "serialfmt":
                                                // Only presence matters for serialfmt and
                                                // datasrcfmt: any non-empty format string turns the
                                                // part on, and its content is never read.
                                                generalSettings.Logging.IncludeSerialNumber = !string.IsNullOrEmpty(attribute.Value);
                                                break;
                                            case "datasrcfmt":
                                                generalSettings.Logging.IncludeDriverInfoFromCan = !string.IsNullOrEmpty(attribute.Value);
                                                break;
                                        }
                                    }
                                    break;
                                default:
                                    // Only unrecognised children of logging are reported.
                                    // Unrecognised attributes inside options, freespace, cyclic or
                                    // filenames are skipped without a warning.
                                    warnings.Add("vbcontroller.logging element not recognised - " + loggingElement.Name.LocalName);
                                    break;
                            }
                        }
                        break;
                    // system holds two independent parts, the system options and the button
                    // settings. Each is found as the first child matching either of its two names,
                    // so if both names are present only the first in document order is read.
                    case "system":
                        //Load System Settings (options, as Save.VbController writes them, or sysopts)
                        var systemSubElementElement = vbControllerSubElement.Elements().FirstOrDefault(x => x.Name.LocalName == "sysopts" || x.Name.LocalName == "options");
                        if (systemSubElementElement != null)
                        {
                            foreach (XAttribute attribute in systemSubElementElement.Attributes())
                            {
                                switch(attribute.Name.LocalName)
                                {
                                    // Both spellings of the attribute select the source. An
                                    // unrecognised value leaves VBoxSource unchanged.
                                    case "vboxsrc":
                                    case "vbox_src":
                                        switch(attribute.Value)
                                        {
                                            case "can_fia":
                                                generalSettings.VbController.VBoxSource = VboxSourceType.Fia;
                                                break;
                                            case "can_vbox":
                                                generalSettings.VbController.VBoxSource = VboxSourceType.VBox;
                                                break;
                                            case "gnss_std":
                                                generalSettings.VbController.VBoxSource = VboxSourceType.GNSS;
                                                break;
                                        }
                                        break;
                                    case "vboxsrc_sad":
                                        // Any value other than the exact string "disable",
                                        // including an empty one, turns auto detection on.
                                        generalSettings.VbController.AutoDetectVboxSigma = !string.Equals(attribute.Value, "disable");
                                        break;
                                    case "tank_period":
                                        // tank_period sets both the log and the idle period.
                                        // Because attributes are applied in order, a tank_period
                                        // written after tank_period_idle or tank_period_log
                                        // overwrites them, while one written before them is
                                        // overridden by them.
                                        if (int.TryParse(attribute.Value, out int tankPeriod))
                                        {
                                            generalSettings.VbController.TankPeriodLog = tankPeriod;
                                            generalSettings.VbController.TankPeriodIdle = tankPeriod;
                                        }
                                        break;
                                    case "tank_period_idle":
                                        if (int.TryParse(attribute.Value, out int tankPeriodIdle))
                                        {
                                            generalSettings.VbController.TankPeriodIdle = tankPeriodIdle;
                                        }
                                        break;
                                    case "tank_period_log":
                                        if (int.TryParse(attribute.Value, out int tankPeriodLog))
                                        {
                                            generalSettings.VbController.TankPeriodLog = tankPeriodLog;
                                        }
                                        break;
                                    case "tank_period_sync":
                                        // Read as 0x-prefixed hex, the same way as hwlog.
                                        // 0xFFFFFFFF, which is uint.MaxValue, means automatic sync
                                        // and leaves TankPeriodSync as it was. Any other value,
                                        // such as 0x64 (100), turns auto off and stores the
                                        // number.
                                        if (attribute.Value.Length >= 3 && attribute.Value.StartsWith("0x") && uint.TryParse(attribute.Value.Remove(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint tankPeriodSync))
                                        {
                                            if (tankPeriodSync == uint.MaxValue)
                                            {
                                                generalSettings.VbController.TankPeriodSyncAuto = true;
                                            }
                                            else
                                            {
                                                generalSettings.VbController.TankPeriodSyncAuto = false;
                                                generalSettings.VbController.TankPeriodSync = (int)tankPeriodSync;
                                            }
                                        }
                                        break;
                                }
                            }
                        }

                        //Load BT Settings (buttons and bt_btn1, as Save.VbController writes them, or
                        // bluetooth and button_mode)
                        var btSubElementElement = vbControllerSubElement.Elements().FirstOrDefault(x => x.Name.LocalName == "bluetooth" || x.Name.LocalName == "buttons");
                        // continue moves to the next child of vbcontroller, so a missing buttons
                        // element leaves Button1Mode as it was. Nothing follows the switch, so
                        // this has the same effect as leaving the case.
                        if (btSubElementElement == null)
                            continue;

                        // Without a button mode attribute the button setting is left unchanged.
                        var buttonModeSetting = btSubElementElement.Attributes().FirstOrDefault(x => x.Name.LocalName == "button_mode" || x.Name.LocalName == "bt_btn1");
                        if (buttonModeSetting == null)
                            continue;

                        // An unrecognised value stays None. It is then applied only if None
                        // appears among the available modes; otherwise it is ignored.
                        BluetoothButtonModeType selectedMode = BluetoothButtonModeType.None;
                        switch (buttonModeSetting.Value)
                        {
                            case "marker":
                                selectedMode = BluetoothButtonModeType.Marker;
                                break;
                            case "set_gates":
                                selectedMode = BluetoothButtonModeType.SetGates;
                                break;
                            case "log_ctrl":
                                selectedMode = BluetoothButtonModeType.ToggleLogging;
                                break;
                        }

                        // A mode is stored only if the list of available button 1 modes contains
                        // it, so a mode that reads correctly but is not on offer is dropped
                        // without a warning.
                        if (!generalSettings.BlueTooth.AvailableButton1Modes.Contains(selectedMode))
                            continue;

                        generalSettings.BlueTooth.Button1Mode = selectedMode;

                        break;
                    default:
                        // Reported rather than thrown, so the rest of the vbcontroller children
                        // are still loaded.
                        warnings.Add("vbcontroller element not recognised - " + vbControllerSubElement.Name.LocalName);
                        break;
                }
            }
        }

        /// <summary>
        /// Sends each child of the vbox element to its loader and collects the split points from
        /// lap timing. If there are several laptiming elements, the last one's split points are
        /// returned; with none, the result is an empty list. vciBins is passed only to the data
        /// controls loader.
        /// </summary>
        public static List<SplitPoint> VBox(XElement vboxElement, ISceneSettings sceneSettings, List <VciBin > vciBins, List<string> warnings)
        {
            // Starts empty so that the caller always gets a list, even when no laptiming element
            // exists.
            List<SplitPoint> splitPoints = new List<SplitPoint>();
            foreach (XElement vboxSubElement in vboxElement.Elements())
            {
                switch (vboxSubElement.Name.LocalName)
                {
                    case "settings":
                        LoadVBoxSettings(vboxSubElement, sceneSettings);
                        break;
                    case "laptiming":
                        splitPoints = LoadLapTiming(vboxSubElement, sceneSettings.LapTimingSettings, warnings);
                        // A copy of the laptiming element, made with the XElement copy
                        // constructor, is kept on sceneSettings, so later edits to the source
                        // document do not reach it.
                        sceneSettings.LoadedLapTimingElement = new XElement(vboxSubElement);
                        break;
                    case "geofencing":
                        // Geofencing receives only the VBox part of the general settings, not the
                        // whole scene.
                        LoadGeoFencing(vboxSubElement, sceneSettings.GeneralSettings.VBox);
                        break;
                    case "static_targets":
                        LoadStaticTargets(vboxSubElement, sceneSettings);
                        break;
                    case "performance_tests":
                        LoadPerformanceTests(vboxSubElement, sceneSettings);
                        break;
                    case "datactrls":
                        LoadDataControls(vboxSubElement, sceneSettings, vciBins);
                        break;
                    default:
                        warnings.Add("vbox element not recognised - " + vboxSubElement.Name.LocalName);
                        break;
                }
            }
            return splitPoints;
        }

        /// <summary>
        /// Reads the settings child of vbox. It takes no warnings list, so unknown children and
        /// attributes are skipped without a report, and values that fail to parse keep the previous
        /// setting. parsedUint and parsedDouble are shared scratch variables that each TryParse
        /// overwrites.
        /// </summary>
        private static void LoadVBoxSettings(XElement vboxSettings, ISceneSettings sceneSettings)
        {
            var generalSettings = sceneSettings.GeneralSettings;

            uint parsedUint;
            double parsedDouble;
            foreach (XElement vboxSubElement in vboxSettings.Elements())
            {
                switch (vboxSubElement.Name.LocalName)
                {
                    case "min_speeds_kph":
                        foreach (XAttribute attribute in vboxSubElement.Attributes())
                        {
                            switch (attribute.Name.LocalName)
                            {
                                case "heading":
                                    // This TryParse overload uses the current culture's number
                                    // format, whereas the geofence and static target numbers below
                                    // are read with the invariant culture.
                                    if (double.TryParse(attribute.Value, out parsedDouble))
                                    {
                                        generalSettings.Gnss.HeadingLockSpeed = parsedDouble;
                                    }
                                    break;
                            }
                        }
                        break;
                    case "notify_speeds":
                        foreach (XElement xElement in vboxSubElement.Elements().Where(e => string.Equals(e.Name.LocalName, "speed")))
                        {
                            // LoadNotifySpeed reads each speed element into an index and a value.
                            // Only index 0 is applied, and if several speed elements carry index
                            // 0, the last one read wins.
                            LoadNotifySpeed(xElement, out var index, out var value);

                            //Only loading the minimum speed index
                            if (index == 0)
                            {
                                generalSettings.Logging.MinimumLogSpeed.ValueKph = value.ValueKph;
                                generalSettings.Logging.MinimumLogSpeed.Hysteresis = value.Hysteresis;
                            }
                        }

                        break;
                    case "smooth_levels":
                        // Each smoothing level is an unsigned integer. A negative or non-numeric
                        // value fails uint.TryParse and leaves that level unchanged.
                        foreach (XAttribute attribute in vboxSubElement.Attributes())
                        {
                            switch (attribute.Name.LocalName)
                            {
                                case "speed":
                                    if (uint.TryParse(attribute.Value, out parsedUint))
                                    {
                                        generalSettings.VBox.SmoothingSpeed = parsedUint;
                                    }
                                    break;
                                case "latacc":
                                    if (uint.TryParse(attribute.Value, out parsedUint))
                                    {
                                        generalSettings.VBox.SmoothingLateralAcceleration = parsedUint;
                                    }
                                    break;
                                case "lngacc":
                                    if (uint.TryParse(attribute.Value, out parsedUint))
                                    {
                                        generalSettings.VBox.SmoothingLongitudinalAcceleration = parsedUint;
                                    }
                                    break;
                                case "turn_radius":
                                    if (uint.TryParse(attribute.Value, out parsedUint))
                                    {
                                        generalSettings.VBox.SmoothingRadiusOfTurn = parsedUint;
                                    }
                                    break;
                            }
                        }
                        break;
                    case "times":
                        foreach (var attrib in vboxSubElement.Attributes())
                        {
                            switch (attrib.Name.LocalName)
                            {
                                case "_timezone":
                                    // Every time zone whose Id equals the value exactly is
                                    // assigned in turn, so the last match wins. If none matches,
                                    // TimeZone keeps its previous value.
                                    foreach (var tzInfo in generalSettings.Logging.TimeZones.Where(tz => string.Equals(tz.Id, attrib.Value)))
                                    {
                                        generalSettings.Logging.TimeZone = tzInfo;
                                    }
                                    break;
                                case "_isdaylightsaving":
                                    // bool.TryParse accepts true or false in any letter case; any
                                    // other value is ignored.
                                    if (bool.TryParse(attrib.Value, out var isDST))
                                    {
                                        generalSettings.Logging.IsDaylightSavingTime = isDST;
                                    }
                                    break;
                            }
                        }
                        break;

                    case "periods":
                        if (vboxSubElement.HasAttributes)
                        {
                            // Only tmov_reset is read from periods; other attributes are ignored.
                            var tmov = vboxSubElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "tmov_reset"));
                            if (tmov != null)
                            {
                                if (uint.TryParse(tmov.Value, out uint delayMS))
                                {
                                    // Milliseconds to whole seconds by truncating division, so
                                    // 2500 gives 2 and anything under 1000 gives 0.
                                    generalSettings.MinimumStationaryTimeBeforeResetSeconds = delayMS / 1000;
                                }
                            }
                        }
                        break;
                }
            }
        }



        /// <summary>
        /// Reads the satellite timeout and the fence regions into vBox.GeoFencing. Regions are
        /// appended to the existing Regions list, which is not cleared here. Each region is parsed
        /// inside its own try block, so an exception while reading one region drops only that
        /// region, and the loop moves on to the next.
        /// </summary>
        internal static void LoadGeoFencing(XElement element, VBoxSettings vBox)
        {
            if (element.HasAttributes)
            {
                var satsTimeout = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "sats_timeout"));
                if (satsTimeout != null)
                {
                    // A timeout that is negative or not a number leaves SatelliteTimeout
                    // unchanged.
                    if (uint.TryParse(satsTimeout.Value, out uint timeout))
                    {
                        vBox.GeoFencing.SatelliteTimeout = timeout;
                    }
                }
            }

            if (element.HasElements)
            {
                string[] splitString;
                // Region text is split on "(" and ")," so that "(1,2,3),(4,5,6)" gives "1,2,3" and
                // "4,5,6)"; the last piece's ")" is trimmed before its numbers are read.
                string[] separator = new[] { "(", ")," };
                char[] values = new char[] { ',' };
                double latitude;
                double longitude;
                double radius;
                List<Tuple<LatitudeMinutes, LongitudeMinutes, DistanceMetres>> coordinates = new List<Tuple<LatitudeMinutes, LongitudeMinutes, DistanceMetres>>();

                //fences loaded as a ; delimited string of coordinates  formatted as (lat, lon, height in meters).
                foreach (XElement fence in element.Elements().Where(r => string.Equals(r.Name.LocalName, "region")))
                {
                    try
                    {
                        // A region is read only when its element text is not blank and its name
                        // attribute value is not blank.
                        if (!string.IsNullOrWhiteSpace(fence.Value))
                        {
                            var name = fence.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "name"));


                            if (!string.IsNullOrWhiteSpace(name.Value))
                            {
                                splitString = fence.Value.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                                if (splitString.Length > 0)
                                {
                                    // A fresh list, sized to the number of pieces, is created for
                                    // each region so that its triples are not mixed with those of
                                    // a region already added.
                                    coordinates = new List<Tuple<LatitudeMinutes, LongitudeMinutes, DistanceMetres>>(splitString.Length);
                                    foreach (string s in splitString)
                                    {
                                        // Each piece must hold exactly three comma-separated
                                        // numbers. A piece with more or fewer parts, or with any
                                        // part that does not parse, is skipped. NumberStyles.Float
                                        // allows spaces around each number, so "1, 2, 3" is still
                                        // read.
                                        var vals = s.TrimEnd(')').Split(values);
                                        if (vals.Length == 3)
                                        {
                                            // The numbers are written in the invariant format,
                                            // so they are read the same on any machine.
                                            if (double.TryParse(vals[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude) && double.TryParse(vals[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude) && double.TryParse(vals[2], NumberStyles.Float, CultureInfo.InvariantCulture, out radius))
                                            {
                                                coordinates.Add(new Tuple<LatitudeMinutes, LongitudeMinutes, DistanceMetres>((LatitudeMinutes)latitude, (LongitudeMinutes)longitude, (DistanceMetres)radius));
                                            }
                                        }
                                    }
                                }
                            }

                            // A region is added, under the name attribute's value, only when
                            // coordinates holds at least one triple.
                            if (coordinates.Count > 0)
                            {
                                vBox.GeoFencing.Regions.Add(new KmlData(name.Value, coordinates));
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Only a target whose name attribute is exactly target_0 is read, and its location gives
        /// latitude, longitude and elevation. The static target is enabled only when all three
        /// values parse with the invariant culture; otherwise the flag and the stored position keep
        /// their previous values. If several target_0 elements are valid, the last one wins.
        /// </summary>
        private static void LoadStaticTargets(XElement element, ISceneSettings sceneSettings)
        {
            var generalSettings = sceneSettings.GeneralSettings;
            if (element.HasElements)
            {
                foreach (XElement target in element.Elements().Where(t => string.Equals("target", t.Name.LocalName)))
                {
                    if (target.HasAttributes)
                    {
                        var name = target.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "name"));
                        if (name != null)
                        {
                            if (string.Equals(name.Value, "target_0"))
                            {
                                var location = target.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "location"));
                                if (location != null)
                                {
                                    // Helper.GetValuesFromParenthesis is asked for three values,
                                    // and any result that does not hold exactly three is skipped.
                                    var values = Helper.GetValuesFromParenthesis(location.Value, 3);
                                    double latitude = 0;
                                    double longitude = 0;
                                    double elevation = 0;
                                    if (values.Length == 3)
                                    {
                                        if (double.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                                            && double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude)
                                            && double.TryParse(values[2], NumberStyles.Float, CultureInfo.InvariantCulture, out elevation))
                                        {
                                            // IsStaticTargetEnabled is only ever set to true in
                                            // this method, never to false, so a file without a
                                            // usable target leaves the flag as it was.
                                            generalSettings.VBox.IsStaticTargetEnabled = true;
                                            generalSettings.VBox.StaticTarget.LatitudeDegrees = latitude;
                                            generalSettings.VBox.StaticTarget.LongitudeDegrees = longitude;
                                            generalSettings.VBox.StaticTarget.ElevationMetres = elevation;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
