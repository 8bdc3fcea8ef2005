/*
 * Reads receiver, graph, G-ball, graphics and recorder settings from XML elements into result
 * objects or into the shared scene settings model. Each parser walks the attributes or child
 * elements of one element and matches them by local name, so namespaces are ignored. Values that
 * fail to parse, and attributes it does not know, leave the current setting untouched. Unknown
 * child elements of the GNSS, graphics and recorder sections add a text entry to the caller's
 * warnings list instead of throwing. LoadGraphicsSettings and Hd1RecorderSettings are two entry
 * points that share the recording, HDMI, video encoding and audio gain helpers. Both write into
 * the same GeneralSettings instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.Schema;
using Microsoft.VisualBasic;
using Racelogic.DataSource;
using Racelogic.MathsChannel;
using Racelogic.Utilities;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        public static partial class Load
        {
            /// <summary>
            /// Parse the G-Ball XElement action
            /// </summary>
            /// <param name="gBall">G-Ball Xelement</param>
            /// <returns>Return the X and Y graph datasource and range</returns>
            public static LoadGBallResult ParseGBall(XElement gBall)
            {
                // A fresh result is returned on every call, so any property whose attribute is
                // missing keeps the default set by LoadGBallResult.
                LoadGBallResult gBallResult = new LoadGBallResult();
                // Attributes are matched by local name and case-sensitively. A name that does not
                // match any case is skipped with no warning.
                foreach (XAttribute attribute in gBall.Attributes())
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "x_datasource":
                            gBallResult.XSource = attribute.Value;
                            break;
                        case "y_datasource":
                            gBallResult.YSource = attribute.Value;
                            break;
                        case "_transparent":
                            // Any value other than "true", in any letter case, gives false,
                            // including values such as "1" or "yes".
                            gBallResult.IsTransparent = string.Equals(attribute.Value, "true", StringComparison.OrdinalIgnoreCase);
                            break;
                        case "foreground":
                            gBallResult.ForegroundKey = attribute.Value;
                            break;
                        case "x_range":
                            // Two values are requested from the bracketed text. A null result, or
                            // either value failing double.TryParse, leaves XRange at its default.
                            string[] xRange = Helper.GetValuesFromParenthesis(attribute.Value, 2);
                            if (xRange != null)
                            {
                                if (double.TryParse(xRange[0], out double xRangeMin) && double.TryParse(xRange[1], out double xRangeMax))
                                {
                                    // The Point holds the range rather than a position: X is the
                                    // minimum and Y is the maximum. For example, parsed values -2
                                    // and 2 give Point(-2, 2).
                                    gBallResult.XRange = new Point(xRangeMin, xRangeMax);
                                }
                            }

                            break;
                        case "y_range":
                            string[] yRange = Helper.GetValuesFromParenthesis(attribute.Value, 2);
                            if (yRange != null)
                            {
                                if (double.TryParse(yRange[0], out double yRangeMin) && double.TryParse(yRange[1], out double yRangeMax))
                                {
                                    gBallResult.YRange = new Point(yRangeMin, yRangeMax);
                                }
                            }

                            break;
                        case "_reverselat":
                            // bool.TryParse accepts "true" or "false" in any case, with
                            // surrounding white space. Any other text leaves XDirection unchanged
                            // rather than resetting it.
                            if (bool.TryParse(attribute.Value, out bool reverseLatitude))
                            {
                                // A true latitude reversal fills right to left. A true longitude
                                // reversal fills top to bottom, as Save.GBall writes it.
                                gBallResult.XDirection = reverseLatitude ? FillDirectionType.RightToLeft : FillDirectionType.LeftToRight;
                            }

                            break;
                        case "_reverselng":
                            if (bool.TryParse(attribute.Value, out bool reverseLongitude))
                            {
                                // As with the latitude flag, a value that does not parse leaves
                                // YDirection as it was.
                                gBallResult.YDirection = reverseLongitude ? FillDirectionType.TopToBottom : FillDirectionType.BottomToTop;
                            }

                            break;
                        case "_markercolour":
                            // The fixed RGB value is passed to Helper.LoadColour as the second
                            // argument, to be used with the attribute text.
                            gBallResult.MarkerColour = Helper.LoadColour(attribute.Value, Color.FromRgb(213, 32, 39));
                            break;
                    }
                }

                return gBallResult;
            }

            /// <summary>
            /// Loads the GNSS past and active settings
            /// </summary>
            /// <param name="gnssElement">The gnss xelement</param>
            /// <param name="sceneSettings">The current scene model</param>
            public static void Gnss(XElement gnssElement, ISceneSettings sceneSettings, List<string> warnings)
            {
                // Child elements are handled in document order. If both a ublox and a hemisphere
                // element are present, the later one overwrites the receiver type and any settings
                // the two share.
                foreach (var element in gnssElement.Elements())
                {
                    switch (element.Name.LocalName)
                    {
                        case "ublox":
                        case "hemisphere":
                            // The match on "defaults" is exact and case-sensitive. When there is
                            // no such child, null is passed and the receiver element changes
                            // nothing.
                            var defaultsElement = element.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "defaults"));
                            LoadUbloxHemisphere(defaultsElement, element.Name.LocalName, sceneSettings);
                            break;
                        default:
                            warnings.Add("gnss element not recognised - " + element.Name.LocalName);
                            break;
                    }
                }
            }

            /// <summary>
            /// Load the settings from the ublox or hemisphere gnss element
            /// </summary>
            private static void LoadUbloxHemisphere(XElement defaultsElement, string engine, ISceneSettings sceneSettings)
            {
                // With no defaults element, even the receiver type is not set, so the previous
                // VideoVBox value stays.
                if (defaultsElement != null)
                {
                    var generalSettings = sceneSettings.GeneralSettings;
                    // Only "hemisphere" selects the 20 Hz receiver. Every other engine name, here
                    // "ublox", selects the 10 Hz one.
                    generalSettings.Gnss.VideoVBox = string.Equals("hemisphere", engine) ? VideoVBoxType.Vvb20Hz_Hemisphere : VideoVBoxType.Vvb10Hz_UBlox;
                    var satelliteSettings = generalSettings.Gnss.SatelliteSettings;
                    // These two variables are reused as scratch out targets by every numeric parse
                    // below. A value is only assigned to a setting inside a successful TryParse
                    // branch, so a failed parse, which zeroes the variable, never reaches a
                    // setting.
                    uint minimumValue = 0;
                    uint maximumValue = 0;
                    var dgps = defaultsElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "dgps"));
                    if (dgps != null)
                    {
                        // A missing mode attribute gives null, which falls to the default case.
                        // Matching is case-sensitive, so "SBAS" also resets the mode to None.
                        string dgpsMode = dgps.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "mode"))?.Value;
                        switch (dgpsMode)
                        {
                            case "sbas":
                                generalSettings.Gnss.DgpsMode = DgpsModeType.Sbas;
                                break;
                            case "rtk":
                                generalSettings.Gnss.DgpsMode = DgpsModeType.TwentyCm_Rtk;
                                break;
                            case "rtcm":
                                generalSettings.Gnss.DgpsMode = DgpsModeType.FortyCm_Rtcm;
                                break;
                            default:
                                generalSettings.Gnss.DgpsMode = DgpsModeType.None;
                                break;
                        }
                    }
                    else
                    {
                        // Unlike the other GNSS settings, which keep their value when their
                        // element is absent, a missing dgps element always resets DGPS to None.
                        generalSettings.Gnss.DgpsMode = DgpsModeType.None;
                    }

                    var tracking = defaultsElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "tracking"));
                    if (tracking != null)
                    {
                        var gps = tracking.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "gps"));
                        if (gps != null)
                        {
                            // The reserved and maximum counts are stored separately. This code
                            // does not check that reserved is at most maximum.
                            foreach (var attribute in gps.Attributes())
                            {
                                switch (attribute.Name.LocalName)
                                {
                                    case "reserved":
                                        if (uint.TryParse(attribute.Value, out minimumValue))
                                        {
                                            satelliteSettings.GpsTrackingReserved = minimumValue;
                                        }

                                        break;
                                    case "maximum":
                                        if (uint.TryParse(attribute.Value, out maximumValue))
                                        {
                                            satelliteSettings.GpsTrackingMaximum = maximumValue;
                                        }

                                        break;
                                }
                            }
                        }

                        // This sbas element under tracking holds the satellite counts. The sbas
                        // element read directly under defaults further down holds the SBAS mode
                        // and usage flags.
                        var sbas = tracking.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "sbas"));
                        if (sbas != null)
                        {
                            foreach (var attribute in sbas.Attributes())
                            {
                                switch (attribute.Name.LocalName)
                                {
                                    case "reserved":
                                        if (uint.TryParse(attribute.Value, out minimumValue))
                                        {
                                            satelliteSettings.SbasTrackingReserved = minimumValue;
                                        }

                                        break;
                                    case "maximum":
                                        if (uint.TryParse(attribute.Value, out maximumValue))
                                        {
                                            satelliteSettings.SbasTrackingMaximum = maximumValue;
                                        }

                                        break;
                                }
                            }
                        }
                    }

                    var navigation = defaultsElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "navigation"));
                    if (navigation != null)
                    {
                        foreach (var attribute in navigation.Attributes())
                        {
                            switch (attribute.Name.LocalName)
                            {
                                case "sats":
                                    // "sats" holds both limits in one bracketed pair. Both must
                                    // parse as unsigned integers. Because of the short-circuit &&,
                                    // a bad first value stops parsing, and neither limit is
                                    // written.
                                    string[] minMax = Helper.GetValuesFromParenthesis(attribute.Value, 2);
                                    if (minMax != null)
                                    {
                                        if (uint.TryParse(minMax[0], out minimumValue) && uint.TryParse(minMax[1], out maximumValue))
                                        {
                                            // Both limits are written only after both have parsed,
                                            // so a file can never change one without the other.
                                            satelliteSettings.Maximum = maximumValue;
                                            satelliteSettings.Minimum = minimumValue;
                                        }
                                    }

                                    break;
                                case "period":
                                    // The navigation period is stored as an unsigned integer with
                                    // no unit conversion or range check here.
                                    if (uint.TryParse(attribute.Value, out minimumValue))
                                    {
                                        satelliteSettings.NavigationPeriod = minimumValue;
                                    }

                                    break;
                                case "min_elevation":
                                    if (uint.TryParse(attribute.Value, out minimumValue))
                                    {
                                        satelliteSettings.MinimumElevation = minimumValue;
                                    }

                                    break;
                                case "dyn_mode":
                                    // The dynamic mode is taken only if its exact text is in
                                    // AvailableDynamicModes. Any other name keeps the current
                                    // mode.
                                    if (satelliteSettings.AvailableDynamicModes.Contains(attribute.Value))
                                    {
                                        satelliteSettings.DynamicMode = attribute.Value;
                                    }

                                    break;
                            }
                        }
                    }

                    var sbasDefaults = defaultsElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "sbas"));
                    if (sbasDefaults != null)
                    {
                        foreach (var attribute in sbasDefaults.Attributes())
                        {
                            switch (attribute.Name.LocalName)
                            {
                                case "mode":
                                    // The value must carry a lower-case "0x" prefix. "0X01" or a
                                    // bare "01" is ignored. For example, "0x01" removes the prefix
                                    // to give "01", which parses as hex 1, so SBAS is enabled.
                                    // "0x00" gives 0 and disables it.
                                    if (attribute.Value.StartsWith("0x"))
                                    {
                                        string hexValue = attribute.Value.Remove(0, 2);
                                        if (uint.TryParse(hexValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out minimumValue))
                                        {
                                            satelliteSettings.SbasEnabled = minimumValue != 0;
                                        }
                                    }

                                    break;
                                case "usage":
                                    if (attribute.Value.StartsWith("0x"))
                                    {
                                        // Same prefix rule as mode. The parsed number is then cast
                                        // straight to SbasUsageType, so a value such as "0x3" is
                                        // stored as 3 whether or not the enum names that value.
                                        string hexValue = attribute.Value.Remove(0, 2);
                                        if (uint.TryParse(hexValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out minimumValue))
                                        {
                                            satelliteSettings.SbasUsage = (SbasUsageType)minimumValue;
                                        }
                                    }

                                    break;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// This will parse the system setting graph element
            /// </summary>
            /// <param name="graph">System graph element</param>
            /// <returns>A graph result</returns>
            public static LoadGraphResult ParseGraph(XElement graph)
            {
                // Each attribute is applied on its own, so any subset may appear. Properties with
                // no attribute keep the defaults of LoadGraphResult.
                LoadGraphResult loadGraphResult = new LoadGraphResult();

                foreach (XAttribute attribute in graph.Attributes())
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "size":
                            // Width and height come from one bracketed pair and are applied only
                            // if both parse. The WPF Size constructor throws for a negative width
                            // or height, so such a pair raises an exception here rather than being
                            // skipped.
                            string[] sizes = Helper.GetValuesFromParenthesis(attribute.Value, 2);
                            if (sizes != null)
                            {
                                if (double.TryParse(sizes[0], out double width) && double.TryParse(sizes[1], out double height))
                                {
                                    loadGraphResult.Size = new Size(width, height);
                                }
                            }

                            break;
                        case "time_window_s":
                            if (double.TryParse(attribute.Value, out double timeWindow))
                            {
                                loadGraphResult.TimeWindowSeconds = timeWindow;
                            }

                            break;
                        case "background":
                            // The result's current colour is passed as the second argument to
                            // Helper.LoadColour. The same pattern is used for the axis and line
                            // colours below.
                            loadGraphResult.BackgroundColour = Helper.LoadColour(attribute.Value, loadGraphResult.BackgroundColour);
                            break;
                        case "axis_colour":
                            loadGraphResult.AxisColour = Helper.LoadColour(attribute.Value, loadGraphResult.AxisColour);
                            break;
                        case "line_thickness":
                            // The thickness must be a whole number. A value such as "1.5" fails
                            // int.TryParse and leaves TraceThickness unchanged.
                            if (int.TryParse(attribute.Value, out int lineThickness))
                            {
                                loadGraphResult.TraceThickness = lineThickness;
                            }

                            break;
                        case "datasource1":
                            loadGraphResult.DataSource = attribute.Value;
                            break;
                        case "colour1":
                            loadGraphResult.LineColour = Helper.LoadColour(attribute.Value, loadGraphResult.LineColour);
                            break;
                        case "range_min":
                            // The out variables declared here are reused by the range2_min and
                            // range2_max cases below. Every section of a switch shares one scope,
                            // so removing or renaming these cases breaks those later ones at
                            // compile time.
                            if (double.TryParse(attribute.Value, out var rangeMinimum))
                            {
                                loadGraphResult.RangeMinimum = rangeMinimum;
                            }

                            break;
                        case "range_max":
                            if (double.TryParse(attribute.Value, out var rangeMaximum))
                            {
                                loadGraphResult.RangeMaximum = rangeMaximum;
                            }

                            break;
                        case "datasource2":
                            loadGraphResult.DataSource2 = attribute.Value;
                            break;
                        case "colour2":
                            loadGraphResult.Line2Colour = Helper.LoadColour(attribute.Value, loadGraphResult.Line2Colour);
                            break;
                        case "range2_min":
                            // The second trace's range has no check against the first, and none
                            // that its minimum is below its maximum.
                            if (double.TryParse(attribute.Value, out rangeMinimum))
                            {
                                loadGraphResult.Range2Minimum = rangeMinimum;
                            }

                            break;
                        case "range2_max":
                            if (double.TryParse(attribute.Value, out rangeMaximum))
                            {
                                loadGraphResult.Range2Maximum = rangeMaximum;
                            }

                            break;
                    }
                }

                return loadGraphResult;
            }

            /// <summary>
            /// Parse the video graphics system settings
            /// </summary>
            /// <param name="settings">Settings xElement</param>
            /// <param name="sceneSettings">Current active scene settings model</param>
            /// <param name="warnings">Warning Strings</param>
            public static void LoadGraphicsSettings(XElement settings, ISceneSettings sceneSettings, List<string> warnings)
            {
                // A missing settings element is allowed and changes nothing. Hd1RecorderSettings
                // has no such check.
                if (settings == null)
                {
                    return;
                }

                var generalSettings = sceneSettings.GeneralSettings;
                // Child elements are processed in document order. Where two elements touch the
                // same setting, such as audio and audio_encoding, the later one wins.
                foreach (var element in settings.Elements())
                {
                    switch (element.Name.LocalName)
                    {
                        case "recording":
                            LoadRecordingSettings(element, generalSettings);
                            break;
                        case "audio":
                        case "audio_encoding":
                            foreach (var attribute in element.Attributes())
                            {
                                switch (attribute.Name.LocalName)
                                {
                                    case "mixing":
                                        // Enum.TryParse here is case-sensitive, and it also
                                        // accepts a numeric string. Only when it fails is the
                                        // value checked for "mixed", which maps to stereo. Any
                                        // other text keeps the current channel mode.
                                        if (Enum.TryParse(attribute.Value, out AudioChannelsType audioChannelsType))
                                        {
                                            generalSettings.Audio.Channels = audioChannelsType;
                                        }
                                        else if (string.Equals(attribute.Value, "mixed"))
                                        {
                                            generalSettings.Audio.Channels = AudioChannelsType.stereo;
                                        }

                                        break;
                                    case "sample_rate_KB":
                                        // In this format the sample rate is already in kilohertz
                                        // and is stored as given, for example "48" stores 48. The
                                        // HD1 recorder path divides a value in hertz by 1000
                                        // instead.
                                        if (double.TryParse(attribute.Value, out var sampleRate))
                                        {
                                            generalSettings.Audio.SampleRateKb = sampleRate;
                                        }

                                        break;
                                    case "bit_rate_KB":
                                        if (double.TryParse(attribute.Value, out var bitRate))
                                        {
                                            generalSettings.Audio.BitRateKb = bitRate;
                                        }

                                        break;
                                }
                            }

                            // Channel children (output_channel, as Save writes them, or channel)
                            // are read after the attributes. A channel missing gain or line_level
                            // resets that side to high sensitivity, 0 dB, mic level, rather than
                            // keeping its previous values.
                            foreach (var channel in element.Elements().Where(e => string.Equals(e.Name.LocalName, "channel") || string.Equals(e.Name.LocalName, "output_channel")))
                            {
                                LoadAudioChannel(channel, generalSettings.Audio);
                            }

                            break;
                        case "video_encoding":
                            LoadVideoEncodingSettings(element, generalSettings);
                            break;
                        case "video_mode":
                            foreach (var attribute in element.Attributes())
                            {
                                // "output" sets both the format and the frame rate together, and
                                // only when ParseCameraSettings succeeds.
                                if (attribute.Name.LocalName == "output")
                                {
                                    if (ParseCameraSettings(attribute.Value, out VideoFormatType videoFormat, warnings, out FramesPerSecondType fps))
                                    {
                                        generalSettings.Video.Format = videoFormat;
                                        generalSettings.Video.FramesPerSecond = fps;
                                    }
                                }
                                else if (attribute.Name.LocalName.StartsWith("cam") && int.TryParse(attribute.Name.LocalName.Remove(0, 3), out var pipIndex))
                                {
                                    LoadPerCameraSettings(attribute.Value, pipIndex, sceneSettings, warnings);
                                }
                                else
                                {
                                    warnings.Add("unitcfg->graphics->settings->format attribute not recognised - " + attribute.Name.LocalName);
                                }
                            }

                            break;
                        case "hdmi_mode":
                            LoadHdmiSettings(element, generalSettings);
                            break;
                        default:
                            warnings.Add("unitcfg->graphics->settings element not recognised - " + element.Name.LocalName);
                            break;
                    }
                }
            }

            /// <summary>
            /// Both outputs start at high sensitivity and 0 dB, so any text that matches neither
            /// branch resets the gain to that pair.
            /// </summary>
            private static void LoadAudioGain(XAttribute attrib, out AlcSensitivityType alcSensitivity, out AlcGainType alcGain)
            {
                alcSensitivity = AlcSensitivityType.high;
                alcGain = AlcGainType.ZerodB;

                if (attrib.Value.StartsWith("alc_"))
                {
                    // For "alc_low", Substring(4) gives "low", which is parsed case-sensitively as
                    // an AlcSensitivityType. If parsing fails, Enum.TryParse sets the out value to
                    // the enum's zero value, not to high. The gain stays 0 dB.
                    Enum.TryParse(attrib.Value.Substring(4), out alcSensitivity);
                }
                else if (int.TryParse(attrib.Value, out int result) && Enum.IsDefined(typeof(AlcGainType), result))
                {
                    alcSensitivity = AlcSensitivityType.off;
                    alcGain = (AlcGainType)result;
                }
            }

            /// <summary>
            /// The values are gathered across all attributes before anything is written, so
            /// attribute order does not matter. They are applied only once the id is known.
            /// </summary>
            internal static void LoadAudioChannel(XElement channel, AudioSettings audioSettings)
            {
                bool lineLevel = false;
                AlcSensitivityType alcSensitivity = AlcSensitivityType.high;
                AlcGainType alcGain = AlcGainType.ZerodB;
                AudioChannel audio = null;
                foreach (var attrib in channel.Attributes())
                {
                    switch (attrib.Name.LocalName)
                    {
                        case "line_level":
                            // Only the exact, lower-case "true" selects line level. Any other
                            // value, including "True", means mic level.
                            lineLevel = string.Equals(attrib.Value, "true");
                            break;
                        case "gain":
                            LoadAudioGain(attrib, out alcSensitivity, out alcGain);
                            break;
                        case "id":
                            // The id must be exactly "l" or "r". Any other id, or none at all,
                            // leaves audio null, and the channel is then discarded without a
                            // warning.
                            if (string.Equals(attrib.Value, "l"))
                            {
                                audio = audioSettings.Left;
                            }
                            else if (string.Equals(attrib.Value, "r"))
                            {
                                audio = audioSettings.Right;
                            }

                            break;
                    }
                }

                if (audio != null)
                {
                    audio.LineLevel = lineLevel;
                    audio.AlcSensitivity = alcSensitivity;
                    audio.AlcGain = alcGain;
                }
            }

            private static void LoadRecordingSettings(XElement element, GeneralSettings gs)
            {
                // Only the first attribute with this local name is read. A value that is not a
                // whole number of seconds is ignored.
                var attribute = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "prebuffer_period_s"));
                if (attribute != null && int.TryParse(attribute.Value, out var loggingPrebufferPeriod))
                {
                    // A value outside the logging limits is clamped, so a value below
                    // PreBufferPeriodMinimum is stored as that minimum. Math.Clamp throws if the
                    // minimum is greater than the maximum.
                    gs.Logging.PrebufferPeriodSeconds = Math.Clamp(loggingPrebufferPeriod, gs.Logging.PreBufferPeriodMinimum, gs.Logging.PreBufferPeriodMaximum);
                }

                attribute = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "max_file_sz_GiB"));
                if (attribute != null && double.TryParse(attribute.Value, out var maximumValue))
                {
                    // The maximum file size is stored as given, with no range check.
                    gs.Logging.Graphics.MaxFileSizeGb = maximumValue;
                }
            }

            private static void LoadVideoEncodingSettings(XElement element, GeneralSettings gs)
            {
                // The bit rate is nullable so that a missing or bad bit_rate_MB can be told apart
                // from a real value. Without a bit rate, Quality is not touched.
                double? videoBitRate = null;
                int intraFrameInterval = 0;
                foreach (var attribute in element.Attributes())
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "bit_rate_MB":
                            if (double.TryParse(attribute.Value, out var bitRate))
                            {
                                videoBitRate = bitRate;
                            }

                            break;
                        case "i_frame_interval":
                            // A value that does not parse leaves the interval at 0, and no quality
                            // pair below has an interval of 0.
                            int.TryParse(attribute.Value, out intraFrameInterval);
                            break;
                        case "variable_rate":
                            // Only the exact "false" clears variable rate. No value in the file
                            // ever sets it back to true.
                            if (string.Equals(attribute.Value, "false"))
                            {
                                gs.Video.IsVariableRate = false;
                            }

                            break;
                        case "max_b_frames":
                            if (int.TryParse(attribute.Value, out var bFramesCount))
                            {
                                gs.Video.MaxBFrames = bFramesCount;
                            }

                            break;
                    }
                }

                //Calculate the quality dependant upon values
                if (videoBitRate.HasValue)
                {
                    // Only three exact pairs map to a quality level: 16 and 2 gives High, 12 and 4
                    // gives Medium, and 8 and 30 gives Low. Any other pair, such as 16 with 4,
                    // leaves Quality unchanged. The bit rate is used only for this choice and is
                    // not stored.
                    if (videoBitRate.Value == 16.0 && intraFrameInterval == 2)
                    {
                        gs.Video.Quality = VideoQualityType.High;
                    }
                    else if (videoBitRate.Value == 12.0 && intraFrameInterval == 4)
                    {
                        gs.Video.Quality = VideoQualityType.Medium;
                    }
                    else if (videoBitRate.Value == 8.0 && intraFrameInterval == 30)
                    {
                        gs.Video.Quality = VideoQualityType.Low;
                    }
                }
            }

            /// <summary>
            /// Load the HDMI settings
            /// </summary>
            internal static void LoadHdmiSettings(XElement element, GeneralSettings gs)
            {
                // A settings model with no Hdmi object ignores the whole element.
                if (gs.Hdmi != null)
                {
                    var mode = HdmiMode.off;
                    foreach (var attribute in element.Attributes())
                    {
                        switch (attribute.Name.LocalName)
                        {
                            case "mode":
                                // The mode name is parsed case-sensitively. A failed parse leaves
                                // gs.Hdmi.Mode unchanged.
                                if (Enum.TryParse(attribute.Value, out mode))
                                {
                                    gs.Hdmi.Mode = mode;
                                }

                                break;
                            case "audio":
                                // Only the exact "off" (HD2) or "false" (HD1) disables HDMI audio.
                                // Any other value leaves the current setting, so audio is never
                                // re-enabled from the file.
                                if (string.Equals(attribute.Value, "off") || string.Equals(attribute.Value, "false"))
                                {
                                    gs.Hdmi.IsAudioEnabled = false;
                                }

                                break;
                        }
                    }
                }
            }

            private static void LoadPerCameraSettings(string value, int cameraIndex, ISceneSettings sceneSettings, List<string> warnings)
            {
                // A string that fails ParseCameraSettings changes nothing for this camera. Any
                // format warning it adds still goes into warnings.
                if (ParseCameraSettings(value, out VideoFormatType videoFormat, warnings, out FramesPerSecondType fps))
                {
                    // Only the frame rate is copied, into every picture-in-picture element whose
                    // Index equals the number taken from the attribute name. If no element has
                    // that index, nothing changes.
                    foreach (var pip in sceneSettings.PictureInPictureSettings.PictureInPictureElements.Where(e => e.Index == cameraIndex))
                    {
                        pip.FramesPerSecond = fps;
                    }
                }
            }

            /// <summary>
            /// The value has the shape "&lt;bracketed width and height&gt;@&lt;fps&gt;". It returns
            /// false without a warning when there is no single '@', the frame rate is not a defined
            /// FramesPerSecondType value, or the size does not parse. It adds a warning only for a
            /// size that parses but is not supported.
            /// </summary>
            private static bool ParseCameraSettings(string value, out VideoFormatType videoFormat, List<string> warnings, out FramesPerSecondType fps)
            {
                bool success = false;
                // These defaults are returned whenever parsing fails early. Callers ignore the out
                // values unless the method returns true.
                videoFormat = VideoFormatType.Hd1920x1080;
                fps = FramesPerSecondType.Sixty;
                string[] formatAndFPS = value.Split('@');
                if (formatAndFPS.Length == 2)
                {
                    // The frame rate is checked first and written to fps before the resolution is
                    // read. So on a false return, fps can already hold the parsed value.
                    if (int.TryParse(formatAndFPS[1], out int fpsValue) && Enum.IsDefined(typeof(FramesPerSecondType), fpsValue))
                    {
                        fps = (FramesPerSecondType)fpsValue;
                        string[] resolution = Helper.GetValuesFromParenthesis(formatAndFPS[0], 2);
                        if (resolution != null)
                        {
                            if (double.TryParse(resolution[0], out double width) && double.TryParse(resolution[1], out double height))
                            {
                                success = true;

                                // Only 1920 by 1080 and 1280 by 720 succeed. For example, a size
                                // of 1280 by 1024 parses but sets success back to false and adds
                                // the warning.
                                if (width == 1920 && height == 1080)
                                {
                                    videoFormat = VideoFormatType.Hd1920x1080;
                                }
                                else if (width == 1280 && height == 720)
                                {
                                    videoFormat = VideoFormatType.Hd1280x720;
                                }
                                else
                                {
                                    success = false;
                                    warnings.Add("unitcfg->graphics->settings->format video format not recognised");
                                }
                            }
                        }
                    }
                }

                return success;
            }

            /// <summary>
            /// The settings element must not be null, because its Elements() call is not guarded.
            /// The recording and HDMI children go through the same helpers as LoadGraphicsSettings.
            /// </summary>
            public static void Hd1RecorderSettings(XElement settings, ISceneSettings sceneSettings, List<string> warnings)
            {
                GeneralSettings generalSettings = sceneSettings.GeneralSettings;
                foreach (var element in settings.Elements())
                {
                    switch (element.Name.LocalName)
                    {
                        case "recording":
                            LoadRecordingSettings(element, generalSettings);
                            break;
                        case "video":
                            LoadHd1VideoSettings(element, sceneSettings);
                            break;
                        case "hdmi":
                        // Both element names are accepted and parsed the same way.
                        case "hdmi_mode":
                            LoadHdmiSettings(element, generalSettings);
                            break;
                        case "audio":
                            LoadHd1AudioSettings(element, generalSettings);
                            break;
                        default:
                            warnings.Add("unitcfg->recorder element not recognised - " + element.Name.LocalName);
                            break;
                    }
                }
            }

            internal static void LoadHd1AudioSettings(XElement audioElement, GeneralSettings gs)
            {
                // Both local functions capture gs, so they write straight into the shared audio
                // settings.
                void LoadHd1AudioInputSettings(XElement input)
                {
                    // The gain text is kept only to check that gain_line was present. The actual
                    // values come from LoadAudioGain.
                    string inputType = null, gain = null;
                    AlcSensitivityType alcSensitivity = AlcSensitivityType.high;
                    AlcGainType alcGain = AlcGainType.ZerodB;
                    AudioChannel audio = null;
                    foreach (var attribute in input.Attributes())
                    {
                        switch (attribute.Name.LocalName)
                        {
                            // Only "internal" and "external" select an input. Any other id leaves
                            // audio null, and the input is then skipped.
                            case "id":
                                if (string.Equals(attribute.Value, "internal"))
                                {
                                    audio = gs.Audio.Internal;
                                }
                                else if (string.Equals(attribute.Value, "external"))
                                {
                                    audio = gs.Audio.External;
                                }

                                break;
                            case "type":
                                inputType = attribute.Value;
                                break;
                            case "gain_line":
                                gain = attribute.Value;
                                LoadAudioGain(attribute, out alcSensitivity, out alcGain);
                                break;
                        }
                    }

                    // An input is applied only when it has a known id, a non-blank type and a
                    // gain_line. If any of these is missing, the channel keeps all its previous
                    // values.
                    if (audio != null && !string.IsNullOrWhiteSpace(inputType) && !string.IsNullOrWhiteSpace(gain))
                    {
                        // "Line" and "Mic" are matched case-sensitively. Any other non-blank type
                        // stores null, so LineLevel is left undetermined rather than false.
                        if (string.Equals(inputType, "Line"))
                        {
                            audio.LineLevel = true;
                        }
                        else if (string.Equals(inputType, "Mic"))
                        {
                            audio.LineLevel = false;
                        }
                        else
                        {
                            audio.LineLevel = null;
                        }

                        audio.AlcSensitivity = alcSensitivity;
                        audio.AlcGain = alcGain;
                    }
                }

                void LoadHd1AudioOutputSettings(XElement output)
                {
                    foreach (var attribute in output.Attributes())
                    {
                        switch (attribute.Name.LocalName)
                        {
                            case "mixing":
                                // The mixing value is first tried as an enum name or number. Only
                                // if that fails are the short forms "ext" and "int" mapped to
                                // audio_ext and audio_int.
                                if (Enum.TryParse(attribute.Value, out AudioChannelsType mixingType))
                                {
                                    gs.Audio.Channels = mixingType;
                                }
                                else if (string.Equals(attribute.Value, "ext"))
                                {
                                    gs.Audio.Channels = AudioChannelsType.audio_ext;
                                }
                                else if (string.Equals(attribute.Value, "int"))
                                {
                                    gs.Audio.Channels = AudioChannelsType.audio_int;
                                }

                                break;
                            case "sample_rate":
                                if (int.TryParse(attribute.Value, out var sampleRate))
                                {
                                    // The HD1 sample rate is in hertz and must be an integer.
                                    // "48000" becomes 48.0, while "44100.0" fails int.TryParse and
                                    // is ignored.
                                    gs.Audio.SampleRateKb = sampleRate / 1000.0;
                                }

                                break;
                            case "bit_rate":
                                if (int.TryParse(attribute.Value, out var bitRate))
                                {
                                    // The bit rate is converted the same way, so "128000" becomes
                                    // 128.0.
                                    gs.Audio.BitRateKb = bitRate / 1000.0;
                                }

                                break;
                        }
                    }
                }

                // Children other than output and input are ignored here, with no warning.
                foreach (var element in audioElement.Elements())
                {
                    switch (element.Name.LocalName)
                    {
                        case "output":
                            LoadHd1AudioOutputSettings(element);
                            break;
                        case "input":
                            LoadHd1AudioInputSettings(element);
                            break;
                    }
                }
            }

            private static void LoadHd1VideoSettings(XElement videoElement, ISceneSettings sceneSettings)
            {
                var outputElement = videoElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "output"));
                if (outputElement != null)
                {
                    var formatElement = outputElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "format"));
                    if (formatElement != null)
                    {
                        var resolutionAttribute = formatElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "resolution"));
                        if (resolutionAttribute != null)
                        {
                            // The resolution is written as "1920x1080" and split on a lower-case
                            // 'x'. An unsupported pair such as "720x576" is ignored silently, with
                            // no warning.
                            string[] resolution = resolutionAttribute.Value.Split('x');
                            if (resolution.Length == 2 && double.TryParse(resolution[0], out double width) && double.TryParse(resolution[1], out double height))
                            {
                                if (width == 1920 && height == 1080)
                                {
                                    sceneSettings.GeneralSettings.Video.Format = VideoFormatType.Hd1920x1080;
                                }
                                else if (width == 1280 && height == 720)
                                {
                                    sceneSettings.GeneralSettings.Video.Format = VideoFormatType.Hd1280x720;
                                }
                            }
                        }

                        var fpsAttribute = formatElement.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "fps"));
                        // The fps attribute is applied on its own, separately from the resolution,
                        // and only if FramesPerSecondType defines that integer.
                        if (fpsAttribute != null && int.TryParse(fpsAttribute.Value, out int fps) && Enum.IsDefined(typeof(FramesPerSecondType), fps))
                        {
                            sceneSettings.GeneralSettings.Video.FramesPerSecond = (FramesPerSecondType)fps;
                        }
                    }

                    var encodingElement = outputElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "encoding"));
                    if (encodingElement != null)
                    {
                        // The HD1 encoding element is read by the same parser as the graphics
                        // video_encoding element. It therefore uses the same attribute names and
                        // the same three bit rate and interval pairs for quality.
                        LoadVideoEncodingSettings(encodingElement, sceneSettings.GeneralSettings);
                    }
                }

                // Every child whose name starts with "cam" is handled in document order, even when
                // no output element is present.
                foreach (var cameraElement in videoElement.Elements().Where(e => e.Name.LocalName.StartsWith("cam")))
                {
                    LoadHd1CamSettings(cameraElement, sceneSettings.PictureInPictureSettings);
                }
            }
        }
    }
}
