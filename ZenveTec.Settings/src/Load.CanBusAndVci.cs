/*
 * Reads the CAN-bus and VCI sections of a settings XML document into the scene's CAN settings, bin
 * list and signal definitions. LoadCanBus applies one bus element's attributes and child elements
 * to a CanSettings object, and passes each rloutput "setting" child to SetRlOutput to set message
 * identifiers. LoadVci loads the bins and then hands the channels element to the HD1 or the
 * general channel loader, giving the general loader the bins it has read so far.
 * LoadSignalAttributesFromString turns a channel's packed attribute text, or its Base64 data, into
 * a CanFdFullSignal, using a bin's identifier and DLC and calling GetCanChannelMaxMinValues to
 * settle the range limits.
 */
using Racelogic.CanPackage;
using Racelogic.Core;
using Racelogic.DataSource;
using Racelogic.DataSource.CanFd;
using Racelogic.LapTiming;
using Racelogic.Utilities;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Data;
using System;
using System.Xml.Linq;
using Racelogic.CanGateway;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        public static partial class Load
        {
            /// <summary>
            /// Applies one bus element to the CanSettings chosen by canBus and product. Child
            /// elements are handled in document order, so later elements can overwrite values set
            /// by earlier ones. canMode is only ever set to RacelogicOutput here and is otherwise
            /// left as the caller passed it.
            /// </summary>
            private static void LoadCanBus(XElement bus, int canBus, ISceneSettings sceneSettings, ref CanModeType canMode, ProductType product)
            {
                // Bus 0 always uses CanSettings. Any other bus number uses CanSettings2 only for
                // HD1; for every other product canSettings is null and the whole element is
                // skipped.
                CanSettings canSettings = canBus == 0 ? sceneSettings.CanSettings : product != ProductType.HD1 ? null : sceneSettings.CanSettings2;
                if (canSettings != null)
                {
                    int baudRate;
                    bool flag;
                    // Only the exact, case-sensitive text "true" enables the bus. Any other value
                    // disables it, and a missing attribute leaves IsBusEnabled unchanged.
                    XAttribute enable = bus.Attributes().FirstOrDefault(p => p.Name.LocalName == "enable");
                    if (enable != null)
                    {
                        canSettings.IsBusEnabled = string.Equals(enable.Value, "true");
                    }

                    foreach (XElement element in bus.Elements())
                    {
                        switch (element.Name.LocalName)
                        {
                            // These element names are recognised but ignored. Unknown names also
                            // fall through the switch with no effect.
                            case "leddar":
                            case "demon":
                                break;
                            // tf099 and dump on "system" can only turn features on, never off. The
                            // "dump" and "tf099" elements further down can also turn them off.
                            case "system":
                                XAttribute sysFunc = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "tf099");
                                if (sysFunc != null && string.Equals(sysFunc.Value, "true"))
                                {
                                    canSettings.IsTf099Enabled = true;
                                }
                                XAttribute sysDump = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "dump");
                                if (sysDump != null && string.Equals(sysDump.Value, "true"))
                                {
                                    canSettings.IsLogging = true;
                                }
                                // UseCanGateway is set only by a "can_gateway" element. When that
                                // element appears before "system", the rate, checksum, termination
                                // and FD values on "system" are ignored and the gateway's values
                                // are kept.
                                if (!canSettings.UseCanGateway)
                                {
                                    XAttribute rate = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "rate");
                                    // The rate must be an integer equal to a defined
                                    // CanBaudRateType value. Anything else leaves BaudRate
                                    // unchanged.
                                    if (rate != null && int.TryParse(rate.Value, out baudRate) && Enum.IsDefined(typeof(CanBaudRateType), baudRate))
                                    {
                                        canSettings.BaudRate = (CanBaudRateType)baudRate;
                                    }
                                    XAttribute sysAck = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "usechksum");
                                    // bool.TryParse accepts "true" or "false" in any case, unlike
                                    // the exact string match used for tf099 and dump.
                                    if (sysAck != null && bool.TryParse(sysAck.Value, out flag))
                                    {
                                        canSettings.SendAcknowledge = flag;
                                    }
                                    XAttribute sysTerm = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "terminate");
                                    if (sysTerm != null && bool.TryParse(sysTerm.Value, out flag))
                                    {
                                        canSettings.IsTerminated = flag;
                                    }
                                    // CAN FD mode and the data rate are read only for HD1. The
                                    // data rate is applied only when TryParseDataRate succeeds.
                                    if (product == ProductType.HD1)
                                    {
                                        XAttribute sysFd = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "fd");
                                        if (sysFd != null && bool.TryParse(sysFd.Value, out flag))
                                        {
                                            canSettings.IsFdEnabled = flag;
                                        }
                                        XAttribute sysDataRate = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "datarate");
                                        if (sysDataRate != null && TryParseDataRate(sysDataRate.Value, out DataRate dataRate))
                                        {
                                            canSettings.DataRate = dataRate;
                                        }
                                    }
                                }
                                break;
                            // Nested tf099 and dump children can only set their flags to true.
                            // Other child names are ignored.
                            case "functions":
                                foreach (XElement gwElem in element.Elements())
                                {
                                    switch (gwElem.Name.LocalName)
                                    {
                                        case "tf099":
                                            XAttribute tf099En = gwElem.Attributes().FirstOrDefault(p => p.Name.LocalName == "enable");
                                            if (tf099En != null && string.Equals(tf099En.Value, "true"))
                                            {
                                                canSettings.IsTf099Enabled = true;
                                            }
                                            break;
                                        case "dump":
                                            XAttribute dump = gwElem.Attributes().FirstOrDefault(p => p.Name.LocalName == "enable");
                                            if (dump != null && string.Equals(dump.Value, "true"))
                                            {
                                                canSettings.IsLogging = true;
                                            }
                                            break;
                                    }
                                }
                                break;
                            case "rloutput":
                                // IsEmpty is true for an element with no content, such as a
                                // self-closing rloutput. Such an element is skipped entirely, even
                                // if it carries an enable attribute.
                                if (!element.IsEmpty)
                                {
                                    XAttribute output = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "enable");
                                    // A missing enable attribute counts as enabled. An enable
                                    // value other than exactly "true" leaves canMode unchanged.
                                    if (output == null || string.Equals(output.Value, "true"))
                                    {
                                        canMode = CanModeType.RacelogicOutput;
                                    }
                                    // The five outputs are reset to 769 to 773, which are 0x301 to
                                    // 0x305, before the settings children are applied. Any output
                                    // not named by a setting child therefore ends up at its
                                    // default identifier.
                                    if (canSettings.IsRacleogicCanOutputConfigurationAllowed)
                                    {
                                        canSettings.MelmevoCanOutput0x301.Reset(769, false, false);
                                        canSettings.MelmevoCanOutput0x302.Reset(770, false, false);
                                        canSettings.MelmevoCanOutput0x303.Reset(771, false, false);
                                        canSettings.MelmevoCanOutput0x304.Reset(772, false, false);
                                        canSettings.MelmevoCanOutput0x305.Reset(773, false, false);
                                    }
                                    // Only children named "setting" are passed to SetRlOutput;
                                    // other children are ignored.
                                    if (element.HasElements)
                                    {
                                        foreach (XElement setting in element.Elements().Where(p => p.Name.LocalName == "setting"))
                                        {
                                            SetRlOutput(canSettings, setting);
                                        }
                                    }
                                }
                                break;
                            case "dump":
                                XAttribute dumpEnable = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "enable");
                                // Unlike the system and functions forms, this assigns the flag
                                // outright: a missing or non-"true" enable clears IsLogging.
                                canSettings.IsLogging = dumpEnable != null && string.Equals(dumpEnable.Value, "true");
                                break;
                            case "tf099":
                                XAttribute tf099Enable = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "enable");
                                // TF099 can be enabled here only when ShowExtraSettings is true.
                                // Otherwise the flag is cleared whatever the attribute says.
                                canSettings.IsTf099Enabled = canSettings.ShowExtraSettings && tf099Enable != null && string.Equals(tf099Enable.Value, "true");
                                break;
                            case "motec_i2_sync":
                                XAttribute motecSyncEnable = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "enable");
                                // The sync flag is cleared when MotecOverCan is null or the
                                // attribute is missing, even if a later element asks for it.
                                canSettings.MotecI2SyncEnabled = (canSettings.MotecOverCan != null && motecSyncEnable != null) && string.Equals(motecSyncEnable.Value, "true");
                                break;
                            case "can_gateway":
                                // Setting UseCanGateway here makes any "system" element that comes
                                // later skip its rate, checksum and termination attributes.
                                canSettings.UseCanGateway = true;
                                XAttribute gwRate = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "rate");
                                if (gwRate != null && int.TryParse(gwRate.Value, out baudRate) && Enum.IsDefined(typeof(CanBaudRateType), baudRate))
                                {
                                    canSettings.BaudRate = (CanBaudRateType)baudRate;
                                }
                                // rlrate is checked against CanBaudRateType in the same way as
                                // rate, but it is stored separately in MelmevoBaudRate.
                                XAttribute rlRate = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "rlrate");
                                if (rlRate != null && int.TryParse(rlRate.Value, out baudRate) && Enum.IsDefined(typeof(CanBaudRateType), baudRate))
                                {
                                    canSettings.MelmevoBaudRate = (CanBaudRateType)baudRate;
                                }
                                XAttribute gwAck = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "usechksum");
                                if (gwAck != null && bool.TryParse(gwAck.Value, out flag))
                                {
                                    canSettings.SendAcknowledge = flag;
                                }
                                XAttribute gwTerm = element.Attributes().FirstOrDefault(p => p.Name.LocalName == "terminate");
                                if (gwTerm != null && bool.TryParse(gwTerm.Value, out flag))
                                {
                                    canSettings.IsTerminated = flag;
                                }
                                break;
                        }
                    }
                }
            }

            /// <summary>
            /// Applies one rloutput setting element. msgid picks the target output by its exact
            /// text, from "0" to "10", and canid gives that output's identifier. The element is
            /// ignored if either attribute is missing, if canid fails to parse, or if msgid matches
            /// no case.
            /// </summary>
            private static void SetRlOutput(CanSettings cs, XElement element)
            {
                if (element.HasAttributes)
                {
                    XAttribute msgAttribute = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "msgid"));
                    XAttribute canAttribute = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "canid"));
                    if ((msgAttribute != null) && (canAttribute != null))
                    {
                        // canid must start with lowercase "0x" and the rest must parse as hex into
                        // a uint. A value such as "0X301", or one with more than eight hex digits,
                        // is ignored.
                        if ((canAttribute.Value.StartsWith("0x")) && (uint.TryParse(canAttribute.Value.Remove(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint parsedCanId)))
                        {
                            switch (msgAttribute.Value)
                            {
                                case "0":
                                    if (cs.IsRacleogicCanOutputConfigurationAllowed)
                                    {
                                        // Bit 31 is taken as the extended-frame flag and the lower
                                        // 31 bits as the identifier. For example, "0x80000700"
                                        // gives identifier 0x700 with extended true, and "0x301"
                                        // gives 0x301 with extended false.
                                        cs.MelmevoCanOutput0x301.Reset(parsedCanId & 0x7FFFFFFF, ((parsedCanId & 0x80000000) == 0x80000000), true);
                                    }
                                    break;
                                case "1":
                                    if (cs.IsRacleogicCanOutputConfigurationAllowed)
                                    {
                                        cs.MelmevoCanOutput0x302.Reset(parsedCanId & 0x7FFFFFFF, ((parsedCanId & 0x80000000) == 0x80000000), true);
                                    }
                                    break;
                                case "2":
                                    if (cs.IsRacleogicCanOutputConfigurationAllowed)
                                    {
                                        cs.MelmevoCanOutput0x303.Reset(parsedCanId & 0x7FFFFFFF, ((parsedCanId & 0x80000000) == 0x80000000), true);
                                    }
                                    break;
                                case "3":
                                    if (cs.IsRacleogicCanOutputConfigurationAllowed)
                                    {
                                        cs.MelmevoCanOutput0x304.Reset(parsedCanId & 0x7FFFFFFF, ((parsedCanId & 0x80000000) == 0x80000000), true);
                                    }
                                    break;
                                case "4":
                                    if (cs.IsRacleogicCanOutputConfigurationAllowed)
                                    {
                                        cs.MelmevoCanOutput0x305.Reset(parsedCanId & 0x7FFFFFFF, ((parsedCanId & 0x80000000) == 0x80000000), true);
                                    }
                                    break;
                                // Outputs 5 to 8 are applied without any capability check, unlike
                                // 0 to 4, 9 and 10.
                                case "5":
                                    cs.PltOverCan.Reset(parsedCanId & 0x7FFFFFFF, ((parsedCanId & 0x80000000) == 0x80000000), true);
                                    break;
                                case "6":
                                    cs.LapTimingOverCan.Reset(parsedCanId & 0x7FFFFFFF, ((parsedCanId & 0x80000000) == 0x80000000), true);
                                    break;
                                case "7":
                                    cs.LapBeaconOverCan.Reset(parsedCanId & 0x7FFFFFFF, ((parsedCanId & 0x80000000) == 0x80000000), true);
                                    break;
                                case "8":
                                    cs.VideoOverCan.Reset(parsedCanId & 0x7FFFFFFF, ((parsedCanId & 0x80000000) == 0x80000000), true);
                                    break;
                                case "9":
                                    // MotecOverCan may be null, and then this setting is dropped.
                                    if (cs.MotecOverCan != null)
                                    {
                                        cs.MotecOverCan.Reset(parsedCanId & 0x7FFFFFFF, ((parsedCanId & 0x80000000) == 0x80000000), true);
                                    }
                                    break;
                                case "10":
                                    // The OLED output is only configured when IsOledCanSupported
                                    // is true.
                                    if (cs.IsOledCanSupported)
                                    {
                                        cs.OledOverCan.Reset(parsedCanId & 0x7FFFFFFF, ((parsedCanId & 0x80000000) == 0x80000000), true);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Both out parameters start as empty lists or dictionaries. They stay empty if the
            /// matching child element is absent, and a repeated child replaces the previous result.
            /// </summary>
            private static void LoadVci(XElement vciElement, out List<VciBin> vciBins, ISceneSettings sceneSettings, out Dictionary<int, List<CanSignal>> newMultiplexorsByBus, ILoadCallbacks callbacks, ProductType product)
            {
                vciBins = [];
                newMultiplexorsByBus = [];
                foreach (XElement element in vciElement.Elements())
                {
                    switch (element.Name.LocalName)
                    {
                        case "bins":
                            // The general channel loader receives vciBins as loaded at that
                            // moment. A "bins" element placed after "channels" is not seen by it.
                            LoadVciBins(element, out vciBins);
                            break;
                        case "channels":
                            // HD1 channels are loaded without the bin list. Every other product
                            // uses the bins read earlier.
                            if (product == ProductType.HD1)
                            {
                                LoadHd1VciChannels(element, sceneSettings, callbacks, product, out newMultiplexorsByBus);
                            }
                            else
                            {
                                LoadVciChannels(element, vciBins, sceneSettings, callbacks, product, out newMultiplexorsByBus);
                            }
                            break;
                    }
                }
            }

            /// <summary>
            /// Builds one VciBin for each usable "bin" child. Bins with a bus, id or dlc that does
            /// not parse are dropped, and other child names are ignored.
            /// </summary>
            internal static void LoadVciBins(XElement binsElement, out List<VciBin> vciBins)
            {
                vciBins = new List<VciBin>();
                // A self-closing bins element gives an empty list.
                if (binsElement.IsEmpty)
                {
                    return;
                }
                int identifier = 0;
                int dlc = 0;
                // source is set once, before the loop, and is not reset for each bin. A source set
                // by one bin's "_source" or lidar function carries over to the following bins that
                // set neither.
                string source = CanOrBluetoothSourceType.CanDatabase.ToString();
                string multiplexorSignalAttributes = "";
                float multiplexorValue = 0;
                string multiplexorName = "";
                foreach (XElement binElement in from e in binsElement.Elements() where string.Equals(e.Name.LocalName, "bin") select e)
                {
                    // binIsUsable holds true while the bin is usable. Any unparsable bus, id or
                    // dlc sets it false, and only bins still true are added.
                    bool binIsUsable = true;
                    // A missing id or dlc stays -1. LoadSignalAttributesFromString checks for a
                    // Dlc of -1 and then leaves the channel's DLC unchanged.
                    identifier = -1;
                    dlc = -1;
                    multiplexorSignalAttributes = "";
                    multiplexorValue = 0;
                    multiplexorName = "";
                    // A bin with no bus attribute is put on bus 0.
                    int bus = 0;
                    foreach (XAttribute attribute in binElement.Attributes())
                    {
                        switch (attribute.Name.LocalName)
                        {
                            case "bus":
                                if (!int.TryParse(attribute.Value, out bus))
                                {
                                    binIsUsable = false;
                                }
                                break;
                            case "id":
                                // The id must be "0x" followed by hex that fits an int. For
                                // example, "0x1A0" gives 416, and "0x80000123" parses with bit 31
                                // set, which later marks the frame as extended.
                                if (attribute.Value.StartsWith("0x") && (int.TryParse(attribute.Value.Remove(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out identifier)))
                                {
                                    continue;
                                }
                                binIsUsable = false;
                                break;
                            case "dlc":
                                if (!int.TryParse(attribute.Value, out dlc))
                                {
                                    binIsUsable = false;
                                }
                                break;
                            case "function":
                                // Any function value that starts with "lidar_" switches source to
                                // Lidar. Other function values leave source unchanged.
                                if (attribute.Value.StartsWith("lidar_"))
                                {
                                    source = CanOrBluetoothSourceType.Lidar.ToString();
                                }
                                break;
                            case "_source":
                                source = attribute.Value;
                                break;
                            case "_multiplexorName":
                                multiplexorName = attribute.Value;
                                break;
                        }
                    }

                    if (!binElement.IsEmpty)
                    {
                        // Only the first "multiplexed" child is read. Without one, the bin keeps
                        // an empty signal string, value 0 and whatever name came from
                        // "_multiplexorName".
                        XElement multiplexedElement = binElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "multiplexed"));
                        if (multiplexedElement != null)
                        {
                            foreach (XAttribute attribute in multiplexedElement.Attributes())
                            {
                                switch (attribute.Name.LocalName)
                                {
                                    case "signal":
                                        multiplexorSignalAttributes = attribute.Value;
                                        break;
                                    case "match":
                                        // match is parsed with the current culture. If it fails to
                                        // parse, multiplexorValue stays 0.
                                        if (float.TryParse(attribute.Value, out float parsed))
                                        {
                                            multiplexorValue = parsed;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    if (binIsUsable)
                    {
                        vciBins.Add(new VciBin(bus, identifier, dlc, source, multiplexorSignalAttributes, multiplexorValue, multiplexorName));
                    }
                }
            }

            /// <summary>
            /// Decides whether the maximum and minimum read for a channel hold a real range. If
            /// they equal the full range of the data format and bit length, both are set to 0,
            /// meaning no range. Otherwise a reversed pair is swapped so that maximum is not below
            /// minimum.
            /// </summary>
            internal static void GetCanChannelMaxMinValues(DataFormat dataFormat, uint length, ref double maximum, ref double minimum)
            {
                double parsedMax = 0, parsedMin = 0;
                ulong tmpMax = 0u;

                switch (dataFormat)
                {
                    case DataFormat.Double:
                        parsedMax = double.MaxValue;
                        parsedMin = double.MinValue;
                        break;
                    case DataFormat.Float:
                        parsedMax = float.MaxValue;
                        parsedMin = float.MinValue;
                        break;
                    // Builds a mask of length one-bits. For example, length 8 gives 255, with a
                    // minimum of 0.
                    case DataFormat.Unsigned:
                        tmpMax = 0uL;
                        for (int i = 0; i < length; i++)
                        {
                            tmpMax <<= 1;
                            tmpMax |= 1uL;
                        }
                        parsedMax = tmpMax;
                        parsedMin = 0;
                        break;
                    case DataFormat.OnesComplement:
                    // Uses length - 1 bits for the magnitude. For length 8, the maximum is 127;
                    // Signed then gives -128 and OnesComplement gives -127.
                    case DataFormat.Signed:
                        tmpMax = 0uL;
                        for (int i = 0; i < (length - 1); i++)
                        {
                            tmpMax <<= 1;
                            tmpMax |= 1uL;
                        }
                        parsedMax = tmpMax;
                        if (dataFormat == DataFormat.Signed)
                        {
                            parsedMin = -(double)(tmpMax + 1);
                        }
                        else
                        {
                            parsedMin = -parsedMax;
                        }
                        break;
                }

                // Both limits are converted to text and back with the current culture before they
                // are compared with the values the caller read.
                parsedMax = double.Parse(parsedMax.ToString());
                parsedMin = double.Parse(parsedMin.ToString());

                // Example: an Unsigned 8-bit channel read with minimum 0 and maximum 255 matches
                // the full range, so both become 0.
                if (Racelogic.Core.Maths.Compare(maximum, parsedMax) == ValueIs.Equal && Racelogic.Core.Maths.Compare(minimum, parsedMin) == ValueIs.Equal)
                {
                    // They are the same value, so no range has been specified
                    maximum = 0;
                    minimum = 0;
                    return;
                }
                // Example: a minimum of 10 and a maximum of 5 become 5 and 10. Other values are
                // kept as they are.
                if (maximum < minimum)
                {
                    double temp = minimum;
                    minimum = maximum;
                    maximum = temp;
                }
            }

            /// <summary>
            /// Fills canChannel from either a seven-field comma-separated string or, when there is
            /// no comma, Base64 data. It returns true only when one of the two forms is accepted.
            /// When vciBin is given, its identifier and DLC are copied onto the channel.
            /// </summary>
            public static bool LoadSignalAttributesFromString(string attributes, VciBin vciBin, ref CanFdFullSignal canChannel, ProductType product)
            {
                bool parsed = false;
                if (attributes.Contains(','))
                {
                    string[] vals = attributes.Split(',');
                    // Field order: hex mode with a "0x" prefix, length, start bit, scale, offset,
                    // minimum, maximum. Every field is checked before anything is assigned, so a
                    // string with the wrong count or a bad field leaves canChannel unchanged and
                    // returns false.
                    if (vals.Length == 7 && int.TryParse(vals[1], out int parsedInt) && int.TryParse(vals[2], out parsedInt) && double.TryParse(vals[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double parsedDouble) && double.TryParse(vals[4], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsedDouble) && double.TryParse(vals[5], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsedDouble) && double.TryParse(vals[6], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsedDouble) && vals[0].StartsWith("0x") && int.TryParse(vals[0].Remove(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int mode))
                    {
                        parsed = true;
                        // Mode bit 0x80 selects MSB byte order, otherwise LSB. The format bits are
                        // checked in the order 0x40, 0x20, 0x02, 0x01, so when several are set the
                        // last match wins, with Float first. If none is set, DataFormat keeps its
                        // existing value.
                        canChannel.ByteOrder = (mode & 0x80) == 0x80 ? ByteOrder.MSB : ByteOrder.LSB;
                        if ((mode & 0x40) == 0x40)
                        {
                            canChannel.DataFormat = DataFormat.Signed;
                        }
                        if ((mode & 0x20) == 0x20)
                        {
                            canChannel.DataFormat = DataFormat.OnesComplement;
                        }
                        if ((mode & 0x02) == 0x02)
                        {
                            canChannel.DataFormat = DataFormat.Double;
                        }
                        if ((mode & 0x01) == 0x01)
                        {
                            canChannel.DataFormat = DataFormat.Float;
                        }
                        canChannel.IsEncrypted = (mode & 0x04) == 0x04;
                        // Scale, offset and limits are parsed with the invariant culture, so a dot
                        // is always the decimal separator.
                        canChannel.Length = byte.Parse(vals[1]);
                        canChannel.StartBit = uint.Parse(vals[2]);
                        canChannel.Scale = double.Parse(vals[3], CultureInfo.InvariantCulture);
                        canChannel.Offset = double.Parse(vals[4], CultureInfo.InvariantCulture);
                        double min = double.Parse(vals[5], CultureInfo.InvariantCulture);
                        double max = double.Parse(vals[6], CultureInfo.InvariantCulture);
                        // Reads the raw minimum and maximum and lets GetCanChannelMaxMinValues
                        // turn a full-range pair into 0 and 0, or swap a reversed pair.
                        GetCanChannelMaxMinValues(canChannel.DataFormat, canChannel.Length, ref max, ref min);
                        canChannel.Minimum = min;
                        canChannel.Maximum = max;
                        if (vciBin != null)
                        {
                            // Bit 31 of the bin identifier marks an extended frame, and the lower
                            // 31 bits are the identifier. The DLC is only copied when the bin had
                            // one, meaning it is not -1.
                            canChannel.IsExtended = (vciBin.Identifier & 0x80000000) == 0x80000000;
                            canChannel.Identifier = (uint)(vciBin.Identifier & int.MaxValue);
                            if (vciBin.Dlc != -1)
                            {
                                canChannel.DataLengthCode = (byte)vciBin.Dlc;
                            }
                        }

                        // LSB start bits are renumbered by mirroring the byte index while keeping
                        // the bit within the byte. HD1 mirrors within DataLengthCode bytes: with
                        // DLC 8 and start bit 10 (byte 1, bit 2), add is 64 - 8 - 16 = 40, giving
                        // 50 (byte 6, bit 2).
                        if (canChannel.ByteOrder == ByteOrder.LSB)
                        {
                            if (product == ProductType.HD1)
                            {
                                short add = (short)((canChannel.DataLengthCode * 8) - 8 - (canChannel.StartBit / 8) * 16);
                                canChannel.StartBit = (uint)((short)canChannel.StartBit + add);
                            }
                            else
                            {
                                // Other products always mirror within an 8-byte frame: start bit 3
                                // becomes 59 and start bit 10 becomes 50, whatever the DLC.
                                int add = 56 - (int)(canChannel.StartBit / 8) * 16;
                                add += (int)canChannel.StartBit;
                                canChannel.StartBit = (uint)add;
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        // Text without a comma is taken as Base64. If decoding throws
                        // FormatException, nothing is assigned and false is returned.
                        byte[] data = Convert.FromBase64String(attributes);
                        canChannel.EncryptedData = data;
                        if (vciBin != null)
                        {
                            canChannel.IsExtended = (vciBin.Identifier & 0x80000000) == 0x80000000;
                            canChannel.Identifier = (uint)(vciBin.Identifier & int.MaxValue);
                            if (vciBin.Dlc != -1)
                            {
                                canChannel.DataLengthCode = (byte)vciBin.Dlc;
                            }
                        }
                        parsed = true;
                    }
                    catch (FormatException)
                    {
                    }
                }

                // True means the channel was filled from one of the two forms. False leaves
                // canChannel as it was passed in.
                return parsed;
            }
        }
    }
}
