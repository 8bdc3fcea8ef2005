/*
 * Reads bar-graphic, Bluetooth and CAN settings out of XML scene elements, and on the save side
 * matches signal sources against VCI bin sources. ParseMultiBar reads the multi-bar attributes and
 * hands each graphics_bar child to ParseBarGraphic. Bluetooth writes the button and heart-rate
 * flags into the shared GeneralSettings, then may call GetLoggedObdChannels. That method matches
 * channel pids against the available OBD signals, changes those signal objects in place, and uses
 * GetObdChannelSettings to pull units and decimal places from the logger's vbo channels. Can sends
 * bus0, bus1 and vci children to LoadCanBus and LoadVci, then writes the CAN mode they settle on
 * into CanSettings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

using Racelogic.CanPackage;
using Racelogic.Core;
using Racelogic.DataSource;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        #region SAVE
        public static partial class Save
        {
            /// <summary>
            /// Returns true in three cases: signalSource equals vciBinSource, it equals
            /// vciBinSource prefixed with the VehicleDatabase source name and "-&gt;", or it equals
            /// one entry of a comma-separated vciBinSource. For example, vciBinSource "A,B" matches
            /// "B". The string comparisons are ordinal and case-sensitive. vciBinSource must not be
            /// null unless one of the first two checks matches, because Contains is called on it.
            /// </summary>
            internal static bool IsMatchingSource(
                                        string vciBinSource,
                                        string signalSource)
            {
                // Matches the form "VehicleDatabase->X" against a plain source "X".
                if(
                    string.Equals(CanOrBluetoothSourceType.VehicleDatabase.ToString() + "->" + vciBinSource, signalSource))
                {
                    return true;
                }

                if(string.Equals(vciBinSource, signalSource))
                {
                    return true;
                }

                // The Contains test skips Split when there is a single entry. Split keeps empty
                // entries, so "A,,B" contains an empty entry that only an empty signalSource can
                // match.
                return vciBinSource.Contains(",") && vciBinSource.Split(',').Any(s => string.Equals(s, signalSource));
            }

            /// <summary>
            /// Attaches a CAN identifier and an extended-frame flag to each VboxMessages member,
            /// where code can read them back through reflection.
            /// </summary>
            [AttributeUsage(AttributeTargets.Field)]
            public class VBoxMessagesAttribute : Attribute
            {
                public readonly int Identifier;
                public readonly bool IsExtended;

                public VBoxMessagesAttribute(int identifier, bool isExtended)
                {
                    Identifier = identifier;
                    IsExtended = isExtended;
                }
            }

            /// <summary>
            /// Each member is a distinct single bit, so members combine with | into a set of
            /// messages. The CAN identifier comes from the attribute, not from the member's numeric
            /// value.
            /// </summary>
            [Flags]
            public enum VboxMessages
            {
                [VBoxMessagesAttribute(0x301, false)] ID_301 = 0x0000002,
                [VBoxMessagesAttribute(0x302, false)] ID_302 = 0x0000004,
                [VBoxMessagesAttribute(0x303, false)] ID_303 = 0x0000008,
                [VBoxMessagesAttribute(0x304, false)] ID_304 = 0x0000010,
                [VBoxMessagesAttribute(0x305, false)] ID_305 = 0x0000020,
                [VBoxMessagesAttribute(0x308, false)] ID_308 = 0x0000100,
                [VBoxMessagesAttribute(0x309, false)] ID_309 = 0x0000200,
                [VBoxMessagesAttribute(0x32B, false)] ID_32B = 0x8000000
            }
        }
        #endregion

        #region LOAD
        public static partial class Load
        {
            /// <summary>
            /// Every attribute is read in document order and unknown names are ignored. A value
            /// that fails to parse leaves the matching property at its default.
            /// </summary>
            public static LoadBarResult ParseMultiBar(XElement multiBarElement)
            {
                LoadBarResult result = new LoadBarResult();

                foreach(XAttribute attribute in multiBarElement.Attributes())
                {
                    switch(attribute.Name.LocalName)
                    {
                        case "name":
                            result.Name = attribute.Value;
                            break;

                        case "datasource":
                            result.DataSource = attribute.Value;
                            break;

                        case "_transparent":
                            // Only the exact, case-sensitive text "true" sets Transparent, so
                            // "True" gives false.
                            result.Transparent = string.Equals(attribute.Value, "true");
                            break;

                        case "_size":
                            result.Size = Helper.ParseSize(attribute.Value);
                            break;

                        case "_selectedbar":
                            int selectedBar;
                            // Non-numeric or negative values such as "-1" leave SelectedBar
                            // untouched.
                            if(int.TryParse(attribute.Value, out selectedBar) && selectedBar >= 0)
                            {
                                result.SelectedBar = selectedBar;
                            }
                            break;
                    }
                }

                // Only direct children named graphics_bar become bars, and they keep their
                // document order.
                foreach(XElement bar in multiBarElement.Elements().Where(b => string.Equals(b.Name.LocalName, "graphics_bar")))
                {
                    result.Bars.Add(ParseBarGraphic(bar));
                }

                return result;
            }

            /// <summary>
            /// Each recognised attribute fills one property. When a value is malformed, the
            /// property keeps its default and parsing moves on to the next attribute.
            /// </summary>
            private static LoadBarGraphicResult ParseBarGraphic(XElement bar)
            {
                LoadBarGraphicResult result = new LoadBarGraphicResult();

                foreach(XAttribute attribute in bar.Attributes())
                {
                    switch(attribute.Name.LocalName)
                    {
                        case "size":
                        {
                            string[] values = Helper.GetValuesFromParenthesis(attribute.Value, 2);

                            double width, height;
                            // A null result from GetValuesFromParenthesis is treated as failure.
                            // The doubles are parsed with the current culture because no culture
                            // is passed.
                            if(values == null || !double.TryParse(values[0], out width) || !double.TryParse(values[1], out height))
                            {
                                // This break leaves the switch, so the Size assignment below is
                                // skipped.
                                break;
                            }
                            result.Size = new Size(width, height);
                        }
                        break;

                        case "offset":
                        {
                            string[] values = Helper.GetValuesFromParenthesis(attribute.Value, 2);

                            double x, y;
                            if(values == null || !double.TryParse(values[0], out x) || !double.TryParse(values[1], out y))
                            {
                                break;
                            }
                            result.Location = new Point(x, y);
                        }
                        break;

                        case "colour":
                            result.Colour = Helper.LoadColour(attribute.Value, Colors.Red);
                            break;

                        case "range":
                        {
                            string[] values = Helper.GetValuesFromParenthesis(attribute.Value, 2);

                            double minimum, maximum;
                            if(values == null || !double.TryParse(values[0], out minimum) || !double.TryParse(values[1], out maximum))
                            {
                                break;
                            }
                            // A Point is used as a pair, with X holding the minimum and Y the
                            // maximum.
                            result.Range = new Point(minimum, maximum);
                        }
                        break;

                        case "barmode":
                        {
                            // The _min and _max suffixes set Inverted differently by axis. For
                            // bottom-to-top and left-to-right, _max inverts; for right-to-left and
                            // top-to-bottom, _min inverts. Unknown modes change nothing, and
                            // Inverted is never reset to false here.
                            switch(attribute.Value)
                            {
                                case "bottom_top_min":
                                {
                                    result.FillDirection = FillDirectionType.BottomToTop;
                                }
                                break;

                                case "bottom_top_max":
                                {
                                    result.FillDirection = FillDirectionType.BottomToTop;
                                    result.Inverted = true;
                                }
                                break;

                                case "left_right_min":
                                {
                                    result.FillDirection = FillDirectionType.LeftToRight;
                                }
                                break;

                                case "left_right_max":
                                {
                                    result.FillDirection = FillDirectionType.LeftToRight;
                                    result.Inverted = true;
                                }
                                break;

                                case "right_left_min":
                                {
                                    result.FillDirection = FillDirectionType.RightToLeft;
                                    result.Inverted = true;
                                }
                                break;

                                case "right_left_max":
                                {
                                    result.FillDirection = FillDirectionType.RightToLeft;
                                }
                                break;

                                case "top_bottom_min":
                                {
                                    result.FillDirection = FillDirectionType.TopToBottom;
                                    result.Inverted = true;
                                }
                                break;

                                case "top_bottom_max":
                                {
                                    result.FillDirection = FillDirectionType.TopToBottom;
                                }
                                break;
                            }
                        }
                        break;
                    }
                }

                return result;
            }

            /// <summary>
            /// Writes the button and heart-rate flags directly into the scene's GeneralSettings. It
            /// returns an empty list unless OBD is enabled and the product is not HD1.
            /// </summary>
            public static List<ObdSignal> Bluetooth(XElement bluetoothElement, XElement dataLoggerElement, ISceneSettings sceneSettings, ProductType product)
            {
                var loggedOBDChannels = new List<ObdSignal>();
                GeneralSettings settings = sceneSettings.GeneralSettings;

                settings.BlueTooth.IsButtonEnabled = GetBluetoothEnabled(bluetoothElement, "acs224");
                settings.BlueTooth.IsHeartRateMonitorEnabled = GetBluetoothEnabled(bluetoothElement, "hrm");

                // The HD1 check runs first, so for HD1 the obd element is never examined.
                if(product != ProductType.HD1 && GetBluetoothEnabled(bluetoothElement, "obd"))
                {
                    loggedOBDChannels = GetLoggedObdChannels(bluetoothElement, dataLoggerElement, sceneSettings.ObdSettings);
                }
                return loggedOBDChannels;
            }

            /// <summary>
            /// Looks only at the first child with the given name. It returns false when that child
            /// or its enable attribute is missing, or when the value is anything other than the
            /// exact text "true".
            /// </summary>
            private static bool GetBluetoothEnabled(XElement bluetoothElement, string deviceElementName)
            {
                bool enabled = false;
                XElement child = bluetoothElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, deviceElementName));
                if(child != null)
                {
                    XAttribute enableAttribute = child.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "enable"));
                    if(enableAttribute != null)
                    {
                        enabled = string.Equals(enableAttribute.Value, "true");
                    }
                }
                return enabled;
            }

            /// <summary>
            /// Each obd channel element whose pid parses is matched to the first available signal
            /// with that pid. That signal object is updated in place, flagged for logging and added
            /// to the result. If two channels share a pid, the same instance is added twice and
            /// holds the last channel's settings.
            /// </summary>
            internal static List<ObdSignal> GetLoggedObdChannels(XElement bluetoothElement, XElement dataLogger, ObdSettings obdSettings)
            {
                byte pid;
                var loggedObdChannels = new List<ObdSignal>();
                XElement obdChildren = bluetoothElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "obd"));
                if(obdChildren != null && obdChildren.HasElements)
                {
                    // vbo stays null when dataLogger is null or has no vbo child, and the slot
                    // lookup then keeps the signal's defaults.
                    XElement vbo = dataLogger?.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "vbo"));

                    foreach(XElement channel in obdChildren.Elements().Where(c => string.Equals(c.Name.LocalName, "channel")))
                    {
                        XAttribute pidAttribute = channel.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "pid"));
                        // A pid is accepted as a decimal byte or as lower-case "0x" hex. For
                        // example, "12" and "0x0C" both give 12, while "0X0C" and values above 255
                        // are rejected.
                        if(    (pidAttribute != null)
                            && (   byte.TryParse(pidAttribute.Value, out pid) ||
                                   (   pidAttribute.Value.StartsWith("0x") &&
                                       byte.TryParse(   pidAttribute.Value.Remove(0, 2),
                                                        NumberStyles.HexNumber,
                                                        CultureInfo.InvariantCulture,
                                                        out pid))))
                        {
                            // The break at the end of the body means only the first signal with
                            // this pid is used.
                            foreach(ObdSignal obdChannel in obdSettings.AvailableSignals.Where(i => i.Pid == pid))
                            {
                                Tuple<ObdUnitTypes, double> unit = obdChannel.Units;
                                uint decimalPlaces = obdChannel.DecimalPlaces;
                                byte priority = obdChannel.Priority;

                                XAttribute priorityAttribute = channel.Attributes().FirstOrDefault(pa => string.Equals(pa.Name.LocalName, "priority"));
                                // A missing or unparsable priority keeps the signal's existing
                                // priority.
                                if(    (priorityAttribute != null)
                                    && byte.TryParse(priorityAttribute.Value, out byte parsedPriority))
                                {
                                    priority = parsedPriority;
                                }

                                XAttribute slotAttribute = channel.Attributes().FirstOrDefault(pa => string.Equals(pa.Name.LocalName, "slot"));
                                // Without a slot attribute, the units and decimal places stay as
                                // the signal already had them.
                                if(slotAttribute != null)
                                {
                                    GetObdChannelSettings(obdChannel.AvailableUnits, ref unit, ref decimalPlaces, vbo, slotAttribute.Value);
                                }

                                obdChannel.Priority = priority;
                                obdChannel.Units = unit;
                                obdChannel.DecimalPlaces = decimalPlaces;
                                obdChannel.Log = true;
                                loggedObdChannels.Add(obdChannel);

                                break;
                            }
                        }
                    }
                }
                return loggedObdChannels;
            }

            /// <summary>
            /// Scans the vbo channels for the first one whose datasource starts with
            /// "obd.channel[slot].value scaling=". Only that channel is used, even when its scale
            /// or format fails to parse.
            /// </summary>
            private static void GetObdChannelSettings(Tuple<ObdUnitTypes, double>[] availableUnits, ref Tuple<ObdUnitTypes, double> units, ref uint decimalPlaces, XElement vbo, string slot)
            {
                if(vbo != null)
                {
                    // Find channel that contains slot value
                    foreach(XElement child in vbo.Elements().Where(e => string.Equals(e.Name.LocalName, "channel")))
                    {
                        XAttribute datasourceAttribute = child.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "datasource"));
                        if(datasourceAttribute != null && datasourceAttribute.Value.StartsWith("obd.channel[" + slot + "].value scaling="))
                        {
                            double scale = 1;
                            // The scale is the text after "scaling=", parsed with the invariant
                            // culture. For example, "obd.channel[3].value scaling=0.1" gives 0.1.
                            if(double.TryParse(datasourceAttribute.Value.Substring(datasourceAttribute.Value.IndexOf("scaling=") + 8), NumberStyles.Float, CultureInfo.InvariantCulture, out scale))
                            {
                                // Units become the last available unit whose factor Maths.Compare
                                // reports equal to the scale at tolerance 1e-11. If none match,
                                // units are left as passed in.
                                foreach(Tuple<ObdUnitTypes, double> unit in availableUnits.Where(unit => Racelogic.Core.Maths.Compare(unit.Item2, scale, 1e-11) == ValueIs.Equal))
                                {
                                    units = unit;
                                }
                            }

                            XAttribute decimalPlacesAttribute = child.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "format"));
                            if(decimalPlacesAttribute != null)
                            {
                                string format = decimalPlacesAttribute.Value.Trim();
                                uint dp;
                                // Accepts printf-style formats such as "%.3f": the text after the
                                // first '.' is "3f", trimming the 'f' leaves "3", and
                                // decimalPlaces becomes 3.
                                if(    format.Contains("%")
                                    && format.Contains(".")
                                    && format.EndsWith("f")
                                    && uint.TryParse(decimalPlacesAttribute.Value.Substring(decimalPlacesAttribute.Value.IndexOf(".") + 1).TrimEnd('f'), out dp))
                                {
                                    decimalPlaces = dp;
                                }
                            }

                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// Both out collections start empty, so callers get non-null results even when there is
            /// no vci child. A missing callbacks argument is replaced with DefaultLoadCallbacks.
            /// </summary>
            public static void Can(XElement canElement, ISceneSettings sceneSettings, out List<VciBin> vciBins, out Dictionary<int, List<CanSignal>> newMultiplexorsByBus, ref string errorMessage, ProductType product, ILoadCallbacks callbacks = null)
            {
                vciBins = new List<VciBin>();
                newMultiplexorsByBus = new Dictionary<int, List<CanSignal>>();

                callbacks = callbacks ?? new DefaultLoadCallbacks();

                CanSettings canSettings = sceneSettings.CanSettings;

                // The mode starts as Vci. Each LoadCanBus call may change it by reference, and the
                // value left after the loop is written to CanSettings.
                CanModeType modeType = CanModeType.Vci;

                foreach(XElement child in canElement.Elements())
                {
                    switch(child.Name.LocalName)
                    {
                        case "bus0":
                        case "bus1":
                        {
                            // The bus number is the element name with its "bus" prefix removed, so
                            // "bus1" becomes 1. Only bus0 and bus1 reach this line, so int.Parse
                            // always gets a digit.
                            LoadCanBus(child, int.Parse(child.Name.LocalName.Remove(0, 3)), sceneSettings, ref modeType, product);
                            break;
                        }

                        case "vci":
                        {
                            // LoadVci replaces both out collections. If there are several vci
                            // elements, the last one's results are what the caller receives.
                            LoadVci(child, out vciBins, sceneSettings, out newMultiplexorsByBus, callbacks, product);
                            break;
                        }
                    }
                }

                canSettings.Mode = modeType;
            }

            /// <summary>
            /// Maps exact decimal bit-rate strings to DataRate values, for example "500000" to
            /// BaudRate500Kbps. Any other text, including extra spaces or a rate not listed,
            /// returns false with dataRate left as FactoryBaud.
            /// </summary>
            private static bool TryParseDataRate(string value, out DataRate dataRate)
            {
                bool returnValue = true;
                dataRate = DataRate.FactoryBaud;

                switch(value)
                {
                    case "500000":
                        dataRate = DataRate.BaudRate500Kbps;
                        break;

                    case "1000000":
                        dataRate = DataRate.BaudRate1Mpbs;
                        break;

                    case "2000000":
                        dataRate = DataRate.BaudRate2Mbps;
                        break;

                    case "4000000":
                        dataRate = DataRate.BaudRate4Mbps;
                        break;

                    case "5000000":
                        dataRate = DataRate.BaudRate5Mbps;
                        break;

                    case "8000000":
                        dataRate = DataRate.BaudRate8Mbps;
                        break;

                    case "10000000":
                        dataRate = DataRate.BaudRate10Mbps;
                        break;

                    default:
                        returnValue = false;
                        break;
                }

                return returnValue;
            }
        }
        #endregion
    }
}
