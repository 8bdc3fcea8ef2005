/*
 * Builds the "vbcontroller" section of the XML settings file, covering logging and system options,
 * on the shared XmlWriter. VbController writes logging mode and options, free space limits, file
 * naming formats, optional cyclic logging and drive priorities. It then writes the system options,
 * the Bluetooth buttons (except on HD1) and the application allocations. SaveAppSettings and
 * SaveBluetoothButtonMode are called only from this method. The product type leaves some
 * attributes out for HD1, and the VBox source type switches several applications between enabled
 * and disabled.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Xml;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        public static partial class Save
        {
            /// <summary>
            /// Save the VBController part of the XML settings structure to the given writer
            /// </summary>
            /// <param name="writer">XML output stream</param>
            /// <param name="sceneSettings">The scene settings</param>
            /// <param name="vciBins">The list of VCI bins</param>
            /// <param name="performanceTestsInUse">True if performance tests are in use</param>
            /// <param name="product">Product type - needed to save correctly</param>
            internal static void VbController(XmlWriter writer,
                                              ISceneSettings sceneSettings,
                                              List<VciBin> vciBins,
                                              bool performanceTestsInUse,
                                              ProductType product)
            {
                // The "logging" element opened next stays open until the drive priorities are
                // written. The mode attribute has to be added first, because attributes must be
                // written before any child element.
                writer.WriteStartElement("vbcontroller");
                writer.WriteStartElement("logging");

                switch (sceneSettings.GeneralSettings.Logging.Mode)
                {
                    case LogModeType.OnlyWhenMoving:
                        // Logging only when moving maps to "speed" if manual override is disabled,
                        // and to "video_vbox" otherwise.
                        writer.WriteAttributeString("mode",
                                                    sceneSettings.GeneralSettings.Logging.DisableManualOverride ? "speed" : "video_vbox");
                        break;
                    case LogModeType.Continuous:
                        writer.WriteAttributeString("mode", "continuous");
                        break;
                    case LogModeType.Manual:
                        writer.WriteAttributeString("mode", "buttons_only");
                        break;
                    case LogModeType.Advanced:
                        writer.WriteAttributeString("mode", "data");
                        break;
                    default:
                        // An unsupported mode shows a message box, leaves out the "mode" attribute
                        // and carries on writing the rest of the file.
                        MessageBox.Show("ZenveTec.Settings.Save.VbController() - Log mode not supported.");
                        break;
                }

                writer.WriteStartElement("options");
                // The value is inverted because the attribute disables the beep. An enabled
                // warning beep is written as "false".
                writer.WriteAttributeString("disable_log_warn_beep", sceneSettings.GeneralSettings.Logging.IsWarningBeepEnabled ? "false" : "true");
                writer.WriteAttributeString("disable_datalogging", sceneSettings.GeneralSettings.Logging.DisableDataLogging ? "true" : "false");
                writer.WriteAttributeString("no_cam_no_video", sceneSettings.GeneralSettings.Video.NoCameraNoVideo ? "true" : "false");
                writer.WriteAttributeString("canlog", sceneSettings.CanSettings.IsLogging ? "true" : "false");
                // The hardware log value is written as two-digit uppercase hex with a "0x" prefix,
                // for example 5 becomes "0x05".
                writer.WriteAttributeString("hwlog", "0x" + ((int)sceneSettings.GeneralSettings.Logging.HardwareLog).ToString("X2"));
                // The stop delay is in seconds and is rounded to whole milliseconds, so 1.5
                // becomes "1500".
                writer.WriteAttributeString("spd_log_stop_delay", string.Format("{0:0}", sceneSettings.GeneralSettings.Logging.StopLogDelay * 1000));
                // When enabled, the delay is converted to milliseconds after truncating to whole
                // seconds, so 2.7 becomes "2000". When disabled, -1 is cast to uint, which in the
                // default unchecked context writes "4294967295".
                writer.WriteAttributeString("sats_lost_delay", string.Format("{0:0}", (uint)(sceneSettings.GeneralSettings.Logging.SatsLostDelayEnabled ? (int)sceneSettings.GeneralSettings.Logging.SatsLostDelaySeconds * 1000 : -1)));
                writer.WriteEndElement();
                writer.WriteStartElement("freespace");
                writer.WriteAttributeString("minimum", sceneSettings.GeneralSettings.Logging.FreespaceMinimum.ToString());
                writer.WriteAttributeString("warning", sceneSettings.GeneralSettings.Logging.FreespaceWarning.ToString());
                writer.WriteEndElement();
                writer.WriteStartElement("filenames");
                writer.WriteAttributeString("folder", "/media");
                writer.WriteAttributeString("_formatseparator", sceneSettings.GeneralSettings.Logging.FormatSeparator);
                // The base name and the serial format each end with the separator, so the parts of
                // the file name join without extra handling.
                writer.WriteAttributeString("userbasename", sceneSettings.GeneralSettings.Logging.BaseFileName + sceneSettings.GeneralSettings.Logging.FormatSeparator);
                // "%07u" is a printf-style seven-digit, zero-padded unsigned number. When the
                // serial number is excluded, the attribute is empty.
                writer.WriteAttributeString("serialfmt", sceneSettings.GeneralSettings.Logging.IncludeSerialNumber ? "%07u" + sceneSettings.GeneralSettings.Logging.FormatSeparator : "");

                VciBin bin;
                // "datasrcfmt" is written only when driver info from CAN is requested and a
                // matching bin is found. Otherwise the attribute is left out completely.
                if (sceneSettings.GeneralSettings.Logging.IncludeDriverInfoFromCan)
                {
                    // If the current driver is from the CAN, use the device together with the signal name
                    bin = Helper.GetVciBin(0, sceneSettings.CanSettings.DriverInfoSignal, vciBins, product);
                    if (bin != null)
                    {
                        // The bin index is its position in vciBins, and the signal name and
                        // separator are placed after the channel text.
                        writer.WriteAttributeString("datasrcfmt", $"UINT32:%08u_:can.bin[{vciBins.IndexOf(bin)}].channel({sceneSettings.CanSettings.DriverInfoSignal.Name}){sceneSettings.GeneralSettings.Logging.FormatSeparator}");
                    }
                }

                // The date and time parts are built separately and joined with the separator. The
                // trailing separator is added only when writing, so an empty format stays
                // completely empty.
                StringBuilder dateTimeFormat = new StringBuilder();
                // Build up a date-time format and include separators between the date & time, and also around the date and around the time
                // Just adding the separation at the end prevents any custom seperators from being used
                if (sceneSettings.GeneralSettings.Logging.IncludeTimeStamp)
                {
                    // Check if any date items will be included
                    if (sceneSettings.GeneralSettings.Logging.TimeStampFormat != TimeStampFormat.Time)
                    {
                        // Date formats without a matching case add nothing here.
                        switch (sceneSettings.GeneralSettings.Logging.CurrentDateFormat)
                        {
                            case TimeStampDateFormat.YearMonthDay:
                                dateTimeFormat.Append($"%Y{sceneSettings.GeneralSettings.Logging.FormatSeparator}%m{sceneSettings.GeneralSettings.Logging.FormatSeparator}%d");
                                break;
                            case TimeStampDateFormat.ShortYearMonthDay:
                                dateTimeFormat.Append($"%y{sceneSettings.GeneralSettings.Logging.FormatSeparator}%m{sceneSettings.GeneralSettings.Logging.FormatSeparator}%d");
                                break;
                            case TimeStampDateFormat.MonthDay:
                                dateTimeFormat.Append($"%m{sceneSettings.GeneralSettings.Logging.FormatSeparator}%d");
                                break;
                        }
                    }

                    // Check if any time items will be included
                    if (sceneSettings.GeneralSettings.Logging.TimeStampFormat != TimeStampFormat.Date)
                    {
                        // The separator goes between the date and time only when a date part was
                        // added. A time-only stamp therefore does not start with a separator.
                        if (dateTimeFormat.Length > 0)
                        {
                            dateTimeFormat.Append($"{sceneSettings.GeneralSettings.Logging.FormatSeparator}");
                        }
                        // As with the date, an unmatched time format adds nothing.
                        switch (sceneSettings.GeneralSettings.Logging.CurrentTimeFormat)
                        {
                            case TimeStampTimeFormat.HourMinuteSecond:
                                dateTimeFormat.Append("%H%M%S");
                                break;
                            case TimeStampTimeFormat.HourMinute:
                                dateTimeFormat.Append("%H%M");
                                break;
                        }
                    }
                }
                // For example, year-month-day with hour-minute-second and separator "_" gives
                // "%Y_%m_%d_%H%M%S_". A time-only stamp gives "%H%M%S_", and no timestamp gives
                // "".
                writer.WriteAttributeString("datetimefmt", (dateTimeFormat.Length == 0) ? "" : dateTimeFormat.ToString() + sceneSettings.GeneralSettings.Logging.FormatSeparator);
                writer.WriteAttributeString("indexfmt", "n/a");

                writer.WriteEndElement();        // End filenames

                // The "as" cast and the null-conditional checks skip the cyclic block when the
                // logging settings do not implement ICyclicLogging, have no cyclic settings, or
                // have it turned off.
                if ((sceneSettings.GeneralSettings.Logging as ICyclicLogging)?.CyclicLogging?.IsEnabled == true)
                {
                    ICyclicLogging cyclicSettings = (ICyclicLogging)sceneSettings.GeneralSettings.Logging;

                    writer.WriteStartElement("cyclic");
                    // Megabytes are turned into bytes in long arithmetic, so large values do not
                    // overflow int. For example, 100 becomes 104857600.
                    writer.WriteAttributeString("rsvd_vbo", $"{cyclicSettings.CyclicLogging.DiskSpaceReservedForVboFilesMb * 1024L * 1024L}");
                    writer.WriteAttributeString("min_req_sz", $"{cyclicSettings.CyclicLogging.MinimumSpaceRequiredForMp4VboFilePairMb * 1024L * 1024L}");
                    writer.WriteEndElement();       // End cyclic
                }

                // VC5 now support a different mechanism for controlling card/USB log location.
                // This is controlled by indirectly setting the priorities of the drives to log to.
                writer.WriteStartElement("drives");
                // The chosen log target gets priority 10 and the other drive gets 5. If LogTo is
                // neither USB nor SD card, both drives get 5.
                writer.WriteStartElement("drive");
                writer.WriteAttributeString("drive_type", "usb");
                writer.WriteAttributeString("priority", (sceneSettings.GeneralSettings.Logging.LogTo == LogToType.UsbDrive) ? "10" : "5");
                writer.WriteEndElement();
                writer.WriteStartElement("drive");
                writer.WriteAttributeString("drive_type", "card");
                writer.WriteAttributeString("priority", (sceneSettings.GeneralSettings.Logging.LogTo == LogToType.SdCard) ? "10" : "5");
                writer.WriteEndElement();
                writer.WriteEndElement();        // End of drives
 
                // Closes "logging". The "system" element that follows holds the options, the
                // buttons and the application allocations.
                writer.WriteEndElement();        // End of logging

                writer.WriteStartElement("system");
                writer.WriteStartElement("options");

                // Source types with no case here write no "vboxsrc" attribute.
                switch (sceneSettings.GeneralSettings.VbController.VBoxSource)
                {
                    case VboxSourceType.Fia:
                        writer.WriteAttributeString("vboxsrc", "can_fia");
                        break;
                    case VboxSourceType.GNSS:
                        writer.WriteAttributeString("vboxsrc", "gnss_std");
                        break;
                    case VboxSourceType.VBox:
                        writer.WriteAttributeString("vboxsrc", "can_vbox");
                        break;
                }

                // "vboxsrc_sad" is "auto" when auto-detection is on and "disable" otherwise.
                writer.WriteAttributeString("vboxsrc_sad", sceneSettings.GeneralSettings.VbController.AutoDetectVboxSigma ? "auto" : "disable");
                writer.WriteAttributeString("tank_period_log", sceneSettings.GeneralSettings.VbController.TankPeriodLog.ToString());
                writer.WriteAttributeString("tank_period_idle", sceneSettings.GeneralSettings.VbController.TankPeriodIdle.ToString());
                // Automatic sync writes the all-ones value "0xFFFFFFFF". Otherwise the period is
                // written as eight hex digits, so 1000 becomes "0x000003E8".
                writer.WriteAttributeString("tank_period_sync", sceneSettings.GeneralSettings.VbController.TankPeriodSyncAuto
                                                                    ? $"0xFFFFFFFF"
                                                                    : $"0x{sceneSettings.GeneralSettings.VbController.TankPeriodSync:X8}");
                writer.WriteEndElement();
                // HD1 doesn't have Bluetooth - ignore the Bluetooth button settings.
                if (product != ProductType.HD1)
                {
                    writer.WriteStartElement("buttons");
                    writer.WriteAttributeString("bt_btn0", SaveBluetoothButtonMode(sceneSettings.GeneralSettings.BlueTooth.Button0Mode));
                    writer.WriteAttributeString("bt_btn1", SaveBluetoothButtonMode(sceneSettings.GeneralSettings.BlueTooth.Button1Mode));
                    writer.WriteEndElement();
                }

                // The application allocations are written after the options and buttons and before
                // "system" is closed. They use the bin count rather than the bin list.
                SaveAppSettings(writer, 
                                sceneSettings.GeneralSettings,
                                vciBins.Count,
                                performanceTestsInUse,
                                sceneSettings.CanSettings.LeddarInUse,
                                product);

                writer.WriteEndElement();        // End of system
                writer.WriteEndElement();        // End Of Vb_controller
            }

            /// <summary>
            /// Save the applications allocation to the given file.
            /// </summary>
            /// <param name="writer">XML output stream</param>
            /// <param name="general">General settings</param>
            /// <param name="vciBinsInUse">The number of VCI bins being used</param>
            /// <param name="performanceTestsInUse">True if performance tests are in use</param>
            /// <param name="leddarInUse">True if Leddar is being used</param>
            /// <param name="product">Product type - used to save correctly correctly</param>
            private static void SaveAppSettings(XmlWriter writer, GeneralSettings general, int vciBinsInUse, bool performanceTestsInUse, bool leddarInUse, ProductType product)
            {
                // Allocation attributes use "-1" when a feature is in use and "0" when it is not.
                // The "recorder" application is always enabled.
                writer.WriteStartElement("apps");
                writer.WriteStartElement("recorder");
                writer.WriteAttributeString("disable", "false");
                writer.WriteAttributeString("alloc_rec", "-1");
                writer.WriteEndElement();
                writer.WriteStartElement("gnss");
                // An Fia VBox source disables the gnss, serial, bt_ble and bt_classic applications
                // and clears their allocations. It turns on "alloc_fia" in the can section
                // instead.
                writer.WriteAttributeString("disable", general.VbController.VBoxSource == VboxSourceType.Fia ? "true" : "false");
                writer.WriteAttributeString("alloc_gnss", general.VbController.VBoxSource == VboxSourceType.Fia ? "0" : "-1");
                writer.WriteAttributeString("alloc_gnss_diag", general.VbController.VBoxSource == VboxSourceType.Fia ? "0" : "-1");
                writer.WriteEndElement();
                writer.WriteStartElement("vbox");
                writer.WriteAttributeString("disable", "false");
                writer.WriteAttributeString("alloc_vbox", "-1");
                // The static target allocation depends only on the target being valid. The
                // geofencing allocation depends on at least one region existing.
                writer.WriteAttributeString("alloc_static_targets", general.VBox.StaticTarget.IsValid ? "-1" : "0");
                writer.WriteAttributeString("alloc_geofencing", general.VBox.GeoFencing.Regions.Count == 0 ? "0" : "-1");
                writer.WriteAttributeString("alloc_laptiming", "-1");
                writer.WriteAttributeString("alloc_perfdata", performanceTestsInUse ? "-1" : "0");
                writer.WriteEndElement();

                writer.WriteStartElement("serial");
                writer.WriteAttributeString("disable", general.VbController.VBoxSource == VboxSourceType.Fia ? "true" : "false");
                writer.WriteAttributeString("alloc_oled", general.VbController.VBoxSource == VboxSourceType.Fia ? "0" : "-1");
                writer.WriteEndElement();

                writer.WriteStartElement("bt_ble");
                writer.WriteAttributeString("disable", general.VbController.VBoxSource == VboxSourceType.Fia ? "true" : "false");
                writer.WriteAttributeString("alloc_hrm", general.VbController.VBoxSource == VboxSourceType.Fia ? "0" : "-1");
                writer.WriteEndElement();

                 writer.WriteStartElement("bt_classic");
                writer.WriteAttributeString("disable", general.VbController.VBoxSource == VboxSourceType.Fia ? "true" : "false");
                // The OBD allocation uses the range form "(first:last=value)", covering entries 0
                // to 15 with one value.
                writer.WriteAttributeString("alloc_obd", general.VbController.VBoxSource == VboxSourceType.Fia ? "(0:15=0)" : "(0:15=-1)");
                writer.WriteEndElement();
               
                writer.WriteStartElement("can");

                // The bin total is fixed at 80, and it sets the last index (79) of every
                // "alloc_bins" range.
                int numberOfBins = 80;
                // HD1 gets neither the "disable" attribute nor "alloc_leddar" on the can element.
                if (product != ProductType.HD1)
                {
                    writer.WriteAttributeString("disable", "false");
                }
                //Using strings to handle multiple cases, ie 0 and 80
                if (vciBinsInUse == 0)
                {
                    // With no bins in use, the single range "(0:79=0)" is written.
                    writer.WriteAttributeString("alloc_bins", $"(0:{numberOfBins - 1}=0)");
                }
                else if (vciBinsInUse == numberOfBins)
                {
                    // With all 80 bins in use, the single range "(0:79=-1)" is written.
                    writer.WriteAttributeString("alloc_bins", $"(0:{numberOfBins - 1}=-1)");
                }
                else
                {
                    // For a partial count, the used bins come first and the rest follow. For
                    // example, 12 bins gives "(0:11=-1), (12:79=0)".
                    writer.WriteAttributeString("alloc_bins", $"(0:{vciBinsInUse - 1}=-1), ({vciBinsInUse}:{numberOfBins - 1}=0)");
                }

                if (product != ProductType.HD1)
                {
                    writer.WriteAttributeString("alloc_leddar", leddarInUse ? "-1" : "0");
                }
                // "alloc_fia" is "-1" only for the Fia source, and "alloc_vbox" is "-1" only for
                // the VBox source. A GNSS source leaves both at "0".
                writer.WriteAttributeString("alloc_fia", general.VbController.VBoxSource == VboxSourceType.Fia ? "-1" : "0");
                writer.WriteAttributeString("alloc_vbox", general.VbController.VBoxSource == VboxSourceType.VBox ? "-1" : "0");
                
                // The first call closes "can" and the second closes "apps".
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

           
            /// <summary>
            /// Save the given mode to XML. Returns "none" if the mode isn't recognised.
            /// </summary>
            /// <param name="mode">Mode to save</param>
            /// <returns>The XML text for the mode</returns>
            private static string SaveBluetoothButtonMode(BluetoothButtonModeType mode)
            {
                // The default "none" also covers any mode that none of the cases below match.
                string wMode = "none";

                switch (mode)
                {
                    case BluetoothButtonModeType.None:
                        wMode = "none";
                        break;
                    case BluetoothButtonModeType.Marker:
                        wMode = "marker";
                        break;
                    case BluetoothButtonModeType.SetGates:
                        wMode = "set_gates";
                        break;
                    case BluetoothButtonModeType.ToggleLogging:
                        // The toggle logging mode is written as "log_ctrl".
                        wMode = "log_ctrl";
                        break;
                }
                return wMode;
            }
        }
    }
}
