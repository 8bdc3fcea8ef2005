/*
 * Writes the CAN bus, VCI, Bluetooth, GNSS and serial sections of a settings XML document. Every
 * method is a static member of the nested Save class and takes the caller's XmlWriter. Each one
 * opens its element, writes attributes and children from the settings objects, and closes it, so
 * the writer must already be inside the intended parent element. ProductType.HD1 changes the
 * output in several places: it adds CAN FD attributes, writes VCI channels with a bus attribute
 * instead of bins, and omits some Bluetooth and GNSS content. Non-HD1 VCI channels refer to bins
 * by their position in the list given to SaveVciBins, so the bins and the channels must be written
 * from the same list.
 */
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.DataSource;
using Racelogic.FileRoutines;
using Racelogic.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Xml;


using Racelogic.CanPackage;

using static ZenveTec.Settings.ISceneSettings;

namespace ZenveTec.Settings
{
    #region Save
    public static partial class FileRoutines
    {
        public static partial class Save
        {
            /// <summary>
            /// Writes one "bus&lt;N&gt;" element, named from canBus, so canBus 1 gives "bus1". When
            /// canSettings is null the element is written empty, with no enabled attribute and no
            /// children. vboxSource selects the fia and vbox children, and product selects the FD
            /// attributes and the motec_i2_sync behaviour. Child order follows the statement order
            /// below, and the can_gateway element comes last.
            /// </summary>
            private static void SaveCanBus(XmlWriter writer, int canBus, CanSettings canSettings, VboxSourceType vboxSource, OledFlags oled, ProductType product)
            {
                // Writes one msg child for an enabled output. msgid is the fixed slot number the
                // caller passes in, and canid is ExtendedIdentifier as eight upper-case hex
                // digits, so an identifier of 769 becomes "0x00000301".
                void WriteMelmevoCanOutput(int i, MelmevoCanOutput output) 
                {
                    // A null output and a disabled output are both skipped. The remaining msg
                    // elements keep their slot numbers, so the msgid values can have gaps, for
                    // example 0, 1, 5.
                    if (output?.IsEnabled == true)
                    {
                        writer.WriteStartElement("msg");
                        writer.WriteAttributeString("msgid", i.ToString());
                        writer.WriteAttributeString("canid", "0x" + output.ExtendedIdentifier.ToString("X8"));
                        writer.WriteEndElement();
                    }
                }

                writer.WriteStartElement($"bus{canBus}");

                if (canSettings is not null)
                {
                    // bool.ToString gives "True" or "False", so ToLower is needed for the
                    // lower-case "true"/"false" that the rest of the file writes.
                    writer.WriteAttributeString("enabled", canSettings.IsBusEnabled.ToString().ToLower());
                    writer.WriteStartElement("system");
                    // With the gateway on, the bus runs at the Melmevo rate with acks and
                    // termination forced on, and the vehicle-side rate, acks and termination move
                    // to the can_gateway element written at the end.
                    writer.WriteAttributeString("rate", canSettings.UseCanGateway ? ((int)canSettings.MelmevoBaudRate).ToString() : ((int)canSettings.BaudRate).ToString());
                    writer.WriteAttributeString("sample_point", "-1.00");
                    writer.WriteAttributeString("acks", canSettings.UseCanGateway ? true.ToString().ToLower() : canSettings.SendAcknowledge.ToString().ToLower());
                    writer.WriteAttributeString("termination", canSettings.UseCanGateway ? true.ToString().ToLower() : canSettings.IsTerminated.ToString().ToLower());
                    // Only HD1 gets canfd, drate and dsample_point on the system element. Every
                    // other product gets just rate, sample_point, acks and termination.
                    if (product == ProductType.HD1)
                    {
                        writer.WriteAttributeString("canfd", canSettings.IsFdEnabled.ToString().ToLower());
                        writer.WriteAttributeString("drate", DataRateToInt(canSettings.DataRate).ToString());
                        writer.WriteAttributeString("dsample_point", "-1.00");
                    }
                    writer.WriteEndElement();

                    // With writeWhenFalse false, a disabled feature still produces the element,
                    // just without an enabled attribute, for example a bare <dump />. The same
                    // pattern is used for tf099, fia and demon.
                    WriteElementWithEnabledAttribute(writer, "dump", canSettings.IsLogging, false, true);

                    WriteElementWithEnabledAttribute(writer, "tf099", canSettings.IsTf099Enabled, false, true);

                    // The rloutput element is written in every mode. In CanModeType.Vci mode it
                    // stays empty and has no enabled attribute.
                    writer.WriteStartElement("rloutput");
                    if (canSettings.Mode != CanModeType.Vci)
                    {
                        writer.WriteAttributeString("enabled", "true");

                        // Slot numbers are hard-wired to particular settings properties, and they
                        // are what ends up in msgid. Changing a number here changes which output
                        // the file associates with that slot.
                        WriteMelmevoCanOutput(0, canSettings.MelmevoCanOutput0x301);
                        WriteMelmevoCanOutput(1, canSettings.MelmevoCanOutput0x302);
                        WriteMelmevoCanOutput(2, canSettings.MelmevoCanOutput0x303);
                        WriteMelmevoCanOutput(3, canSettings.MelmevoCanOutput0x304);
                        WriteMelmevoCanOutput(4, canSettings.MelmevoCanOutput0x305);

                        WriteMelmevoCanOutput(5, canSettings.PltOverCan);
                        WriteMelmevoCanOutput(6, canSettings.LapTimingOverCan);
                        WriteMelmevoCanOutput(7, canSettings.LapBeaconOverCan);
                        
                        WriteMelmevoCanOutput(8, canSettings.VideoOverCan);
                        WriteMelmevoCanOutput(9, canSettings.MotecOverCan);
                        // Slot 10 is written only when IsOledCanSupported is true. Otherwise
                        // OledOverCan is ignored even if it is enabled.
                        if (canSettings.IsOledCanSupported)
                        {
                            WriteMelmevoCanOutput(10, canSettings.OledOverCan);
                        }
                    }
                    writer.WriteEndElement();

                    writer.WriteStartElement("leddar");
                    int index = 0;
                    // The break after the first device means at most one device element is
                    // written, with index 0, however many Lidar signals exist. The id_cnt and
                    // id_data values are constants, not taken from the signal.
                    foreach (CanSignal lidarSignal in canSettings.Signals.Where(s => s.Source == CanOrBluetoothSourceType.Lidar))
                    {
                        writer.WriteStartElement("device");
                        writer.WriteAttributeString("index", index.ToString());
                        index++;
                        writer.WriteAttributeString("id_cnt", "0x00000751");
                        writer.WriteAttributeString("id_data", "0x00000750");
                        writer.WriteEndElement();
                        break;
                    }
                    writer.WriteEndElement();

                    WriteElementWithEnabledAttribute(writer, "fia", vboxSource == VboxSourceType.Fia, false, true);
                    
                    WriteElementWithEnabledAttribute(writer, "vbox", vboxSource == VboxSourceType.VBox, false, false);
                    if (vboxSource == VboxSourceType.VBox)
                    {
                        writer.WriteAttributeString("req_msgs", "0x" + 0x0800031E.ToString("X8"));
                        writer.WriteAttributeString("check_ms", "5");
                    }
                    writer.WriteEndElement();

                    WriteElementWithEnabledAttribute(writer, "demon", canSettings.IsDemonEnabled, false, true);

                    // motec_i2_sync appears only when a MotecOverCan output object exists. A
                    // disabled sync writes enabled="false" for non-HD1 products, but for HD1 the
                    // attribute is omitted.
                    if ( canSettings.MotecOverCan is not null )
                    {
                        WriteElementWithEnabledAttribute(writer, "motec_i2_sync", canSettings.MotecI2SyncEnabled, product != ProductType.HD1, true);
                    }

                    // can_gateway appears only in gateway mode. It carries the vehicle-side rate,
                    // acks and termination that the system element replaced with the forced values
                    // above, and it repeats the MelmevoBaudRate rate.
                    if (canSettings.UseCanGateway)
                    {
                        writer.WriteStartElement("can_gateway");
                        writer.WriteAttributeString("rate", ((int)canSettings.BaudRate).ToString());
                        writer.WriteAttributeString("melmevobaudrate", ((int)canSettings.MelmevoBaudRate).ToString());
                        writer.WriteAttributeString("acks", canSettings.SendAcknowledge.ToString().ToLower());
                        writer.WriteAttributeString("termination", canSettings.IsTerminated.ToString().ToLower());
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }

            /// <summary>
            /// Non-HD1 products write bins first and then channels that point into those bins by
            /// index. HD1 writes channels only, each with its own bus number. A null
            /// elementOrGroupCanSignals means the channels come from the scene's CanSettings
            /// objects rather than from a supplied list.
            /// </summary>
            private static void SaveVci(XmlWriter writer, ISceneSettings sceneSettings, List<VciBin> vciBins, List<CanSignal> elementOrGroupCanSignals, ProductType product)
            {
                writer.WriteStartElement("vci");

                if (product != ProductType.HD1)
                {
                    SaveVciBins(writer, vciBins);
                    SaveVciChannels(writer, sceneSettings, vciBins, elementOrGroupCanSignals, product);
                }
                else
                {
                    SaveHd1VciChannels(writer, sceneSettings, elementOrGroupCanSignals);
                }

                writer.WriteEndElement();
            }

            /// <summary>
            /// Nothing is written for an empty list. Each bin's "bin" attribute is its list
            /// position, which SaveVciChannel later recovers with IndexOf. Reordering or changing
            /// the list between the two writes would therefore point channels at the wrong bins.
            /// </summary>
            private static void SaveVciBins(XmlWriter writer, List<VciBin> vciBins)
            {
                if (vciBins.Count > 0)
                {
                    writer.WriteStartElement("bins");
                    for (int i = 0; i < vciBins.Count; i++)
                    {
                        // Lidar bins are recognised only by a case-insensitive "lidar" prefix on
                        // Source. They get a function attribute instead of id, dlc and _source.
                        var isLidar = vciBins[i].Source.StartsWith("lidar", StringComparison.OrdinalIgnoreCase);
                        writer.WriteStartElement("bin");
                        writer.WriteAttributeString("bin", i.ToString());
                        writer.WriteAttributeString("bus", vciBins[i].Bus.ToString());
                        if (isLidar == false)
                        {
                            writer.WriteAttributeString("id", "0x" + vciBins[i].Identifier.ToString("X8"));
                            // A Dlc of -1 suppresses the dlc attribute. Any other value, including
                            // 0, is written.
                            if (vciBins[i].Dlc != -1)
                            {
                                writer.WriteAttributeString("dlc", vciBins[i].Dlc.ToString());
                            }
                            writer.WriteAttributeString("_source", vciBins[i].Source);
                            if (string.IsNullOrEmpty(vciBins[i].MultiplexorSignalAttributes) == false)
                            {
                                writer.WriteAttributeString("_multiplexorName", vciBins[i].MultiplexorName);
                            }
                        }
                        else
                        {
                            writer.WriteAttributeString("function", vciBins[i].Source);
                        }
                        // The multiplexed child holds the multiplexor's attribute string and the
                        // value to match. SaveVciChannel looks up multiplexed signals by these
                        // same two values plus the identifier and bus, so they must stay
                        // consistent.
                        if (string.IsNullOrEmpty(vciBins[i].MultiplexorSignalAttributes) == false)
                        {
                            writer.WriteStartElement("multiplexed");
                            writer.WriteAttributeString("signal", vciBins[i].MultiplexorSignalAttributes);
                            writer.WriteAttributeString("match", vciBins[i].MultiplexorValue.ToString());
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
            
            /// <summary>
            /// Writes one channel for a non-HD1 product, linking it to a bin from vciBins. HD1
            /// channels are written by SaveHd1VciChannels, so an HD1 call here only logs a message
            /// and writes nothing. Only signals whose MultiplexorType is not None get to the bin
            /// lookup.
            /// </summary>
            private static void SaveVciChannel(XmlWriter writer, CanSignal channel, List<VciBin> vciBins, int requiredBusNumber, ProductType product)
            {
                if (product == ProductType.HD1)
                {
                    RLLogger.GetLogger().LogShortMessage("SaveVciChannel called for HD1, this should not happen.");
                    return;
                }

                if (channel.Signal.MultiplexorType != Racelogic.DataSource.MultiplexorType.None)
                {
                    // Extended identifiers are marked by setting the top bit before comparing with
                    // a bin's Identifier. For example, an extended 0x123 becomes 0x80000123, and
                    // as an int that value is negative.
                    var id = (int)(channel.Signal.IsExtended ? channel.Signal.Identifier | 0x80000000u : channel.Signal.Identifier);
                    // The default lookup needs a bin with the same source, identifier and bus. The
                    // two branches below replace this result for multiplexed and lidar signals.
                    var vciBin = vciBins.FirstOrDefault( v => v.Source == channel.SignalSource && v.Identifier == id && v.Bus == requiredBusNumber );
                    if( channel.Signal.MultiplexorType == Racelogic.DataSource.MultiplexorType.Multiplexed )
                    {
                        // A multiplexed signal matches on identifier, on the multiplexor signal's
                        // attribute string (built the same way as the bin's), on the multiplexor
                        // value and on bus. Source is not compared.
                        vciBin = vciBins.FirstOrDefault(v => {
                            if( v.Identifier == id && string.Equals(v.MultiplexorSignalAttributes, Helper.GetSignalAttributesAsString(channel.MultiplexorSignal!.Signal, product)) )
                            {
                                if( v.MultiplexorValue == channel.Signal.Multiplexor.Value )
                                {
                                    return v.Bus == requiredBusNumber;
                                }
                            }
                            return false;
                        });
                    }
                    else if(channel.Signal.Name.StartsWith("lidar_"))
                    {
                        // A signal whose name starts with "lidar_" matches only by comparing the
                        // bin's Source with Helper.GetLidarBinName. Identifier and bus are
                        // ignored.
                        vciBin = vciBins.FirstOrDefault(v => string.Equals(v.Source, Helper.GetLidarBinName(channel.Signal.Name)));
                    }
                    // When no bin matches, the channel is silently left out. No element is written
                    // and nothing is reported.
                    if( vciBin is not null)
                    {
                        writer.WriteStartElement("channel");
                        writer.WriteAttributeString("name", channel.Signal.Name);
                        writer.WriteAttributeString("units",channel.Signal.Units);
                        writer.WriteAttributeString("bin", vciBins.IndexOf(vciBin).ToString());
                        writer.WriteAttributeString("signal", Helper.GetSignalAttributesAsString(channel.Signal, product));
                        writer.WriteEndElement();
                    }
                }
            }

            /// <summary>
            /// Writes the HD1 channels element, where each channel carries its own bus number
            /// instead of a bin reference. Bus 1 is used for signals found in CanSettings2, and bus
            /// 0 for everything else.
            /// </summary>
            private static void SaveHd1VciChannels(XmlWriter writer, ISceneSettings sceneSettings, List<CanSignal> elementOrGroupCanSignals)
            {
                // Works out the bus from which collection holds the signal. It checks both the
                // plain and the multiplexor signals of CanSettings2 and returns 0 for anything not
                // found there.
                int ElementSignalBus(CanSignal channel)
                {
                    if (sceneSettings.CanSettings2.Signals.Contains(channel) || sceneSettings.CanSettings2.MultiplexorSignals.Contains(channel))
                    {
                        return 1;
                    }
                    return 0;
                }
                // Takes the bus of the first listed signal whose MultiplexorSignal is the given
                // one, so the signal is written on the same bus as that signal. The foreach
                // returns on its first match. If no listed signal refers to it, its own membership
                // decides.
                int MultiplexorBus(CanSignal multiplexor)
                {
                    foreach (var parent in elementOrGroupCanSignals.Where(c => c.MultiplexorSignal == multiplexor))
                    {
                        return ElementSignalBus(parent);
                    }
                    return ElementSignalBus(multiplexor);
                }

                // Checks the supplied list first, then CanSettings, then CanSettings2, and returns
                // true at the first collection with a valid signal. It returns false only when
                // none of the three has a valid signal.
                bool HasSignalsToSave()
                {
                    if ((elementOrGroupCanSignals is null) || !elementOrGroupCanSignals.Any(c => c.IsValid))
                    {
                        if (!sceneSettings.CanSettings.Signals.Any(c => c.IsValid))
                        {
                            return sceneSettings.CanSettings2.Signals.Any(c => c.IsValid);
                        }
                        return true;
                    }
                    return true;
                }

                void SaveHd1VciChannel(CanSignal signal, int bus)
                {
                    // Returns true for an empty array as well as for an all-zero one.
                    bool HasOnlyZeros(byte[] bytes)
                    {
                        foreach (var b in bytes)
                        {
                            if (b != 0)
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    // Marks extended identifiers by setting the top bit, as SaveVciChannel does.
                    uint id()
                    {
                        if (signal.Signal.IsExtended)
                        {
                            return signal.Signal.Identifier | 0x80000000u;
                        }
                        return signal.Signal.Identifier;
                    }
                    // The names Load.LoadHd1VciChannels reads: "None", "Standard" for a multiplexor,
                    // and "M<value>,<value>" for a multiplexed signal.
                    string mplex()
                    {
                        if (signal.Signal.MultiplexorType == Racelogic.DataSource.MultiplexorType.Multiplexor)
                            return "Standard";
                        if (signal.Signal.MultiplexorType == Racelogic.DataSource.MultiplexorType.Multiplexed)
                            return $"M{(int)signal.Signal.Multiplexor.GetValueOrDefault()},{signal.Signal.Multiplexor}";
                        return "None";
                    }

                    writer.WriteStartElement("channel");
                    writer.WriteAttributeString("name", signal.Signal.Name);
                    writer.WriteAttributeString("units", signal.Signal.Units);
                    writer.WriteAttributeString("bus", $"{bus}");
                    // A signal whose EncryptedData is present, non-empty and not all zero gets
                    // scale, offset, max and min instead of id and dlc. Any other signal gets its
                    // identifier and data length code instead.
                    if ((signal.Signal.EncryptedData != null) && (signal.Signal.EncryptedData.Length > 0) && !HasOnlyZeros(signal.Signal.EncryptedData))
                    {
                        // Interpolated numbers use the current culture's formatting, so the
                        // decimal separator in the file depends on the machine's regional
                        // settings.
                        writer.WriteAttributeString("scale", $"{signal.Signal.Scale}");
                        writer.WriteAttributeString("offset", $"{signal.Signal.Offset}");
                        writer.WriteAttributeString("max", $"{signal.Signal.Maximum}");
                        writer.WriteAttributeString("min", $"{signal.Signal.Minimum}");
                    }
                    else
                    {
                        // The identifier is written in decimal, not hex. An extended 0x100 becomes
                        // 0x80000100 and is written as "2147483904".
                        writer.WriteAttributeString("id", id().ToString());
                        writer.WriteAttributeString("dlc", $"{signal.Signal.DataLengthCode}");
                    }
                    writer.WriteAttributeString("mplex", mplex());
                    writer.WriteAttributeString("signal", Helper.GetSignalAttributesAsString(signal.Signal, ProductType.HD1));
                    
                    writer.WriteAttributeString("source", signal.SignalSource);

                    writer.WriteEndElement(); // vci/channels/channel
                }


                // When no valid signal exists in any of the three places, the channels element is
                // left out entirely instead of being written empty.
                if (!HasSignalsToSave())
                {
                    return;
                }
                writer.WriteStartElement("channels");

                if (elementOrGroupCanSignals is null)
                {
                    if (sceneSettings.GeneralSettings.Logging.IncludeDriverInfoFromCan)
                    {
                        MessageBox.Show("TO DO - add driver info from CAN to HD1");
                    }
                    // In the scene-wide case, multiplexors in use are written before the valid
                    // signals. CanSettings is written first on bus 0, then CanSettings2 on bus 1.
                    foreach (var channel in sceneSettings.CanSettings.MultiplexorSignalsInUse)
                    {
                        SaveHd1VciChannel(channel, 0);
                    }
                    foreach (var channel in sceneSettings.CanSettings.Signals.Where(c => c.IsValid))
                    {
                        SaveHd1VciChannel(channel, 0);
                    }
                    foreach (var channel in sceneSettings.CanSettings2.MultiplexorSignalsInUse)
                    {
                        SaveHd1VciChannel(channel, 1);
                    }
                    foreach (var channel in sceneSettings.CanSettings2.Signals.Where(c => c.IsValid))
                    {
                        SaveHd1VciChannel(channel, 1);
                    }
                }
                else
                {
                    // For a supplied list, plain signals come first and take their bus through
                    // MultiplexorBus. Multiplexor and multiplexed signals come after and use their
                    // own membership.
                    foreach (var channel in elementOrGroupCanSignals.Where(c => c.MultiplexorType == Racelogic.DataSource.MultiplexorType.None))
                    {
                        SaveHd1VciChannel(channel, MultiplexorBus(channel));
                    }
                    foreach (var channel in elementOrGroupCanSignals.Where(c => c.MultiplexorType != Racelogic.DataSource.MultiplexorType.None))
                    {
                        SaveHd1VciChannel(channel, ElementSignalBus(channel));
                    }
                }
                writer.WriteEndElement();
            }

            /// <summary>
            /// Writes the non-HD1 channels element only when at least one bin exists, since every
            /// channel needs a bin index. Signals with no matching bin are dropped one by one
            /// inside SaveVciChannel.
            /// </summary>
            private static void SaveVciChannels(XmlWriter writer, ISceneSettings sceneSettings, List<VciBin> vciBins, List<CanSignal> elementOrGroupCanSignals, ProductType product)
            {
                void SaveChannels(CanSettings canSettings, int busNumber)
                {
                    foreach (var channel in canSettings.Signals.Where(g => g.IsValid))
                    {
                        SaveVciChannel(writer, channel, vciBins, busNumber, product);
                    }
                }

                if (vciBins.Count > 0)
                {
                    writer.WriteStartElement("channels");
                    if (elementOrGroupCanSignals is null)
                    {
                        // When driver info from CAN is enabled, the driver-info signal is written
                        // before the bus 0 signals and looked up on bus 0.
                        if (sceneSettings.GeneralSettings.Logging.IncludeDriverInfoFromCan)
                        {
                            SaveVciChannel(writer, sceneSettings.CanSettings.DriverInfoSignal, vciBins, 0, product);
                        }
                        SaveChannels(sceneSettings.CanSettings, 0);
                        if (product == ProductType.HD1)
                        {
                            SaveChannels(sceneSettings.CanSettings2, 1);
                        }
                    }
                    else
                    {
                        // Every supplied signal is matched against bus 0 bins.
                        foreach (var channel in elementOrGroupCanSignals)
                        {
                            SaveVciChannel(writer, channel, vciBins, 0, product);
                        }
                    }
                    writer.WriteEndElement();
                }
            }

            /// <summary>
            /// There are three possible outcomes: enabled="true", enabled="false" when
            /// writeWhenFalse is set, or no attribute at all. With writeEndElement false the
            /// element stays open, and the caller must add its attributes and then close the
            /// element itself.
            /// </summary>
            private static void WriteElementWithEnabledAttribute(XmlWriter writer, string elementName, bool isEnabled, bool writeWhenFalse = false, bool writeEndElement = true)
            {
                writer.WriteStartElement(elementName);
                if (isEnabled)
                {
                    writer.WriteAttributeString("enabled", "true");
                }
                else if (writeWhenFalse)
                {
                    writer.WriteAttributeString("enabled", "false");
                }
                if (writeEndElement)
                {
                    writer.WriteEndElement();
                }
            }

            /// <summary>
            /// Writes the bluetooth element, using the attribute name "enable" rather than
            /// "enabled". HD1 gets only the hrm child, while other products also get acs224 and
            /// obd.
            /// </summary>
            internal static void Bluetooth(XmlWriter writer, IBluetoothSettings blueTooth, ObdSettings obd, ProductType product)
            {
                writer.WriteStartElement("bluetooth");
                
                if (product != ProductType.HD1)
                {
                    writer.WriteStartElement("acs224");
                    writer.WriteAttributeString("enable", blueTooth.IsButtonEnabled ? "true" : "false");
                    writer.WriteEndElement();
                }

                writer.WriteStartElement("hrm");
                writer.WriteAttributeString("enable", blueTooth.IsHeartRateMonitorEnabled ? "true" : "false");
                writer.WriteEndElement();

                if (product != ProductType.HD1)
                {
                    writer.WriteStartElement("obd");
                    writer.WriteAttributeString("enable", blueTooth.IsObdEnabled ? "true" : "false");
                    if (blueTooth.IsObdEnabled)
                    {
                        // OBD channels are written only when OBD is enabled. Each slot is the
                        // signal's list index, and pid is formatted as two hex digits, so 12
                        // becomes "0x0C".
                        for (int i = 0; i < obd.Signals.Count; i++)
                        {
                            writer.WriteStartElement("channel");
                            writer.WriteAttributeString("slot", i.ToString());
                            writer.WriteAttributeString("pid", $"0x{obd.Signals[i].Pid:X2}");
                            writer.WriteAttributeString("priority", obd.Signals[i].Priority.ToString());
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            /// <summary>
            /// HD1 always gets an empty gnss element. For other products, VideoVBox chooses the
            /// engine element name, and both choices produce the same contents. An unhandled type
            /// throws after gnss has been opened, which leaves the writer inside that element.
            /// </summary>
            private static void Gnss(XmlWriter writer, GnssSettings gnss, ProductType product)
            {
                writer.WriteStartElement("gnss");
                if(product != ProductType.HD1)
                {
                    switch (gnss.VideoVBox)
                    {
                        case VideoVBoxType.Vvb10Hz_UBlox:
                            SaveUblox(writer, gnss);
                            break;
                        case VideoVBoxType.Vvb20Hz_Hemisphere:
                            SaveHemisphere(writer, gnss);
                            break;
                        default:
                            throw new NotImplementedException("SaveGnss - VideoVBoxType not handled.");
                    }
                }
                writer.WriteEndElement();
            }
            /// <summary>
            /// DgpsModeType.None writes no dgps element at all. Any enum value not listed here is
            /// written as mode "none".
            /// </summary>
            private static void SaveDgpsMode(XmlWriter writer, DgpsModeType dgpsMode)
            {
                if (dgpsMode != DgpsModeType.None)
                {
                    writer.WriteStartElement("dgps");

                    switch (dgpsMode)
                    {
                        case DgpsModeType.FortyCm_Rtcm:
                            writer.WriteAttributeString("mode", "rtcm");
                            break;
                        case DgpsModeType.TwentyCm_Rtk:
                            writer.WriteAttributeString("mode", "rtk");
                            break;
                        case DgpsModeType.Sbas:
                            writer.WriteAttributeString("mode", "sbas");
                            break;
                        default:
                            writer.WriteAttributeString("mode", "none");
                            break;
                    }

                    writer.WriteEndElement();
                }
            }
            /// <summary>
            /// classId and id are written as at least two upper-case hex digits, and period in
            /// decimal. For example, classId 1 and id 53 become "0x01" and "0x35".
            /// </summary>
            private static void SaveGnssMessage(XmlWriter writer, int classId, int id, int period)
            {
                writer.WriteStartElement("msg");
                string classIdStr = "0x" + classId.ToString("X2");
                string idStr = "0x" + id.ToString("X2");

                writer.WriteAttributeString("class", classIdStr);
                writer.WriteAttributeString("id", idStr);
                writer.WriteAttributeString("period", period.ToString());

                writer.WriteEndElement(); // End of msg
            }
            private static void SaveGnssPort(XmlWriter writer, int id, int baud)
            {
                writer.WriteStartElement("port");

                writer.WriteAttributeString("id", id.ToString());
                writer.WriteAttributeString("baud", baud.ToString());
                
                writer.WriteEndElement(); // End of port
            }
            /// <summary>
            /// Reuses SaveUblox in full, so the only difference in the output is the root element
            /// name.
            /// </summary>
            private static void SaveHemisphere(XmlWriter writer, GnssSettings gnss) => SaveUblox(writer, gnss, "hemisphere");

            /// <summary>
            /// Writes the GNSS defaults block under an element named by engine. Tracking,
            /// navigation, sbas, dgps, the port and the message lists are written in that order.
            /// Only the tracking, navigation, sbas and dgps values come from settings, while the
            /// port and message entries are constants.
            /// </summary>
            private static void SaveUblox(XmlWriter writer, GnssSettings gnss, string engine = "ublox")
            {
                writer.WriteStartElement(engine);

                //===============================================================================
                writer.WriteStartElement("defaults");

                writer.WriteStartElement("tracking");

                writer.WriteStartElement("sbas");
                writer.WriteAttributeString("reserved", gnss.SatelliteSettings.SbasTrackingReserved.ToString());
                writer.WriteAttributeString("maximum", gnss.SatelliteSettings.SbasTrackingMaximum.ToString());
                writer.WriteEndElement(); // End of sbas
                
                writer.WriteStartElement("gps");
                writer.WriteAttributeString("reserved", gnss.SatelliteSettings.GpsTrackingReserved.ToString());
                writer.WriteAttributeString("maximum", gnss.SatelliteSettings.GpsTrackingMaximum.ToString());
                writer.WriteEndElement(); // End of gps

                writer.WriteEndElement(); // End of tracking
                
                writer.WriteStartElement("navigation");
                writer.WriteAttributeString("period", gnss.SatelliteSettings.NavigationPeriod.ToString());
                writer.WriteAttributeString("dyn_mode", gnss.SatelliteSettings.DynamicMode);
                // The sats attribute packs both limits into one string, so Minimum 4 and Maximum
                // 12 give "(4,12)".
                writer.WriteAttributeString("sats", $"({gnss.SatelliteSettings.Minimum},{gnss.SatelliteSettings.Maximum})");
                writer.WriteAttributeString("min_elevation", gnss.SatelliteSettings.MinimumElevation.ToString());
                writer.WriteEndElement(); // End of navigation

                writer.WriteStartElement("sbas");
                // The boolean becomes 0 or 1 in two-digit hex, giving "0x01" or "0x00". usage
                // below is the SbasUsage enum cast to int, formatted the same way.
                writer.WriteAttributeString("mode", $"0x{(gnss.SatelliteSettings.SbasEnabled? 1:0):X2}");
                writer.WriteAttributeString("usage", $"0x{(int)gnss.SatelliteSettings.SbasUsage:X2}");
                writer.WriteAttributeString("scanmode2", "0x00");
                writer.WriteAttributeString("scanmode1", "0x00000000");
                writer.WriteEndElement(); // End of sbas

                SaveDgpsMode(writer, gnss.DgpsMode);

                SaveGnssPort(writer, 1, 9600);
                
                writer.WriteStartElement("msgs_main");
                SaveGnssMessage(writer, 1, 7, 100);
                writer.WriteEndElement(); // End of msgs_main

                // msgs_session is always written, and always empty.
                writer.WriteStartElement("msgs_session");
                writer.WriteEndElement(); // End of msgs_session

                writer.WriteStartElement("msgs_diagnostic");
                SaveGnssMessage(writer, 1, 7, 500);
                SaveGnssMessage(writer, 1, 53, 1000);
                writer.WriteEndElement(); // End of msgs_diagnostic

                // End of defaults
                writer.WriteEndElement();
                //===============================================================================
                // End of ublox
                writer.WriteEndElement();
            }

            /// <summary>
            /// Writes the serial element with at most one child, chosen by SerialApplication.
            /// SerialApplicationType.None leaves the element empty. Any unhandled value throws
            /// after serial has been opened.
            /// </summary>
            private static void Serial(XmlWriter writer, SerialSettings serial, OledFlags oled)
            {
                writer.WriteStartElement("serial");
                switch (serial.SerialApplication)
                {
                    case SerialApplicationType.Oled:
                        writer.WriteStartElement("oled");
                        writer.WriteAttributeString("port", "ext");
                        writer.WriteAttributeString("txbuf_size", serial.OledTxBufferSize.ToString());
                        writer.WriteAttributeString("rxbuf_size", serial.OledRxBufferSize.ToString());
                        // The OledFlags value is cast to byte and written as two hex digits, so a
                        // flags value of 5 gives "0x05". Any bits above the low byte are lost in
                        // the cast.
                        writer.WriteAttributeString("output_flags", "0x" + ((byte)oled).ToString("X2"));
                        writer.WriteEndElement();
                        break;
                    case SerialApplicationType.VBoxComms:
                        writer.WriteStartElement("vbox");
                        writer.WriteAttributeString("port", "ext");
                        writer.WriteAttributeString("txbuf_size", serial.VboxTxBufferSize.ToString());
                        writer.WriteAttributeString("rxbuf_size", serial.VboxRxBufferSize.ToString());
                        // Both channel masks are written as eight upper-case hex digits.
                        writer.WriteAttributeString("channels_1", $"0x{serial.VBoxChannels1:X8}");
                        writer.WriteAttributeString("channels_2", $"0x{serial.VBoxChannels2:X8}");
                        writer.WriteEndElement();
                        break;
                    case SerialApplicationType.None:
                        break;
                    default:
                        throw new NotImplementedException("SaveSerial - serial application not handled.");
                }
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
