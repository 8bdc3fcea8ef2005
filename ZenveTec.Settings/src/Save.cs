/*
 * Serialises scene elements and device settings to XML through an XmlWriter, and renders a few PNG
 * images with WPF. The element writers (dial gauge, xy plot, rolling graph, heart rate) each open
 * one element, write its attributes in a fixed order and close it. Data-source and group
 * attributes are delegated to the ISaveCallbacks passed in. Graphics and Recorder wrap the HD2 and
 * HD1 settings blocks, which share the recording, video-encoding and HDMI helpers, with a
 * ProductType choosing attribute names and value spellings. WriteCharOffset records where each
 * character of a rendered string sits, advancing a running offset by ref between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using Racelogic.DataSource;
using ZenveTec.Settings.Properties;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        public static partial class Save
        {
            /// <summary>
            /// Appends the character and the offset it starts at to characterOffset, then measures
            /// it and advances offset for the next character. The offset is recorded before
            /// GetDynamicCharacterOffset moves it, so for "1.5" the list holds ('1',0), ('.',w1)
            /// and ('5',w1+w2), given those widths. characterWidth returns the measured width of
            /// the glyph that was actually formatted.
            /// </summary>
            private static FormattedText WriteCharOffset(TypeFaceOptions typeFaceOptions, List<Tuple<char, uint>> characterOffset, char c, ref uint offset, uint monoSpacedWidth, uint signMonoWidth, bool loggingRawCan, out uint characterWidth)
            {
                // The current culture's decimal separator is normalised to '.', so a comma typed
                // under a comma-decimal culture is stored as '.'. The offset is still the position
                // of the character actually shown.
                if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == c.ToString())
                {
                    characterOffset.Add(new Tuple<char, uint>('.', offset));
                }
                else if (c.ToString() == Hd2Resources.North)
                {
                    characterOffset.Add(new Tuple<char, uint>('N', offset));
                }
                else if (c.ToString() == Hd2Resources.South)
                {
                    characterOffset.Add(new Tuple<char, uint>('S', offset));
                }
                else if (c.ToString() == Hd2Resources.East)
                {
                    characterOffset.Add(new Tuple<char, uint>('E', offset));
                }
                else if (c.ToString() == Hd2Resources.West)
                {
                    characterOffset.Add(new Tuple<char, uint>('W', offset));
                }
                else
                {
                    characterOffset.Add(new Tuple<char, uint>(c, offset));
                }

                // This substitution happens after the list entry is added, so the list still holds
                // ' '. With a proportional font, a space is measured and formatted as '1', so it
                // takes a digit's width.
                if (c == ' ' && !typeFaceOptions.IsMonospaced) c = '1';

                // The glyph is built in the UI culture with the font, weight, size and colour from
                // typeFaceOptions, at pixels-per-dip 1.0. The same object is returned to the
                // caller.
                FormattedText formattedText = new FormattedText(
                    c.ToString(),
                    System.Threading.Thread.CurrentThread.CurrentUICulture,
                    System.Windows.FlowDirection.LeftToRight,
                    new Typeface(typeFaceOptions.Font, System.Windows.FontStyles.Normal,
                    typeFaceOptions.IsBold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal, System.Windows.FontStretches.Normal),
                    typeFaceOptions.Size,
                    new SolidColorBrush(typeFaceOptions.Colour), 1.0);

                characterWidth = GetCharacterWidth(formattedText);

                // Advances offset by ref. Monospaced fonts, raw CAN logging and the two fixed
                // widths are handed to the helper, which decides the step from them.
                Helper.Font.GetDynamicCharacterOffset(c, characterWidth, typeFaceOptions.IsMonospaced, loggingRawCan, monoSpacedWidth, signMonoWidth, ref offset);

                return formattedText;
            }
           
            /// <summary>
            /// Writes one dialgauge element. When backgroundImage is empty, the gauge's own
            /// position, size and needle size are written and gauge.BackgroundImage is used. When a
            /// caller-supplied image name is given, those layout attributes are left out and the
            /// supplied names replace the gauge and needle images.
            /// </summary>
            public static void GaugeProperties(XmlWriter writer, IGaugeElement gauge, string backgroundImage, string needleImage, List<VciBin> vciBins, bool isSnapshot, ISaveCallbacks callbacks)
            {            
                writer.WriteStartElement("dialgauge");
                writer.WriteAttributeString("name", gauge.SaveName);

                if (string.IsNullOrEmpty(backgroundImage))
                {
                    writer.WriteAttributeString("_screen_pos", $"({(int)gauge.Location.X},{(int)gauge.Location.Y})");

                    // The current size is used unless an OriginalSize exists and the current size
                    // has a zero width or height. For example, Size 0x50 with OriginalSize 100x80
                    // writes "(100,80)", while Size 60x50 writes "(60,50)". The values are
                    // truncated to int.
                    Size size = !gauge.OriginalSize.HasValue || gauge.Size.Width != 0 && gauge.Size.Height != 0
                        ? new Size(gauge.Size.Width, gauge.Size.Height)
                        : new Size(gauge.OriginalSize.Value.Width, gauge.OriginalSize.Value.Height);
                    writer.WriteAttributeString("_size", $"({(int)size.Width},{(int)size.Height})");

                    // The needle size uses the same fallback rule as the gauge size.
                    Size needleSize = !gauge.Needle.OriginalSize.HasValue || (gauge.Needle.Size.Width != 0 && gauge.Needle.Size.Height != 0)
                        ? new Size(gauge.Needle.Size.Width, gauge.Needle.Size.Height)
                        : new Size(gauge.Needle.OriginalSize.Value.Width, gauge.Needle.OriginalSize.Value.Height);
                    writer.WriteAttributeString("_needlesize", $"({(int)needleSize.Width},{(int)needleSize.Height})");
                }

                callbacks.WriteDataSource(writer, gauge.Parameter, vciBins, isSnapshot, "datasource");

                writer.WriteAttributeString("background", string.IsNullOrEmpty(backgroundImage) ? gauge.BackgroundImage : backgroundImage);
                writer.WriteAttributeString("range", $"({gauge.RangeMinimum},{gauge.RangeMaximum})");

                // The arc is always written as (start, end) in the direction of travel. For an
                // anticlockwise needle with minimum 30 and maximum 270, minRotation is 270 and
                // maxRotation is 30, so arc is "(270,30)".
                var minRotation = gauge.Needle.Rotation == RotationType.Clockwise ? gauge.Needle.MinimumRotationAngle : gauge.Needle.MaximumRotationAngle;
                var maxRotation = gauge.Needle.Rotation == RotationType.Clockwise ? gauge.Needle.MaximumRotationAngle : gauge.Needle.MinimumRotationAngle;

                writer.WriteAttributeString("arc", $"({minRotation},{maxRotation})");
                writer.WriteAttributeString("rotation", gauge.Needle.Rotation == RotationType.Clockwise ? "clockwise" : "anticlockwise");
                // The pivot is stored in gauge coordinates: needle location plus the rotation
                // point, each truncated. A needle at (10,20) with rotation point (5.7,3) gives
                // "(15,23)".
                writer.WriteAttributeString("rotate_point", $"({(int)(gauge.Needle.Location.X + gauge.Needle.RotationPoint.X)},{(int)(gauge.Needle.Location.Y + gauge.Needle.RotationPoint.Y)})");

                callbacks.WriteGroupAttribute(writer, gauge);
                writer.WriteAttributeString("_needle_location", $"({(int)gauge.Needle.Location.X},{(int)gauge.Needle.Location.Y})");
                writer.WriteAttributeString("_crosshair_location", $"({(int)gauge.Needle.CrossHairLocation.X},{(int)gauge.Needle.CrossHairLocation.Y})");

                writer.WriteAttributeString("number_of_rotations", gauge.Needle.NumberOfRotations.ToString());
                writer.WriteAttributeString("_transparent", gauge.IsBackgroundTransparent ? "true" : "false");
                writer.WriteAttributeString("needle", string.IsNullOrEmpty(needleImage) ? gauge.Needle.BackgroundImage : needleImage);

                writer.WriteEndElement();
            }

            /// <summary>
            /// Writes one xyplot element, the plot of one point against two data sources. The
            /// layout and background handling follow GaugeProperties: screen position, size and
            /// marker size are written only when backgroundImage is empty, and a supplied
            /// positionMarker replaces the indicator's own image.
            /// </summary>
            public static void GBall(XmlWriter writer, IGBallElement gBall, string backgroundImage, string positionMarker, List<VciBin> vciBins, bool isSnapshot, ISaveCallbacks callbacks)
            {
                writer.WriteStartElement("xyplot");
                writer.WriteAttributeString("name", gBall.SaveName);

                if (string.IsNullOrEmpty(backgroundImage))
                {
                    writer.WriteAttributeString("_screen_pos", $"({(int)gBall.Location.X},{(int)gBall.Location.Y})");

                    // This is the same zero-size fallback to OriginalSize as in GaugeProperties,
                    // applied to the plot and then to its position indicator.
                    Size size = !gBall.OriginalSize.HasValue || gBall.Size.Width != 0 && gBall.Size.Height != 0
                        ? new Size(gBall.Size.Width, gBall.Size.Height)
                        : new Size(gBall.OriginalSize.Value.Width, gBall.OriginalSize.Value.Height);
                    writer.WriteAttributeString("_size", $"({(int)size.Width},{(int)size.Height})");

                    Size positionMarkerSize = !gBall.PositionIndicator.OriginalSize.HasValue || gBall.PositionIndicator.Size.Width != 0 && gBall.PositionIndicator.Size.Height != 0
                        ? new Size(gBall.PositionIndicator.Size.Width, gBall.PositionIndicator.Size.Height)
                        : new Size(gBall.PositionIndicator.OriginalSize.Value.Width, gBall.PositionIndicator.OriginalSize.Value.Height);
                    writer.WriteAttributeString("_positionindicatorsize", $"({(int)positionMarkerSize.Width},{(int)positionMarkerSize.Height})");
                }

                writer.WriteAttributeString("background", string.IsNullOrEmpty(backgroundImage) ? gBall.BackgroundImage : backgroundImage);

                // The X and Y data sources are written through the callbacks under separate
                // attribute names, so both axes can come from different parameters.
                callbacks.WriteDataSource(writer, gBall.XAxis.Parameter, vciBins, isSnapshot, "x_datasource");
                callbacks.WriteDataSource(writer, gBall.YAxis.Parameter, vciBins, isSnapshot, "y_datasource");

                // bool.ToString writes "True" or "False" here, with a capital first letter.
                writer.WriteAttributeString("_transparent", gBall.IsBackgroundTransparent.ToString());
                writer.WriteAttributeString("foreground", string.IsNullOrEmpty(positionMarker) ? gBall.PositionIndicator.BackgroundImage : positionMarker);
                writer.WriteAttributeString("x_range", $"({gBall.XAxis.Minimum},{gBall.XAxis.Maximum})");

                // The Y range is kept as-is only when the Y axis is the GNSS longitudinal
                // acceleration. The null check comes before the enum cast of Parameter.
                if (gBall.YAxis.Parameter.ParameterSource == ParameterSourceType.Gnss && gBall.YAxis.Parameter.Parameter != null && (GpsParameterSourceType)gBall.YAxis.Parameter.Parameter == GpsParameterSourceType.LongitudinalAcceleration)
                {
                    writer.WriteAttributeString("y_range", $"({gBall.YAxis.Minimum},{gBall.YAxis.Maximum})");
                }
                else
                {
                   // For every other Y source, the range is negated and swapped so that minimum
                   // stays below maximum. For example, Minimum -2 and Maximum 1.5 write
                   // "(-1.5,2)".
                   writer.WriteAttributeString("y_range", $"({-gBall.YAxis.Maximum},{-gBall.YAxis.Minimum})");
                }

                callbacks.WriteGroupAttribute(writer, gBall);

                // The reverse flags are "false" only for the default directions, left-to-right for
                // X and bottom-to-top for Y. Any other direction writes "true".
                writer.WriteAttributeString("_reverselat", gBall.XAxis.IncreaseDirection == FillDirectionType.LeftToRight ? "false" : "true");
                writer.WriteAttributeString("_reverselng", gBall.YAxis.IncreaseDirection == FillDirectionType.BottomToTop ? "false" : "true");

                // A marker colour is written only for a drawn marker. A user-supplied marker image
                // carries its own colour.
                if (!gBall.PositionIndicator.UserImage)
                {
                    writer.WriteAttributeString("_markercolour", Colour(gBall.PositionIndicator.Colour));
                }

                writer.WriteEndElement();
            }

            /// <summary>
            /// Writes one rolling_graph element with one or two traces. The screen position is
            /// included only for snapshots.
            /// </summary>
            public static void Graph(XmlWriter writer, IGraphElement graph, bool isSnapshot, List<VciBin> vciBins, ISaveCallbacks callbacks)
            {
                writer.WriteStartElement("rolling_graph");
                writer.WriteAttributeString("name", graph.SaveName);                
                if (isSnapshot)
                {
                    writer.WriteAttributeString("_screen_pos", $"({(int)graph.Location.X},{(int)graph.Location.Y})");
                }
                callbacks.WriteGroupAttribute(writer, graph);

                callbacks.WriteDataSource(writer, graph.Parameter, vciBins, isSnapshot, "datasource1");
                writer.WriteAttributeString("colour1", Colour(graph.LineColour));

                // The second data source and its colour are written only when a second trace
                // exists.
                if(graph.HasSecondTrace)
                {
                    callbacks.WriteDataSource(writer, graph.DataSource2, vciBins, isSnapshot, "datasource2");
                    writer.WriteAttributeString("colour2", Colour(graph.Line2Colour));
                }

                writer.WriteAttributeString("size", $"({graph.Size})");
                // The time window is written with one decimal, so 10 becomes "10.0".
                writer.WriteAttributeString("time_window_s", graph.TimeWindowSeconds.ToString("0.0"));                
                writer.WriteAttributeString("range_min", graph.RangeMinimum.ToString());
                writer.WriteAttributeString("range_max", graph.RangeMaximum.ToString());
                // A second Y range is needed only when trace 2 has its own axis. If it shares
                // trace 1's axis, range_min and range_max cover both traces.
                if (graph.HasSecondTrace && !graph.SecondTraceUsesTrace1Yaxis)
                {
                    writer.WriteAttributeString("range2_min", graph.Range2Minimum.ToString());
                    writer.WriteAttributeString("range2_max", graph.Range2Maximum.ToString());
                }
                writer.WriteAttributeString("background", Colour(graph.BackgroundColour));
                writer.WriteAttributeString("axis_colour", Colour(graph.AxisColour));
                writer.WriteAttributeString("line_thickness", graph.TraceThickness.ToString());
                            
                writer.WriteEndElement();
            }     
            
            /// <summary>
            /// The graphics element is always written. Its HD2 settings block is added only when
            /// elementOrGroupCanSignals is null, so a non-null list, even an empty one, gives an
            /// empty element.
            /// </summary>
            internal static void Graphics(XmlWriter writer, ISceneSettings sceneSettings, List<CanSignal> elementOrGroupCanSignals)
            {
                writer.WriteStartElement("graphics");

                if (elementOrGroupCanSignals == null)
                {
                    SaveGraphicsSettings(writer, sceneSettings);
                }
                writer.WriteEndElement();
            }

            /// <summary>
            /// Same rule as Graphics: the recorder element is always written, with HD1 recording,
            /// video, audio and HDMI settings only when the list is null.
            /// </summary>
            internal static void Recorder(XmlWriter writer, ISceneSettings sceneSettings, List<CanSignal> elementOrGroupCanSignals)
            {
                writer.WriteStartElement("recorder");

                if (elementOrGroupCanSignals == null)
                {
                    SaveRecordingSettings(writer, sceneSettings, ProductType.HD1);
                    SaveHd1VideoSettings(writer, sceneSettings);
                    SaveHd1AudioSettings(writer, sceneSettings.GeneralSettings);
                    SaveHdmiSettings(writer, sceneSettings, ProductType.HD1);
                }
                writer.WriteEndElement();
            }

            /// <summary>
            /// Writes an output_channel element with its id, the line level as lowercase "true" or
            /// "false", and the channel's gain.
            /// </summary>
            internal static void SaveAudioChannel(XmlWriter writer, AudioChannel audioChannel, bool lineLevel, string id)
            {
                writer.WriteStartElement("output_channel");
                writer.WriteAttributeString("id", id);
                writer.WriteAttributeString("line_level", lineLevel.ToString().ToLower());

                SaveAudioGain(writer, "gain", audioChannel);

                writer.WriteEndElement();
            }

            /// <summary>
            /// With ALC off, the fixed gain is truncated to int and always signed: 6.7 gives "+6",
            /// -3 gives "-3" and 0 gives "+0". Any other sensitivity writes "alc_" followed by the
            /// enum member name.
            /// </summary>
            private static void SaveAudioGain(XmlWriter writer, string attribName, AudioChannel audioChannel)
            {
                switch (audioChannel.AlcSensitivity)
                {
                    case AlcSensitivityType.off:
                        writer.WriteAttributeString(attribName, ((int)audioChannel.AlcGain).ToString("+#;-#;+0"));
                        break;
                    default:
                        writer.WriteAttributeString(attribName, "alc_" + audioChannel.AlcSensitivity.ToString());
                        break;
                }
            }

            private static void SaveCameraSetting(XmlWriter writer, string name, Size size, FramesPerSecondType? framesPerSecond)
            {
                if (framesPerSecond.HasValue)
                    writer.WriteAttributeString(name, $"({size})@{(int)framesPerSecond.Value}");
                else
                    writer.WriteAttributeString(name, $"({size})@{(int)FramesPerSecondType.Thirty}");
            }

            /// <summary>
            /// Writes the camera attribute "cam1" or "cam2" for each picture-in-picture element
            /// with that index. It is written only if the camera is visible, or if it is camera 1
            /// and the mode is PictureInPicture. Every camera line uses the canvas size, not the
            /// camera's own size.
            /// </summary>
            private static void SaveCameraSettings(XmlWriter writer, int cameraIndex, Size canvasSize, PictureInPictureProperties pipProperties)
            {
                foreach (var pip in pipProperties.PictureInPictureElements.Where(p => p.Index == cameraIndex))
                {
                    if (pipProperties.IsCameraVisible(cameraIndex) || (cameraIndex == 1 && pipProperties.CameraMode == CameraModeType.PictureInPicture))
                    {
                        SaveCameraSetting(writer, $"cam{cameraIndex}", canvasSize, pip.FramesPerSecond);
                    }
                }
            }

            /// <summary>
            /// Writes the recording element for either product. HD1 uses the attribute name
            /// "cyclic_enabled" and omits pts_ref, while other products write pts_ref="fragment"
            /// and "cyclic".
            /// </summary>
            private static void SaveRecordingSettings(XmlWriter writer, ISceneSettings sceneSettings, ProductType product)
            {
                writer.WriteStartElement("recording");

                if (product != ProductType.HD1)
                {
                    writer.WriteAttributeString("pts_ref", "fragment");
                }

                writer.WriteAttributeString("prebuffer_period_s", sceneSettings.GeneralSettings.Logging.PrebufferPeriodSeconds.ToString());
                // The maximum file size is written with two decimals, so 4 becomes "4.00".
                writer.WriteAttributeString("max_file_sz_GiB", sceneSettings.GeneralSettings.Logging.Graphics.MaxFileSizeGb.ToString("0.00"));

                // Cyclic logging is reported as enabled only if Logging implements ICyclicLogging
                // and its CyclicLogging is present and enabled. Any missing link in that chain
                // writes "false".
                var cyclicLogging = sceneSettings.GeneralSettings.Logging as ICyclicLogging;
                writer.WriteAttributeString(product == ProductType.HD1 ? "cyclic_enabled" : "cyclic", cyclicLogging?.CyclicLogging?.IsEnabled == true ? "true" : "false");

                writer.WriteEndElement();
            }

            /// <summary>
            /// Produces video containing output, which holds format and the optional encoding,
            /// followed by an optional cam0. The frame rate is left out when it is unset.
            /// </summary>
            private static void SaveHd1VideoSettings(XmlWriter writer, ISceneSettings sceneSettings)
            {
                writer.WriteStartElement("video");
                writer.WriteStartElement("output");

                writer.WriteStartElement("format");
                writer.WriteAttributeString("resolution", $"{sceneSettings.CanvasSize.Width}x{sceneSettings.CanvasSize.Height}");
                if (sceneSettings.GeneralSettings.Video.FramesPerSecond.HasValue)
                    writer.WriteAttributeString("fps", $"{(int)sceneSettings.GeneralSettings.Video.FramesPerSecond.Value}");
                writer.WriteEndElement();

                SaveVideoEncodingSettings("encoding", writer, sceneSettings);

                writer.WriteEndElement();

                // The picture-in-picture element with index 1 is saved as HD1's cam0. If no such
                // element exists, no camera element is written.
                var cam = sceneSettings.PictureInPictureSettings.PictureInPictureElements.FirstOrDefault(p => p.Index == 1);
                if (cam != null)
                {
                    SaveHd1CamSettings(writer, sceneSettings, cam, "cam0");
                }

                writer.WriteEndElement();
            }

            /// <summary>
            /// Writes a camera element named by name. It contains a zoom attribute, a format child
            /// with the frame rate and a mirror child, each only when its value is set. If none of
            /// the three is set, nothing is written at all.
            /// </summary>
            private static void SaveHd1CamSettings(XmlWriter writer, ISceneSettings sceneSettings, IPictureInPicture cam, string name)
            {
                // The FieldOfView enum's underlying value is cast to ushort and converted by the
                // fixed-point helper. The zoom attribute is written with three decimals.
                double FieldOfViewToDecimal(FieldOfView fov) => Helper.FixedPointConverter.UInt16tToS7_8((ushort)fov);

                bool Required() => cam.FieldOfView != null || cam.FramesPerSecond != null || cam.ImageFlip != null;

                if (Required() == false) return;

                writer.WriteStartElement($"{name}");

                if (cam.FieldOfView != null)
                {
                    writer.WriteAttributeString("zoom", FieldOfViewToDecimal(cam.FieldOfView.Value).ToString("0.000"));
                }

                if (cam.FramesPerSecond != null)
                {
                    writer.WriteStartElement("format");
                    writer.WriteAttributeString("fps", $"{(int)cam.FramesPerSecond.Value}");
                    writer.WriteEndElement();
                }

                if (cam.ImageFlip != null)
                {
                    writer.WriteStartElement("mirror");
                    // GetImageFlip splits the single flip setting into horizontal and vertical
                    // parts. The vertical part is always written.
                    var (horizontal, vertical) = cam.ImageFlip.Value.GetImageFlip();

                    writer.WriteAttributeString("vertical", ImageFlipToString(vertical));
                    if (vertical != VideoImageFlip.OneHundredAndEightyDegrees) // On value indicates flip both vertical and horizontal
                    {
                        writer.WriteAttributeString("horizontal", ImageFlipToString(horizontal));
                    }
                    writer.WriteEndElement();
                }

                writer.WriteEndElement(); // camX
            }

            /// <summary>
            /// Writes the HD1 audio element: an input for the internal channel, an input for the
            /// external channel, and then one output element. All three are taken from
            /// generalSettings.Audio.
            /// </summary>
            internal static void SaveHd1AudioSettings(XmlWriter writer, GeneralSettings generalSettings)
            {
                void SaveHd1AudioInput(AudioChannel channel, bool isInternal, AudioChannelsType output)
                {
                    writer.WriteStartElement("input");

                    writer.WriteAttributeString("id", isInternal ? "internal" : "external");
                    // The type attribute depends on both the input and the selected output mixing,
                    // through the local Source function.
                    writer.WriteAttributeString("type", Source());
                    SaveAudioGain(writer, "gain_line", channel);

                    writer.WriteEndElement();

                    string Source()
                    {
                        // The internal input belongs to audio_int output and the external input
                        // to audio_ext. Mixed output includes both inputs. An input not included by the
                        // output is saved with type "None".
                        var compatibleChannelType = isInternal ? AudioChannelsType.audio_int : AudioChannelsType.audio_ext;

                        bool incorporated = output == compatibleChannelType || output == AudioChannelsType.mixed;
                        if (!incorporated) return "None";

                        // A null LineLevel means the input is detected automatically, which is
                        // written as "Auto".
                        return channel.LineLevel switch
                        {
                            true => "Line",
                            false => "Mic",
                            null => "Auto"
                        };
                    }
                }

                void SaveHd1AudioOutput()
                {
                    writer.WriteStartElement("output");

                    writer.WriteAttributeString("mixing", Mixing(generalSettings.Audio.Channels));
                    // Rates are stored in kilo units and written as whole numbers. A BitRateKb of
                    // 128 becomes "128000", and 44.1 for the sample rate becomes "44100".
                    writer.WriteAttributeString("bit_rate", ((int)(generalSettings.Audio.BitRateKb * 1000)).ToString());
                    writer.WriteAttributeString("sample_rate", ((int)(generalSettings.Audio.SampleRateKb * 1000)).ToString());

                    writer.WriteEndElement();
                }

                // Drops the "audio_" prefix from the enum name, so audio_int becomes "int". Names
                // without the prefix, such as mixed, are written unchanged.
                string Mixing(AudioChannelsType channelsType)
                {
                    var str = channelsType.ToString();
                    return str.StartsWith("audio_") ? str.Remove(0, "audio_".Length) : str;
                }

                writer.WriteStartElement("audio");
                SaveHd1AudioInput(generalSettings.Audio.Internal, true, generalSettings.Audio.Channels);
                SaveHd1AudioInput(generalSettings.Audio.External, false, generalSettings.Audio.Channels);
                SaveHd1AudioOutput();
                writer.WriteEndElement();
            }

            /// <summary>
            /// Writes the encoding element under elementName only when at least one of quality,
            /// maximum B-frames or variable rate is set. Each attribute appears only when its own
            /// value is set.
            /// </summary>
            private static void SaveVideoEncodingSettings(string elementName, XmlWriter writer, ISceneSettings sceneSettings)
            {
                bool EncodingRequired() => sceneSettings.GeneralSettings.Video.Quality != null ||
                                            sceneSettings.GeneralSettings.Video.MaxBFrames != null ||
                                            sceneSettings.GeneralSettings.Video.IsVariableRate != null;

                if (EncodingRequired() == false) return;

                writer.WriteStartElement(elementName);

                if (sceneSettings.GeneralSettings.Video.Quality != null)
                {
                    // The quality enum's underlying integer is written as the bit rate with two
                    // decimals. A member with value 10 would give "10.00".
                    writer.WriteAttributeString("bit_rate_MB", ((int)sceneSettings.GeneralSettings.Video.Quality).ToString("0.00"));
                    // Each known quality level also fixes the I-frame interval: High is 2, Medium
                    // is 4 and Low is 30. Any other value writes no interval.
                    switch (sceneSettings.GeneralSettings.Video.Quality)
                    {
                        case VideoQualityType.High:
                            writer.WriteAttributeString("i_frame_interval", "2");
                            break;
                        case VideoQualityType.Medium:
                            writer.WriteAttributeString("i_frame_interval", "4");
                            break;
                        case VideoQualityType.Low:
                            writer.WriteAttributeString("i_frame_interval", "30");
                            break;
                    }
                }

                if (sceneSettings.GeneralSettings.Video.MaxBFrames != null)
                {
                    writer.WriteAttributeString("max_b_frames", sceneSettings.GeneralSettings.Video.MaxBFrames.Value.ToString());
                }

                if (sceneSettings.GeneralSettings.Video.IsVariableRate != null)
                {
                    writer.WriteAttributeString("variable_rate", sceneSettings.GeneralSettings.Video.IsVariableRate.Value ? "true" : "false");
                }

                writer.WriteEndElement();
            }

            /// <summary>
            /// Nothing is written when Hdmi is null. HD1 uses an element named "hdmi" with audio
            /// "true" or "false", and other products use "hdmi_mode" with "on" or "off".
            /// </summary>
            private static void SaveHdmiSettings(XmlWriter writer, ISceneSettings sceneSettings, ProductType product)
            {
                string AudioEnabled()
                {
                    if (product == ProductType.HD1)
                        return sceneSettings.GeneralSettings.Hdmi.IsAudioEnabled ? "true" : "false";
                    else
                        return sceneSettings.GeneralSettings.Hdmi.IsAudioEnabled ? "on" : "off";
                }
                // AudioEnabled reads Hdmi, so it is called only inside this null check.
                if (sceneSettings.GeneralSettings.Hdmi != null)
                {
                    writer.WriteStartElement(product == ProductType.HD1 ? "hdmi" : "hdmi_mode");
                    writer.WriteAttributeString("mode", sceneSettings.GeneralSettings.Hdmi.Mode.ToString());
                    writer.WriteAttributeString("audio", AudioEnabled());
                    writer.WriteEndElement();
                }
            }

            /// <summary>
            /// Builds the HD2 settings element, written in this order: recording, audio, video
            /// encoding, video mode and HDMI.
            /// </summary>
            private static void SaveGraphicsSettings(XmlWriter writer, ISceneSettings sceneSettings)
            {
                writer.WriteStartElement("settings");

                SaveRecordingSettings(writer, sceneSettings, ProductType.HD2);

                writer.WriteStartElement("audio");
                writer.WriteAttributeString("mixing", sceneSettings.GeneralSettings.Audio.Channels.ToString());
                writer.WriteAttributeString("bit_rate_KB", sceneSettings.GeneralSettings.Audio.BitRateKb.ToString("0.00"));
                writer.WriteAttributeString("sample_rate_KB", sceneSettings.GeneralSettings.Audio.SampleRateKb.ToString("0.00"));
                // An unset LineLevel is written as false (mic level).
                SaveAudioChannel(writer, sceneSettings.GeneralSettings.Audio.Left, sceneSettings.GeneralSettings.Audio.Left.LineLevel.GetValueOrDefault(), "l");
                // Two output channels are always written. In stereo, "r" comes from the right
                // channel; in every other mode, "r" repeats the left channel's settings.
                if (sceneSettings.GeneralSettings.Audio.Channels == AudioChannelsType.stereo)
                {
                    SaveAudioChannel(writer, sceneSettings.GeneralSettings.Audio.Right, sceneSettings.GeneralSettings.Audio.Right.LineLevel.GetValueOrDefault(), "r");
                }
                else
                {
                    SaveAudioChannel(writer, sceneSettings.GeneralSettings.Audio.Left, sceneSettings.GeneralSettings.Audio.Left.LineLevel.GetValueOrDefault(), "r");
                }
                writer.WriteEndElement();

                SaveVideoEncodingSettings("video_encoding", writer, sceneSettings);

                // video_mode holds the output format followed by the cam1 and cam2 lines. Both use
                // the canvas size, and the cameras are written only when the visibility rules in
                // SaveCameraSettings allow.
                writer.WriteStartElement("video_mode");
                SaveCameraSetting(writer, "output", sceneSettings.CanvasSize, sceneSettings.GeneralSettings.Video.FramesPerSecond);
                SaveCameraSettings(writer, 1, sceneSettings.CanvasSize, sceneSettings.PictureInPictureSettings);
                SaveCameraSettings(writer, 2, sceneSettings.CanvasSize, sceneSettings.PictureInPictureSettings);
                writer.WriteEndElement();

                SaveHdmiSettings(writer, sceneSettings, ProductType.HD2);

                writer.WriteEndElement();
            }

            /// <summary>
            /// Splits the address through the Union's byte fields and writes them as a dotted quad
            /// in the order b3_MSB, b2, b1, b0_LSB.
            /// </summary>
            private static void SaveIpv4(XmlWriter writer, string name, uint address)
            {
                Union union = new Union
                {
                    utemp = address
                };
                writer.WriteAttributeString(name, $"{union.b3_MSB}.{union.b2}.{union.b1}.{union.b0_LSB}");
            }

            /// <summary>
            /// Writes one heartrate element. Screen position, size and aspect-ratio flag are
            /// written only when no foreground image name is supplied. In that case the foreground
            /// is the fixed image name "HeartRate_1".
            /// </summary>
            public static void HeartRate(XmlWriter writer, IHeartRateElement heartRate, string foregroundImage, List<VciBin> vciBins, bool isSnapshot, ISaveCallbacks callbacks)
            {
                writer.WriteStartElement("heartrate");
                writer.WriteAttributeString("name", heartRate.SaveName);

                if (string.IsNullOrEmpty(foregroundImage))
                {
                    writer.WriteAttributeString("_screen_pos", $"({(int)heartRate.Location.X},{(int)heartRate.Location.Y})");

                    Size size = !heartRate.OriginalSize.HasValue || heartRate.Size.Width != 0 && heartRate.Size.Height != 0
                        ? new Size(heartRate.Size.Width, heartRate.Size.Height)
                        : new Size(heartRate.OriginalSize.Value.Width, heartRate.OriginalSize.Value.Height);
                    writer.WriteAttributeString("_size", $"({(int)size.Width},{(int)size.Height})");

                    // bool.ToString writes "True" or "False" here.
                    writer.WriteAttributeString("maintainaspectratio", heartRate.MaintainAspectRatio.ToString());
                }

                callbacks.WriteDataSource(writer, heartRate.Parameter, vciBins, isSnapshot, "datasource");

                writer.WriteAttributeString("foreground", string.IsNullOrEmpty(foregroundImage) ? "HeartRate_1" : foregroundImage);
                callbacks.WriteGroupAttribute(writer, heartRate);
                writer.WriteAttributeString("_transparent", heartRate.IsBackgroundTransparent ? "true" : "false");
                writer.WriteEndElement();
            }

            /// <summary>
            /// Draws a filled ellipse in the given colour, filling the whole size, and saves it as
            /// a PNG to filename. File.Create replaces any existing file.
            /// </summary>
            public static void MarkerImage(Size size, System.Windows.Media.Color colour, string filename)
            {
                // The bitmap is 96 DPI, so one device-independent unit is one pixel. The size is
                // truncated to whole pixels, while the ellipse uses the unrounded size.
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);

                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    SolidColorBrush solidColorBrush = new SolidColorBrush(colour);
                    // The outline uses the fill brush at 1.0 thickness, so the border is the same
                    // colour as the fill.
                    drawingContext.DrawEllipse(solidColorBrush, new System.Windows.Media.Pen(solidColorBrush, 1.0), new Point(size.Width / 2, size.Height / 2), size.Width / 2.0, size.Height / 2.0);
                }
                renderTargetBitmap.Render(drawingVisual);

                var imageFile = BitmapFrame.Create(renderTargetBitmap);

                PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                pngEncoder.Frames.Add(imageFile);

                using (FileStream filestream = File.Create(filename))
                {
                    pngEncoder.Save(filestream);
                }
            }

            /// <summary>
            /// Creates an image used as a background for a picture in picture element.
            /// </summary>
            /// <param name="writer">The XML writer with relevant context for the image path and the new image element.</param>
            /// <param name="imageFolder">The directory where the new background image should be saved.</param>
            /// <param name="fileName">The source file that is used as a template to create the new background image</param>
            /// <param name="imageName">The name of the image (this serves as the save name and intermittent reference in the XML file).</param>
            /// <param name="requiredSize">The required resolution/size of the image in pixels.</param>
            public static void PiPBackgroundImage(XmlWriter writer, string imageFolder, string fileName, string imageName, Size requiredSize)
            {
                // The image element is written before the file is rendered. Its path is always
                // images/{imageName}.png, relative to the saved file.
                writer.WriteStartElement("image");
                writer.WriteAttributeString("name", imageName);
                writer.WriteAttributeString("path", $"images/{imageName}.png");
                writer.WriteEndElement();

                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    // The source image is drawn stretched to requiredSize from the origin, without
                    // keeping its aspect ratio.
                    drawingContext.DrawImage(Helper.GetImageSource(fileName),new Rect(new Point(0, 0),new Size(requiredSize.Width, requiredSize.Height)));
                }

                // The visual is handed to SavePiPImage together with the folder and name, at the
                // same requiredSize.
                SavePiPImage(drawingVisual, requiredSize, imageFolder, imageName);
            }
        }
    }
}
