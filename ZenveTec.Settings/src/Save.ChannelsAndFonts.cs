/*
 * Writes parts of a settings export through an XmlWriter: the list of logged channels, an
 * estimated length for one line of logged data, display-range and carousel elements, and font
 * glyph images with their character tables. SaveChannels and SaveDataLineLength walk the same
 * scene settings (standard channels, optional HRM and combo-G channels, CAN buses, OBD signals,
 * maths channels), so each channel one adds is counted by the other. Fonts renders each font's
 * glyphs into a PNG under a "fonts" folder with WPF, which needs an STA thread, so rendering runs
 * either through a supplied Dispatcher or on a new STA thread that the caller waits for. While
 * rendering, each glyph's horizontal offset in the PNG is collected into a list, which Fonts then
 * writes as (code,offset) pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Racelogic.Core;
using Racelogic.DataSource;
using Racelogic.MathsChannel;
using System.Threading;
using System.Windows.Threading;
using Racelogic.Utilities;
using Racelogic.Utilities.Win;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        public static partial class Save
        {
            /// <summary>
            /// Emits one channel definition per logged value. The order is fixed: standard GNSS and
            /// recorder channels, extra channels, optional combo-G and HRM channels, CAN bus 0, CAN
            /// bus 1 on HD1 only, OBD signals, then maths channels.
            /// </summary>
            private static void SaveChannels(XmlWriter writer, ISceneSettings sceneSettings, List<VciBin> vciBins, List<XElement> dataLoggerExtraChannels, ProductType product)
            {
                // Writes the channels of one CAN bus. The bus number only takes part in the VCI
                // bin lookup, and the bin's position in vciBins becomes the index in the
                // "can.bin[n]" source string.
                void SaveCan(int bus, CanSettings canSettings)
                {
                    // canId keeps the last value set in the loop and is used only for the raw-CAN
                    // header below.
                    int canId = 0;
                    VciBin vciBin = null;

                    // The driver-info channel is written only when the logging option is on and
                    // this bus has a driver-info signal. If no bin matches, it is silently left
                    // out.
                    if (sceneSettings.GeneralSettings.Logging.IncludeDriverInfoFromCan && canSettings.DriverInfoSignal != null)
                    {
                        // Extended identifiers get the top bit set, so the 29-bit id 0x18FEF100
                        // becomes 0x98FEF100. The cast to int makes that value negative, but "X8"
                        // formatting still prints it as 98FEF100.
                        canId = canSettings.DriverInfoSignal!.Signal.IsExtended ? (int)(canSettings.DriverInfoSignal.Signal.Identifier | 0x80000000) : (int)canSettings.DriverInfoSignal.Signal.Identifier;
                        // The bin is looked up from this bus's own driver-info signal.
                        vciBin = Helper.GetVciBin(bus, canSettings.DriverInfoSignal, vciBins, product);
                        if (vciBin != null)
                        {
                            // The format takes its zero-padded width from DriverInfoDigitLength,
                            // so a length of 6 gives "UINT32: %06u".
                            SaveChannel(writer, canSettings.DriverInfoSignal.Name, canSettings.DriverInfoSignal.Name, canSettings.DriverInfoSignal.Signal.Units, $"UINT32: %0{canSettings.DriverInfoDigitLength}u", $"can.bin[{vciBins.IndexOf(vciBin)}].channel({canSettings.DriverInfoSignal.Signal.Name})");
                        }
                    }

                    // Only valid signals whose MultiplexorType is not the enum default are
                    // written. SaveDataLineLength uses the same filter, so the two stay in step.
                    foreach (var signal in canSettings.Signals.Where(r => r.IsValid && r.Signal.MultiplexorType != default))
                    {
                        canId = signal.Signal.IsExtended ? (int)(signal.Signal.Identifier | 0x80000000) : (int)signal.Signal.Identifier;

                        // On HD1 the source is addressed by signal name alone, with no VCI bin,
                        // and raw CAN logging is refused with a message box instead of writing a
                        // channel.
                        if (product == ProductType.HD1)
                        {
                            if (!signal.LogRawCan)
                            {
                                SaveChannel(writer, signal.Name, signal.Name, signal.Signal.Units, "FLOAT64: %+.6E", "can.channel(" + signal.Name + ")");
                            }
                            else
                            {
                                MessageBox.Show($"Raw CAN logging is not currently supported for channels sourced from the vehicle database on HD1. Channel {signal.Name} will not be logged as raw CAN.");
                            }
                        }
                        else
                        {
                            // Off HD1 a signal is written only if a bin matches it and it is not
                            // the driver-info signal, which was already written above, so it is
                            // not logged twice.
                            vciBin = Helper.GetVciBin(bus, signal, vciBins, product);
                            if (vciBin != null && (canSettings.DriverInfoSignal == null || !signal.Signal.Equals(canSettings.DriverInfoSignal.Signal)))
                            {
                                if (!signal.LogRawCan)
                                {
                                    SaveChannel(writer, signal.Name, signal.Name, signal.Signal.Units, "FLOAT64: %+.6E", $"can.bin[{vciBins.IndexOf(vciBin)}].channel({signal.Signal.Name})");
                                }
                                else
                                {
                                    // In raw mode the hex identifier serves as header and column
                                    // name, and the bin's raw stream is logged instead of a
                                    // decoded value.
                                    SaveChannel(writer, $"0x{canId:X8}", $"0x{canId:X8}", "NONE", "CANRAW", $"can.bin[{vciBins.IndexOf(vciBin)}].raw");
                                }
                            }
                        }
                    }
                }

                // These standard channels are written on every call, whatever the settings, and
                // SaveDataLineLength counts a fixed block of lines for them.
                SaveChannel(writer, "satellites", "sats", "rlstdchnl", "UINT32:%03u", "vbox.sats_used");
                SaveChannel(writer, "time", "time", "rlstdchnl", "TOD: %02u%02u%06.3f", "vbox.utc_ms");
                SaveChannel(writer, "latitude", "lat", "rlstdchnl", "FLOAT64: %+014.8f", "vbox.lat_degE7 scaling=0.000006");
                SaveChannel(writer, "longitude", "long", "rlstdchnl", "FLOAT64: %+014.8f", "vbox.lng_degE7 scaling=-0.000006");
                SaveChannel(writer, "velocity kmh", "velocity", "rlstdchnl", "FLOAT64: %07.3f", "vbox.speed_gnd_mps scaling=" + Helper.KmhScaling);
                SaveChannel(writer, "heading", "heading", "rlstdchnl", "FLOAT64: %07.3f", "vbox.heading_deg");
                SaveChannel(writer, "height", "height", "rlstdchnl", "FLOAT64: %+09.2f", "vbox.alt_msl_m");
                SaveChannel(writer, "vertical velocity m/s", "vert-vel", "rlstdchnl", "FLOAT64: %+08.2f", "vbox.speed_d_mps scaling=-1.0");
                SaveChannel(writer, "sampleperiod", "Tsample", "s", "FLOAT64: %05.3f", "vbox.sample_period_s");
                SaveChannel(writer, "avifileindex", "avifileindex", "rlstdchnl", "INT32: %04d", "recorder.file_num");
                SaveChannel(writer, "avisynctime", "avitime", "rlstdchnl", "INT32: %09d", "recorder.sync_time_ms");

                // The null-conditional makes a null list behave like an empty one. Each element
                // must carry header, colname, units, format and datasource attributes, or First
                // throws InvalidOperationException.
                if (dataLoggerExtraChannels?.Count > 0)
                {
                    foreach (var channel in dataLoggerExtraChannels)
                    {
                        SaveChannel(
                            writer,
                            channel.Attributes().First(a => string.Equals(a.Name.LocalName, "header")).Value,
                            channel.Attributes().First(a => string.Equals(a.Name.LocalName, "colname")).Value,
                            channel.Attributes().First(a => string.Equals(a.Name.LocalName, "units")).Value,
                            channel.Attributes().First(a => string.Equals(a.Name.LocalName, "format")).Value,
                            channel.Attributes().First(a => string.Equals(a.Name.LocalName, "datasource")).Value
                        );
                    }
                }

                // The three HRM channels all take their source from GetHeartRateMonitorSource, one
                // parameter type each.
                if (sceneSettings.ComboGRequired)
                {
                    SaveChannel(writer, "ComboAcc", "ComboAcc", "G", "FLOAT64: %+.6E", "vbox.combo_acc_smth_mps2 scaling=" + Helper.GScaling);
                }

                if (sceneSettings.HrmBpmRequired)
                {
                    SaveChannel(writer, "hrm.BPM", "hrm.BPM", "", "UINT32: %03u", GetHeartRateMonitorSource(HeartRateMonitorParameterSourceType.BeatsPerMinute));
                }

                if (sceneSettings.HrmFlagsRequired)
                {
                    SaveChannel(writer, "hrm.Flags", "hrm.Flags", "None", "UINT32: %03u", GetHeartRateMonitorSource(HeartRateMonitorParameterSourceType.Flags));
                }

                if (sceneSettings.HrmJoulesRequired)
                {
                    SaveChannel(writer, "hrm.EnergyUsed", "hrm.EnergyUsed", "Joules", "UINT32: %03u", GetHeartRateMonitorSource(HeartRateMonitorParameterSourceType.EnergyUsedJoules));
                }

                // Bus 0 is always written. The second CAN settings block is written only for HD1,
                // the same rule AddCanChannels follows when counting.
                SaveCan(0, sceneSettings.CanSettings);

                if (product == ProductType.HD1)
                {
                    SaveCan(1, sceneSettings.CanSettings2);
                }

                foreach (var signal in sceneSettings.ObdSettings.Signals)
                {
                    // The printf width is IntegerCount + 1 + decimal places, so with 2 decimal
                    // places the format is "%{IntegerCount+3}.2f". SaveDataLineLength adds that
                    // same width for each OBD line.
                    SaveChannel(writer, $"obd.{signal.Description}", $"obd.{signal.Description}", signal.Units.Item1.LocalisedString(), $"FLOAT64: %{ObdSignal.IntegerCount + 1 + signal.DecimalPlaces}.{signal.DecimalPlaces}f", GetObdSource(sceneSettings.ObdSettings.Signals.ToList(), signal));
                }
                foreach (var mathsChannel in sceneSettings.MathsChannels)
                {
                    // The source expression comes from GetMathsChannnelSource, which is given
                    // vciBins and the product so CAN inputs can be resolved to bins.
                    SaveChannel(writer, mathsChannel.Name, mathsChannel.Name, mathsChannel.Units, $"FLOAT64: %+.6E", GetMathsChannnelSource(sceneSettings, mathsChannel, vciBins, product));
                }
            }

            /// <summary>
            /// Adds up an estimated byte count for one data line and writes it as the "datalinelen"
            /// attribute. With no CAN, maths, OBD or optional channels and driver info off, the
            /// total is 102 for the fixed lines plus 3 for video, which is 105.
            /// </summary>
            private static void SaveDataLineLength(XmlWriter writer, ISceneSettings sceneSettings, ProductType product)
            {
                int len = 0;

                // Counts each filtered CAN signal that is not the driver-info signal: 8 + 1 bytes
                // for raw CAN and 13 + 1 for a decoded value.
                void AddCanChannels(CanSettings canSettings)
                {
                    foreach (var signal in canSettings.Signals.Where(s => s.IsValid && s.Signal.MultiplexorType != default))
                    {
                        // This compares the inner Signal, as SaveChannels does, so the two agree
                        // on what counts as the driver-info signal.
                        if (canSettings.DriverInfoSignal == null || !signal.Signal.Equals(canSettings.DriverInfoSignal.Signal))
                        {
                            len += signal.LogRawCan ? 8 : 13; // var[]=float | var[]=hex32 where var is CAN signal name or canid in hex
                            len += 1; // line ending
                        }
                    }
                }

                len += 3; // systime=float
                len += 1; // line ending
                len += 10; // utc_ms=huh-mn-secs(UTCms) where h=hours, u=rest, m=mins, n=rest, s=seconds, IIIII=millisconds
                len += 1; // line ending
                len += 14; // lat_degE7=float | lat_deg=float where float is %-07.8f
                len += 1; // line ending
                len += 14; // lng_degE7 =float | lng_deg =float where float is %-08.8f
                len += 1; // line ending
                len += 7; // speed_gnd_mps=float where float is %03.3f
                len += 1; // line ending
                len += 7; // heading_mps=float where float is %03.3f
                len += 1; // line ending
                len += 10; // alt_mmsl_m=float | alt_msl_m=float where float is %-08.2f
                len += 1; // line ending
                len += 8; // speed_d_mps=float where float is %-06.2f
                len += 1; // line ending
                len += 5; // crc=hex16
                len += 1; // line ending
                len += 4; // sats=int
                len += 1; // line ending
                len += 9; // comstatus=hex
                len += 1; // line ending
                // Driver-info digits are added without a line-ending byte and without checking
                // whether a driver-info signal is set. Only bus 0's digit length is used.
                if (sceneSettings.GeneralSettings.Logging.IncludeDriverInfoFromCan)
                {
                    len += sceneSettings.CanSettings.DriverInfoDigitLength;
                }
                AddCanChannels(sceneSettings.CanSettings);
                // Bus 1 is counted only on HD1, matching SaveChannels.
                if (product == ProductType.HD1)
                {
                    AddCanChannels(sceneSettings.CanSettings2);
                }

                // Each maths channel counts as a 13-byte float plus a line ending, regardless of
                // its format.
                for (int i = 0; i < sceneSettings.MathsChannels.Count; i++)
                {
                    len += 13; // var[]=float
                    len += 1; // line ending
                }

                // Uses the same IntegerCount + 1 + DecimalPlaces width that SaveChannels puts into
                // the OBD printf format.
                for (var i = 0; i < sceneSettings.ObdSettings.Signals.Count; i++)
                {
                    len += (int)(ObdSignal.IntegerCount + 1 + sceneSettings.ObdSettings.Signals[i].DecimalPlaces);
                    len += 1; // line ending
                }

                if (sceneSettings.ComboGRequired)
                {
                    len += 13; // var[]=float
                    len += 1; // line ending
                }

                if (sceneSettings.HrmBpmRequired)
                {
                    len += 3; // BPM=int
                    len += 1; // line ending
                }

                if (sceneSettings.HrmFlagsRequired)
                {
                    len += 3; // Flags=int
                    len += 1; // line ending
                }

                if (sceneSettings.HrmJoulesRequired)
                {
                    len += 3; // EnergyUsed=int
                    len += 1; // line ending
                }

                // The video field gets no line-ending byte, unlike every other line.
                len += 3; // video=int

                writer.WriteAttributeString("datalinelen", len.ToString());
            }

            /// <summary>
            /// Builds a maths equation that picks the carousel image from UTC time. UTC
            /// milliseconds are divided by 1000, then by the change time, with modfi applied to
            /// each quotient, and the result is taken modulo the image count. For example, 5
            /// seconds and 3 images gives
            /// "maths.eqn{modfi(modfi(std_UTC_time/1000)/5)%3;ds:std_UTC_time{vbox.utc_ms}}".
            /// </summary>
            public static string CarouselDataSource(int changeTimeSeconds, int numberOfImages) => $"maths.eqn{{modfi(modfi(std_UTC_time/1000)/{changeTimeSeconds})%{numberOfImages};ds:std_UTC_time{{vbox.utc_ms}}}}";

            /// <summary>
            /// Writes one "disprange" element with one child per image. Range elements take their
            /// data source from the callbacks, and carousels take the time-based equation.
            /// perChildImageKeys must have an entry for each available range whenever isSnapshot is
            /// false.
            /// </summary>
            public static void DisplayRange(XmlWriter writer, IRangeElement displayRange, string backgroundImage, IReadOnlyList<string> perChildImageKeys, List<VciBin> vciBins, bool isSnapshot, ISaveCallbacks callbacks)
            {
                writer.WriteStartElement("disprange");
                writer.WriteAttributeString("name", displayRange.SaveName);

                // Screen position, size and selected range are written only when no background
                // image is passed in.
                if (string.IsNullOrEmpty(backgroundImage))
                {
                    writer.WriteAttributeString("_screen_pos", $"({(int)displayRange.Location.X},{(int)displayRange.Location.Y})");
                    // A 0×0 size is treated as unset and replaced by OriginalSize when one exists.
                    // Both values are truncated to int when written.
                    Size size = displayRange.OriginalSize is not null && displayRange.Size.Width == 0 && displayRange.Size.Height == 0
                        ? new Size(displayRange.OriginalSize.Value.Width, displayRange.OriginalSize.Value.Height)
                        : new Size(displayRange.Size.Width, displayRange.Size.Height);

                    writer.WriteAttributeString("_size", $"({(int)size.Width},{(int)size.Height})");
                    writer.WriteAttributeString("_selectedrange", displayRange.SelectedRangeIndex.ToString());
                }

                if (displayRange.ElementType == ElementType.Range)
                {
                    callbacks.WriteDataSource(writer, displayRange.Parameter, vciBins, isSnapshot, "datasource");
                }
                else
                {
                    // The image count comes from AvailableRanges.Count, so the equation yields
                    // indexes 0 to Count-1, which match the "(i,i)" ranges written for carousel
                    // children below.
                    writer.WriteAttributeString("datasource", CarouselDataSource(displayRange.CarouselChangeTimeSeconds, displayRange.AvailableRanges.Count));
                }
                // Carousels get no background attribute. Others use the passed image when it is
                // non-empty, otherwise the element's own background.
                if (displayRange.ElementType != ElementType.Carousel)
                {
                    writer.WriteAttributeString("background", string.IsNullOrEmpty(backgroundImage) ? displayRange.BackgroundImage : backgroundImage);
                }
                callbacks.WriteGroupAttribute(writer, displayRange);
                writer.WriteAttributeString("_font", Helper.GetFontName(displayRange.TypeFaceOptions));
                writer.WriteAttributeString("_transparent", displayRange.IsBackgroundTransparent ? "true" : "false");
                
                for (var i = 0; i < displayRange.AvailableRanges.Count; i++)
                {
                    IRangeChild availableRange = displayRange.AvailableRanges[i];

                    // Children are written for every range in a snapshot. Otherwise a child is
                    // written only if it has an image key, and a null key leaves it out. Because
                    // of short-circuiting, perChildImageKeys is not indexed at all in snapshot
                    // mode.
                    if (isSnapshot || (perChildImageKeys[i] != null))
                    {
                        // The first child of a Range becomes "default_image" and gets no range
                        // attribute. Every other child is a "disprng" with a range.
                        writer.WriteStartElement(i == 0 && displayRange.ElementType == ElementType.Range ? "default_image" : "disprng");
                        if (displayRange.ElementType == ElementType.Range)
                        {
                            if (i != 0)
                            {
                                writer.WriteAttributeString("range", $"({availableRange.Minimum},{availableRange.Maximum})");
                            }
                        }
                        else
                        {
                            // Carousel children are matched by index, so child 2 gets range
                            // "(2,2)".
                            writer.WriteAttributeString("range", $"({i},{i})");
                        }
                        // Exports that are not snapshots refer to images by key. Snapshots write
                        // the range's own image path and its size, with the same 0×0 fallback to
                        // OriginalSize.
                        if (!isSnapshot)
                        {
                            writer.WriteAttributeString("image", perChildImageKeys[i]);
                        }
                        else
                        {
                            writer.WriteAttributeString("image", availableRange.BackgroundImage);
                            Size size = availableRange.OriginalSize is not null && availableRange.Size.Width == 0 && availableRange.Size.Height == 0
                                ? new Size(availableRange.OriginalSize.Value.Width, availableRange.OriginalSize.Value.Height)
                                : new Size(availableRange.Size.Width, availableRange.Size.Height);

                            writer.WriteAttributeString("_size", $"({(int)size.Width},{(int)size.Height})");
                        }
                        // Unlike _screen_pos, the target offset is written without an int cast.
                        writer.WriteAttributeString("trgtpt_offset", $"({availableRange.Location.X},{availableRange.Location.Y})");
                        // Only text-type ranges carry text and colour attributes.
                        if (availableRange.DisplayType == RangeDisplayType.Text)
                        {
                            writer.WriteAttributeString("_text", availableRange.Text);
                            writer.WriteAttributeString("_colour", availableRange.Colour.ToString());
                        }
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
            
            /// <summary>
            /// Every log call tolerates a null writer. Each line is flushed right away, so the log
            /// is complete up to the last step reached even if a later step throws.
            /// </summary>
            private static void WriteToLogFile(TextWriter logFile, string text)
            {
                if (logFile != null)
                {
                    logFile.WriteLine(text);
                    logFile.Flush();
                }
            }

            /// <summary>
            /// Each tuple holds the font name, the flag for the full character set, and the
            /// typeface options. An empty list writes nothing, not even the "fonts" element or
            /// folder.
            /// </summary>
            public static void Fonts(XmlWriter writer, string folder, List<Tuple<string, bool, TypeFaceOptions>> requiredFonts, CanSettings canSettings, Dispatcher uiDispatcher, TextWriter logFile = null)
            {
                WriteToLogFile(logFile, "ZenveTec.Settings.Save.Fonts()");
                if (requiredFonts.Count > 0)
                {
                    // The glyph images go into a "fonts" subfolder of the export folder, which is
                    // created if it is missing. The glyphs attribute stores the matching relative
                    // path.
                    var fontFolder = Path.Combine(folder, "fonts");
                    if (!Directory.Exists(fontFolder))
                    {
                        Directory.CreateDirectory(fontFolder);
                    }
                    writer.WriteStartElement("fonts");
                    foreach (var font in requiredFonts)
                    {
                        WriteToLogFile(logFile, "Generating font image for " + font.Item1);
                        // A fresh list for each font. GenerateFontImage fills it with (character,
                        // pixel offset) pairs while it renders.
                        List<Tuple<char, uint>> characterOffset = new List<Tuple<char, uint>>();
                        GenerateFontImage(font.Item2, characterOffset, font.Item3, Path.Combine(fontFolder, "Font_" + font.Item1 + ".png"), canSettings, uiDispatcher, logFile);
                        WriteToLogFile(logFile, "Font image generated");

                        WriteToLogFile(logFile, "write start element font");
                        writer.WriteStartElement("font");
                        WriteToLogFile(logFile, "write font name " + font.Item1);
                        writer.WriteAttributeString("name", font.Item1);
                        WriteToLogFile(logFile, "write glyphs " + "fonts/Font_" + font.Item1 + ".png");
                        writer.WriteAttributeString("glyphs", "fonts/Font_" + font.Item1 + ".png");

                        WriteToLogFile(logFile, "character offset count " + characterOffset.Count);
                        List<byte> characterCodes = new List<byte>(characterOffset.Count);
                        foreach (var ch in characterOffset)
                        {
                            WriteToLogFile(logFile, "offset " + (byte)ch.Item1);
                            // Each char is cast to byte for the code list.
                            characterCodes.Add((byte)ch.Item1);
                        }

                        StringBuilder sb = new StringBuilder();
                        foreach (var co in characterOffset)
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append(",");
                            }
                            // Builds the element text as comma-separated "(0xcc,offset)" pairs,
                            // such as "(0x30,0),(0x31,12)", with lowercase two-digit hex codes.
                            sb.Append(string.Format("(0x{0},{1})", ((byte)co.Item1).ToString("x2"), co.Item2));
                        }

                        WriteToLogFile(logFile, "sort characters");
                        // characterCodes is sorted only to find the lowest and highest character
                        // code for char_range. The text written below keeps glyph order, which
                        // follows the order of the glyphs in the PNG.
                        characterCodes.Sort();
                        WriteToLogFile(logFile, "write char_range");
                        // Throws if characterOffset is empty, because characterCodes[0] would not exist.
                        writer.WriteAttributeString("char_range", string.Format("(0x{0},0x{1})", characterCodes[0].ToString("X2"), characterCodes[characterCodes.Count - 1].ToString("X2")));
                        WriteToLogFile(logFile, "write sorted characters");
                        // The pairs go in as element text after the attributes. The attributes
                        // have to be written before this call, because writing text closes the
                        // start tag.
                        writer.WriteString(sb.ToString());
                        WriteToLogFile(logFile, "write end element");
                        WriteToLogFile(logFile, "");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }


            /// <summary>
            /// Ensures that the character image generation always happens on a UI thread
            /// </summary>
            private static void GenerateFontImage(bool generateFullCharacterSet, List<Tuple<char, uint>> characterOffset, TypeFaceOptions typeFaceOptions, string imageName, CanSettings canSettings, Dispatcher uiDispatcher, TextWriter logFile)
            {
                // With no dispatcher, rendering moves to a new STA thread. In both branches the
                // call blocks until the PNG has been written and characterOffset is filled.
                if (uiDispatcher is null)
                {
                    WriteToLogFile(logFile, "Create dispatcher");
                    GenerateFontImageOnNewUiThread(generateFullCharacterSet, characterOffset, typeFaceOptions, imageName, canSettings, logFile);
                }
                else
                {
                    // Invoke runs synchronously on the dispatcher's thread, so characterOffset is
                    // fully populated when this method returns.
                    uiDispatcher.Invoke(() =>
                    {
                        WriteToLogFile(logFile, "Generating font on UI dispatcher");
                        GenerateFontImage(generateFullCharacterSet, characterOffset, typeFaceOptions, imageName, canSettings, logFile);
                    });
                }
            }

            /// <summary>
            /// Adds one image per character of value to the panel, in order, so glyph order in the
            /// PNG follows the order of the characters in the string.
            /// </summary>
            private static void GenerateCharacterSet(List<Tuple<char, uint>> characterOffset, TypeFaceOptions typeFaceOptions, StackPanel sp, ref double width, ref double height, string value, CanSettings canSettings, TextWriter logFile)
            {
                uint cumulativeOffset = 0;
                // Works out the fixed cell widths used for monospaced digits and for sign
                // characters. canSettings is passed in along with the typeface.
                Helper.Font.GetFixedCharacterWidths(typeFaceOptions, typeFaceOptions.Size, canSettings, out uint monoSpacedWidth, out uint signMonoWidth);
                bool loggingRawCan = false;

                // The loop stops at the first signal with LogRawCan set, so loggingRawCan is true
                // when any bus-0 signal logs raw CAN. Raw hex ids then need fixed-width hex
                // letters.
                foreach (var signal in canSettings.Signals.Where(s => s.LogRawCan))
                {
                    WriteToLogFile(logFile, "logging raw can");
                    loggingRawCan = true;
                    break;
                }

                WriteToLogFile(logFile, "Get character images");
                foreach (var c in value)
                {
                    // 'W' is given its own measured width in place of the monospaced width. In
                    // raw-CAN mode, when 'W' takes the fixed-width branch in GetCharacterImage, it
                    // gets that cell width and is not squeezed into the digit width.
                    sp.Children.Add(GetCharacterImage(typeFaceOptions, characterOffset, c, ref width, ref height, ref cumulativeOffset, c == 'W' ? GetCharacterWidth(typeFaceOptions, c) : monoSpacedWidth, signMonoWidth, loggingRawCan, logFile));
                }
            }

            /// <summary>
            /// Runs on a UI (STA) thread. It lays the characters out side by side, renders them
            /// into one bitmap and saves it as a PNG.
            /// </summary>
            private static void GenerateFontImage(bool generateFullCharacterSet, List<Tuple<char, uint>> characterOffset, TypeFaceOptions typeFaceOptions, string imageName, CanSettings canSettings, TextWriter logFile)
            {
                // Measure each image and use the width and height of the tallest.
                StackPanel sp = new StackPanel();
                // Horizontal stacking makes the image's x position for each glyph follow the
                // running offsets recorded in characterOffset.
                sp.Orientation = Orientation.Horizontal;
                double width = 0, height = 0;
                WriteToLogFile(logFile, "GenerateCharacterSet");
                GenerateCharacterSet(characterOffset, typeFaceOptions, sp, ref width, ref height, Helper.Font.GetRequiredCharacters(generateFullCharacterSet, canSettings), canSettings, logFile);

                // Measure and Arrange have to run before Render, because an element that was never
                // laid out renders empty. The size is the summed width and the tallest height
                // collected by GetCharacterImage.
                sp.Measure(new Size(width, height));
                sp.Arrange(new Rect(0, 0, width, height));

                WriteToLogFile(logFile, "RenderTargetBitmap");
                // 96 DPI makes one device-independent unit one pixel, so the PNG dimensions match
                // the measured width and height.
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)width, (int)height, 96, 96, PixelFormats.Pbgra32);
                rtb.Render(sp);

                PngBitmapEncoder encoder = new PngBitmapEncoder();
                BitmapFrame frame = BitmapFrame.Create(rtb);
                encoder.Frames.Add(frame);

                WriteToLogFile(logFile, "save file " + imageName);
                // File.Create overwrites any existing file of the same name.
                using (Stream stream = File.Create(imageName))
                {
                    encoder.Save(stream);
                }
            }

            /// <summary>
            /// Runs the rendering on a new thread and blocks the caller until that thread ends.
            /// </summary>
            private static void GenerateFontImageOnNewUiThread(bool generateFullCharacterSet, List<Tuple<char, uint>> characterOffset, TypeFaceOptions typeFaceOptions, string imageName, CanSettings canSettings, TextWriter logFile)
            {
                WriteToLogFile(logFile, "Creating UI thread");

                var thread = new Thread(() =>
                {
                    GenerateFontImage(generateFullCharacterSet, characterOffset, typeFaceOptions, imageName, canSettings, logFile);
                });
                // WPF elements can only be created on STA threads, so the apartment state has to
                // be set before Start.
                thread.SetApartmentState(ApartmentState.STA);
                WriteToLogFile(logFile, "Starting thread");
                thread.Start();

                // Polls every 5 ms until the render thread ends.
                while (thread.IsAlive)
                {
                    Thread.Sleep(5);
                }

                WriteToLogFile(logFile, "Thread ended");
            }

            /// <summary>
            /// Renders one character to its own bitmap and returns it as an Image. It adds the
            /// image width to width, raises height to the tallest image, and records the
            /// character's offset through WriteCharOffset.
            /// </summary>
            private static UIElement GetCharacterImage(TypeFaceOptions typeFaceOptions, List<Tuple<char, uint>> characterOffset, char c, ref double width, ref double height, ref uint offset, uint monoSpacedWidth, uint signMonoWidth, bool loggingRawCan, TextWriter logFile)
            {
                try
                {
                    WriteToLogFile(logFile, "");
                    WriteToLogFile(logFile, $"GetCharacterImage {c}");
                    FormattedText ft = null;

                    WriteToLogFile(logFile, "Write character offset");
                    // WriteCharOffset supplies the FormattedText used for height and overhang, the
                    // character's natural width, and the recorded offset. ref offset lets the
                    // running position carry over to the next character.
                    ft = WriteCharOffset(typeFaceOptions, characterOffset, c, ref offset, monoSpacedWidth, signMonoWidth, loggingRawCan, out uint charWidth);
                    TextBlock tb = new TextBlock();
                    tb.Text = c.ToString();
                    tb.FontSize = typeFaceOptions.Size;
                    tb.FontFamily = typeFaceOptions.Font;
                    tb.Foreground = new SolidColorBrush(typeFaceOptions.Colour);
                    tb.FontWeight = typeFaceOptions.IsBold ? FontWeights.Bold : FontWeights.Normal;
                    tb.Background = new SolidColorBrush(Colors.Transparent);

                    uint reqWidth;
                    // Digits and space, plus hex letters and N, S and W when raw CAN is logged,
                    // use the fixed cell width for monospaced fonts. This keeps changing numbers
                    // and ids from shifting sideways.
                    if ((c >= '0' && c <= '9') || c == ' ' || (loggingRawCan && ((c >= 'A' && c <= 'F') || c == 'N' || c == 'S' || c == 'W')))
                    {
                        reqWidth = typeFaceOptions.IsMonospaced ? monoSpacedWidth : charWidth;
                    }
                    else if (c == '+' || c == '-')
                    {
                        // Signs get their own fixed width, separate from the digit width.
                        reqWidth = typeFaceOptions.IsMonospaced ? signMonoWidth : charWidth;
                    }
                    else
                    {
                        reqWidth = charWidth;
                    }

                    WriteToLogFile(logFile, "RenderTargetBitmap");
                    RenderTargetBitmap rtb = new RenderTargetBitmap(
                        (int)reqWidth, (int)ft.Height,
                        96d,//dpi_x
                        96d,//dpi_y
                        PixelFormats.Pbgra32);

                    tb.Measure(new Size(reqWidth, ft.Height));

                    // A negative OverhangLeading means ink extends left of the glyph origin, so
                    // the text is shifted right by that amount to keep it inside the bitmap.
                    var overhang = ft.OverhangLeading < 0 ? -ft.OverhangLeading : 0;

                    // Unlike the width choice above, + and - fall into this centring branch as
                    // well.
                    if ((c >= '0' && c <= '9') || c == ' ' || c == '+' || c == '-' || (loggingRawCan && ((c >= 'A' && c <= 'F') || c == 'N' || c == 'S' || c == 'W')))
                    {
                        if (typeFaceOptions.IsMonospaced)
                        {
                            // Centres the glyph in its cell. With reqWidth 12 and charWidth 8, pad
                            // is 2, and the glyph starts at 2 plus the overhang.
                            var pad = (reqWidth - charWidth) / 2;
                            tb.Arrange(new Rect((uint)(pad + overhang), 0, reqWidth, ft.Height));
                        }
                        else
                        {
                            tb.Arrange(new Rect(0, 0, reqWidth, ft.Height));
                        }
                    }
                    else
                    {
                        // Other characters are left-aligned in a cell of their own width, moved
                        // right only by the overhang.
                        tb.Arrange(new Rect(0 + overhang, 0, reqWidth, ft.Height));
                    }

                    rtb.Render(tb);

                    WriteToLogFile(logFile, "Encode");
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    BitmapFrame frame = BitmapFrame.Create(rtb);
                    encoder.Frames.Add(frame);

                    WriteToLogFile(logFile, "Create image");
                    Image imageCtrl = new Image();
                    imageCtrl.Width = rtb.Width;
                    imageCtrl.Height = rtb.Height;
                    imageCtrl.Source = rtb;

                    // Widths add up because glyphs sit side by side in the strip, while the strip
                    // height is the largest glyph height.
                    width += imageCtrl.Width;
                    if (imageCtrl.Height > height)
                    {
                        height = imageCtrl.Height;
                    }

                    WriteToLogFile(logFile, "return image");
                    rtb = null;
                    GC.WaitForPendingFinalizers();
                    return imageCtrl;
                }
                catch (Exception e)
                {
                    // Collects the message of the exception and of each inner exception into the
                    // log, separated by dashes.
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.AppendLine(e.Message);

                    while (e.InnerException != null)
                    {
                        e = e.InnerException;
                        stringBuilder.AppendLine(e.Message);
                    }

                    WriteToLogFile(logFile, "----------------------------------------------------------------");
                    WriteToLogFile(logFile, stringBuilder.ToString());
                    WriteToLogFile(logFile, "----------------------------------------------------------------");
                    // A bare throw rethrows the same exception with its original stack trace after
                    // logging.
                    throw;
                }
            }

            /// <summary>
            /// Measures a single character with the typeface through Helper.GetFormattedText and
            /// returns its whole-pixel width.
            /// </summary>
            private static uint GetCharacterWidth(TypeFaceOptions typeFace, char c)
            {
                var ft = Helper.GetFormattedText(c.ToString(), typeFace, out _, out _);
                return GetCharacterWidth(ft);
            }

            /// <summary>
            /// Returns the width including left and right overhang, rounded up to a whole pixel.
            /// </summary>
            private static uint GetCharacterWidth(FormattedText ft)
            {
                // Negative overhangs widen the box. For example, Width 10.2, OverhangLeading -1.5
                // and OverhangTrailing -0.8 give left -1.5 and right max(10.2, 11.0) = 11.0, so
                // the span is 12.5.
                double left = Math.Min(0, ft.OverhangLeading);
                double right = Math.Max(ft.Width, ft.Width - ft.OverhangTrailing);
                right -= left;

                // Any fractional part rounds up, so 12.5 becomes 13 and an exact 12.0 stays 12.
                if (right % 1 != 0)
                {
                    return ((uint)right) + 1;
                }
               
                return (uint)right;
            }
        }
    }
}
