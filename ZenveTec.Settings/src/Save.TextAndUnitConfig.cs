/*
 * Writes a scene's unit configuration as RLCFG XML, either to VBOXHD.XML in a folder or to a
 * MemoryStream. Both VBoxHdXml overloads go through WriteVBoxHdXml, which writes the version
 * information, then the targets, then UnitConfig. UnitConfig first builds the list of CAN VCI bins
 * with GetVciBins and passes that same list to each section that refers to CAN data. Text elements
 * are written by SaveText, which gets its format attributes from SaveFormatFunction, and track
 * maps are written by Track. A non-null elementOrGroupCanSignals gives a reduced output that
 * leaves out the controller, GNSS, VBOX, serial, Bluetooth and data logger sections and writes a
 * filtered maths channel list instead.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Racelogic.CanPackage;
using Racelogic.Core;
using Racelogic.DataSource;
using Racelogic.DataSource.Can;
using Racelogic.LapTiming;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        public static partial class Save
        {
            /// <param name="writer"> The <see cref="XmlWriter"/>. </param>
            public static void SaveFormatFunction(XmlWriter writer, IParameterProperties parameter, ITextFormatOptions formatOptions, string requiredFormatFunction = "", bool isAlternateDisplay = false)
            {
                // Chooses a printf-style format string and a format-function name from the
                // parameter's source type and sub-type, then writes them as the fmtfn, fmtstr and
                // flags attributes. Both values start empty. Any source or sub-type that no branch
                // handles leaves them empty and reaches the ArgumentException below. With a null
                // writer nothing is written, so the call only checks that a format exists.
                var formatFunction = "";
                StringBuilder formatString = null;

                // Receiver - Based on selected item
                switch (parameter.ParameterSource)
                {
                    case ParameterSourceType.Gnss:
                        {
                            // For Gnss sources, Parameter holds a GpsParameterSourceType, and the
                            // cast depends on that pairing.
                            var gnssParameterSourceType = (GpsParameterSourceType)parameter.Parameter;
                            switch (gnssParameterSourceType)
                            {
                                case GpsParameterSourceType.UtcTime:
                                case GpsParameterSourceType.LocalTime:
                                case GpsParameterSourceType.TimeStationary:
                                case GpsParameterSourceType.TimeMoving:
                                    // All four time values share the user's TimeFormat choice.
                                    GetTimeFormat(formatOptions.TimeFormat, out formatFunction, out formatString);
                                    break;
                                case GpsParameterSourceType.Latitude:
                                case GpsParameterSourceType.Longitude:
                                    // The sub-type is passed on so that latitude and longitude can
                                    // be formatted differently.
                                    GetLatLongFormat(formatOptions.LatLongFormat, gnssParameterSourceType, out formatFunction, out formatString);
                                    break;
                                case GpsParameterSourceType.DayOfMonth:
                                case GpsParameterSourceType.Month:
                                    // Day and month are zero-padded to two digits, so 7 shows as
                                    // "07". Year is padded to four digits below.
                                    formatString = new StringBuilder("%02d");
                                    formatFunction = "uint32";
                                    break;
                                case GpsParameterSourceType.Year:
                                    formatString = new StringBuilder("%04d");
                                    formatFunction = "uint16";
                                    break;
                                case GpsParameterSourceType.Flags:
                                case GpsParameterSourceType.Hori_acc_mm:
                                case GpsParameterSourceType.Vert_acc_mm:
                                case GpsParameterSourceType.Spd_acc_mm:
                                case GpsParameterSourceType.Hdg_acc_mm:
                                case GpsParameterSourceType.Pos_dop:
                                    // The default format string is kept, but the function name is
                                    // replaced afterwards: Pos_dop becomes "uint16" and the other
                                    // five become "uint32", whatever GetDefaultFormatString chose.
                                    GetDefaultFormatString(formatOptions, false, false, out formatFunction, out formatString);
                                    formatFunction = gnssParameterSourceType == GpsParameterSourceType.Pos_dop ? "uint16" : "uint32";
                                    break;
                                default:
                                    // Speed, GradientPercentage and VBoxSolutionType are formatted
                                    // without a sign. VBoxSolutionType also passes false for
                                    // decimals.
                                    var allowSign = gnssParameterSourceType != GpsParameterSourceType.Speed &&
                                                               gnssParameterSourceType != GpsParameterSourceType.GradientPercentage &&
                                                               gnssParameterSourceType != GpsParameterSourceType.VBoxSolutionType;
                                    // Only this branch and the DeltaV/LapDistance branch forward
                                    // requiredFormatFunction, which lets a caller ask for a
                                    // specific function name.
                                    GetDefaultFormatString(formatOptions, allowSign, gnssParameterSourceType != GpsParameterSourceType.VBoxSolutionType, out formatFunction, out formatString, requiredFormatFunction);
                                    break;
                            }
                        }
                        break;
                    case ParameterSourceType.Can:
                    case ParameterSourceType.CanBus2:
                        // Both CAN buses take their format from the CanSignal itself rather than
                        // from a sub-type enum.
                        GetCanFormatString(formatOptions, (CanSignal)parameter.Parameter, out formatFunction, out formatString);
                        break;
                    case ParameterSourceType.MathsChannel:
                    case ParameterSourceType.StaticTarget:
                        GetDefaultFormatString(formatOptions, true, true, out formatFunction, out formatString);
                        break;
                    case ParameterSourceType.PerformanceTest:
                        // The format is chosen from PerformanceTestDisplay, not from Parameter.
                        GetPerformanceTestFormatString(formatOptions, parameter.PerformanceTestDisplay, out formatFunction, out formatString);
                        break;
                    case ParameterSourceType.PerformanceTestAlternateDisplayType:
                        GetPerformanceTestAlternateDisplayFormatString(formatOptions, (PerformanceTestDisplayType)parameter.Parameter, out formatFunction, out formatString);
                        break;
                    case ParameterSourceType.SystemInformation:
                        var systemInformationParameterSourceType = (SystemInformationParameterSourceType)parameter.Parameter;
                        switch (systemInformationParameterSourceType)
                        {
                            case SystemInformationParameterSourceType.CanFileName:
                            case SystemInformationParameterSourceType.VideoFileName:
                            case SystemInformationParameterSourceType.VboFileName:
                                // File names are written as plain strings.
                                formatString = new StringBuilder("%s");
                                formatFunction = "string";
                                break;
                            case SystemInformationParameterSourceType.CapacityBytes:
                            case SystemInformationParameterSourceType.FreeSpaceBytes:
                                // Builds "%", an optional pad character, the width and "lu" for an
                                // unsigned 64-bit count. Zero padding with IntegerPlaces 10 gives
                                // "%010lu", space padding with 6 gives "% 6lu", and any other pad
                                // choice with 6 gives "%6lu".
                                formatString = new StringBuilder("%");
                                if (formatOptions.PadCharacter == PadCharacterType.Zero)
                                {
                                    formatString.Append("0");
                                }
                                else if (formatOptions.PadCharacter == PadCharacterType.Space)
                                {
                                    formatString.Append(" ");
                                }

                                formatString.Append(formatOptions.IntegerPlaces).Append("lu");
                                formatFunction = "uint64";
                                break;
                            default:
                                // Other system values get no sign, and only FreeSpacePercent gets
                                // decimal places.
                                GetDefaultFormatString(formatOptions, false, systemInformationParameterSourceType == SystemInformationParameterSourceType.FreeSpacePercent, out formatFunction, out formatString);
                                break;
                        }
                        break;
                    case ParameterSourceType.LapTiming:
                        // isAlternateDisplay is forwarded only here. SaveText uses the default
                        // false for the main display.
                        GetLapTimingFormatString(formatOptions, (LapTimingParameterSourceType)parameter.Parameter, isAlternateDisplay, out formatFunction, out formatString);
                        break;
                    case ParameterSourceType.StaticInformation:
                        GetStaticInfoFormatString((StaticInformationParameterSourceType)parameter.Parameter, out formatFunction, out formatString);
                        break;
                    case ParameterSourceType.Obd:
                        GetDefaultFormatString(formatOptions, true, true, out formatFunction, out formatString);
                        break;
                    case ParameterSourceType.Oled:
                        var oledParameterSourceType = (OledParameterSourceType)parameter.Parameter;
                        switch (oledParameterSourceType)
                        {
                            case OledParameterSourceType.CurrentLapTime:
                            case OledParameterSourceType.ReferenceLapTime:
                                // Lap times reuse the time format, with "valid_" added in front of
                                // the function name it returned.
                                GetTimeFormat(formatOptions.TimeFormat, out formatFunction, out formatString);
                                formatFunction = "valid_" + formatFunction;
                                break;
                            case OledParameterSourceType.DeltaT:
                                GetDefaultFormatString(formatOptions, true, true, out formatFunction, out formatString);
                                break;
                            case OledParameterSourceType.DeltaV:
                            case OledParameterSourceType.LapDistance:
                                // Any Oled sub-type other than these five leaves both values empty
                                // and so throws below.
                                GetDefaultFormatString(formatOptions, false, true, out formatFunction, out formatString, requiredFormatFunction);
                                break;
                        }
                        break;
                    case ParameterSourceType.HdLite:
                        GetDefaultFormatString(formatOptions, true, true, out formatFunction, out formatString);
                        break;
                    case ParameterSourceType.HeartRateMonitor:
                        // Heart rate is formatted without sign or decimals and asks for the
                        // "uint16" function.
                        GetDefaultFormatString(formatOptions, false, false, out formatFunction, out formatString, "uint16");
                        break;
                    case ParameterSourceType.GeoFencing:
                        // Geofence parameters are localised keyword strings. The Timestamp keyword
                        // is compared directly.
                        var geoFenceKeywordString = parameter.Parameter as string;
                        if (string.Equals(geoFenceKeywordString, GeoFencingSourceType.Timestamp.LocalisedString(false)))
                        {
                            GetDefaultFormatString(formatOptions, false, false, out formatFunction, out formatString);
                        }
                        else
                        {
                            // Replaces the text before the first ':' with "{0}" so the keyword can
                            // be compared with the localised templates of GeoFencingSourceType.
                            // For example, "Zone1:Status" becomes "{0}:Status".
                            geoFenceKeywordString = geoFenceKeywordString.Replace(geoFenceKeywordString.Substring(0, geoFenceKeywordString.IndexOf(':')), "{0}");
                            // Every enum value whose localised template equals the rewritten
                            // keyword is visited. Only Status and Period set a format, so a
                            // keyword with no match leaves the values empty and throws below.
                            foreach (var geoFenceType in ((GeoFencingSourceType[])Enum.GetValues(typeof(GeoFencingSourceType))).Where(g => string.Equals(geoFenceKeywordString, g.LocalisedString(false))))
                            {
                                switch (geoFenceType)
                                {
                                    case GeoFencingSourceType.Status:
                                        GetDefaultFormatString(formatOptions, true, false, out formatFunction, out formatString);
                                        break;
                                    case GeoFencingSourceType.Period:
                                        GetDefaultFormatString(formatOptions, false, false, out formatFunction, out formatString);
                                        break;
                                }
                            }
                        }
                        break;
                }
                // An empty function or an empty format string means no branch produced a format.
                if (string.IsNullOrEmpty(formatFunction) || formatString == null ||
                    string.IsNullOrEmpty(formatString.ToString()))
                {
                    throw new ArgumentException("SaveFormatFunction - not implemented");
                }
                writer?.WriteAttributeString("fmtfn", formatFunction);
                writer?.WriteAttributeString("fmtstr", formatString.ToString());
                // flags is 0x00 when invalid data is shown as zero and 0x04 otherwise.
                // SaveAlternateDisplayForSecondStartLine adds its hold bit to the same base.
                writer?.WriteAttributeString("flags", formatOptions.DisplayInvalidDataAsZero ? "0x00" : "0x04");
            }

            /// <param name="writer"> The <see cref="XmlWriter"/>. </param>
            /// <param name="count"> Used to generate default names if not set. </param>
            public static void SaveText(XmlWriter writer, ITextElement text, int count, Func<string, bool> imageExists, List<VciBin> vciBins, ISaveCallbacks callbacks)
            {
                // LapTiming Specific

                bool IsUsingSecondStartLine()
                {
                    // True only for the two Bravarex current-lap parameters, which need extra
                    // alternate-display entries tied to lap and split events.
                    return text.Parameter.ParameterSource == ParameterSourceType.LapTiming &&
                        ((LapTimingParameterSourceType)text.Parameter.Parameter == LapTimingParameterSourceType.BravarexCurrentLapFromStartFinishLine
                        || (LapTimingParameterSourceType)text.Parameter.Parameter == LapTimingParameterSourceType.BravarexCurrentLapFromSplitLine);
                }

                // An alternate display is saved only for lap timing. It is saved when the user
                // enabled it, and always for the second-start-line parameters. A null
                // AlternateDisplay counts as disabled.
                bool ShouldSaveAlternateDisplay()
                {
                    return text.Parameter.ParameterSource == ParameterSourceType.LapTiming
                        && ((text.AlternateDisplay?.IsEnabled ?? false) || IsUsingSecondStartLine());
                }

                // Determine if we are rendering locations as absolute or relative
                var useRelativeCoordinates = imageExists == null;

                // MotorsportLabs - static images, i.e. those that do not change. Currently only text.
                if (text.Parameter.ParameterSource == ParameterSourceType.None)
                {
                    // In relative mode an empty image name is passed. Otherwise the element's
                    // SaveName must be in the image set, or saving stops with an exception.
                    if (useRelativeCoordinates)
                    {
                        StaticImageProperties(writer, text, "", false, callbacks);
                    }
                    else if (imageExists(text.SaveName))
                    {
                        StaticImageProperties(writer, text, text.SaveName, false, callbacks);
                    }
                    else
                    {
                        throw new NotImplementedException(
                            "SaveText - text image is not present in image dictionary");
                    }

                    // The label element is opened after the static image properties, and the font
                    // attribute written further down goes onto the label.
                    writer.WriteStartElement("label");
                    writer.WriteAttributeString("text", text.Text);
                }
                else
                {
                    writer.WriteStartElement("text");

                    // An unnamed element gets "Text_" plus count, so count 3 gives "Text_3". The
                    // name is stored back on the element, so later saves reuse it.
                    if (string.IsNullOrWhiteSpace(text.SaveName))
                    {
                        text.SaveName = $"Text_{count}";
                    }

                    writer.WriteAttributeString("name", text.SaveName);

                    if (useRelativeCoordinates)
                    {
                        // The screen position is truncated to whole pixels and is written only in
                        // relative mode.
                        writer.WriteAttributeString("_screen_pos", $"({(int)text.Location.X},{(int)text.Location.Y})");
                    }

                    // Width and height are rounded half up for positive sizes, so 99.5 becomes 100
                    // and 99.4 becomes 99.
                    writer.WriteAttributeString("offset", $"(0,0,{(int)(text.Size.Width + 0.5)},{(int)(text.Size.Height + 0.5)})");
                    // Any alignment other than Left, including centred, is written as
                    // middle_right.
                    writer.WriteAttributeString("justification", text.FormatOptions.TextAlignment == TextAlignmentType.Left ? "middle_left" : "middle_right");
                }

                writer.WriteAttributeString("font", Helper.GetFontName(text.TypeFaceOptions));

                if (text.Parameter.ParameterSource != ParameterSourceType.None)
                {
                    // Order on the element is data source, format attributes, group, then any
                    // alternate-display children.
                    callbacks.WriteDataSource(writer, text.Parameter, vciBins, useRelativeCoordinates);
                    if (IsUsingSecondStartLine())
                    {
                        // Second-start-line text also records the enum name of its parameter.
                        writer.WriteAttributeString("_datasource", text.Parameter.Parameter.ToString());
                    }

                    // Called with the default isAlternateDisplay of false. The alternate entries
                    // format themselves.
                    SaveFormatFunction(writer, text.Parameter, text.FormatOptions);
                    callbacks.WriteGroupAttribute(writer, text);

                    if (ShouldSaveAlternateDisplay())
                    {
                        if (IsUsingSecondStartLine())
                        {
                            SaveAlternateDisplayForSecondStartLine(writer, text);
                        }
                        else
                        {
                            callbacks.WriteNormalAlternateDisplay(writer, text, vciBins, useRelativeCoordinates);
                        }
                    }
                }
                else
                {
                    // Closes the label. The shared WriteEndElement below then closes one more
                    // element, so this path relies on StaticImageProperties leaving one element
                    // open.
                    writer.WriteEndElement();
                }

                // Closes the text element, or, on the label path, the element that was open before
                // the label.
                writer.WriteEndElement();
            }

            public static void SaveAlternateDisplayForSecondStartLine(XmlWriter writer, ITextElement text)
            {
                // Writes one altdisplay child with the same size, alignment and font as the main
                // text, a fixed period of 0, and the given event and data source.
                void WriteEntry(string eventType, string datasource, bool holdDisplay)
                {
                    writer.WriteStartElement("altdisplay");
                    writer.WriteAttributeString("event", eventType);
                    writer.WriteAttributeString("period", "0");
                    writer.WriteAttributeString("offset", $"(0,0,{(int)(text.Size.Width + 0.5)},{(int)(text.Size.Height + 0.5)})");
                    writer.WriteAttributeString("justification", text.FormatOptions.TextAlignment == TextAlignmentType.Left ? "middle_left" : "middle_right");
                    writer.WriteAttributeString("font", Helper.GetFontName(text.TypeFaceOptions));
                    writer.WriteAttributeString("datasource", datasource);
                    // Formats the entry as an alternate display of the same lap-timing parameter.
                    GetLapTimingFormatString(text.FormatOptions, (LapTimingParameterSourceType)text.Parameter.Parameter, true, out var formatFunction, out var formatString);
                    writer.WriteAttributeString("fmtfn", formatFunction);
                    writer.WriteAttributeString("fmtstr", formatString.ToString());
                    // Adds 8 for a held display to the base of 0 or 4 set by
                    // DisplayInvalidDataAsZero. Held with zero-for-invalid gives "0x08", held
                    // otherwise gives 12, written as "0x0C", and unheld gives "0x00" or "0x04".
                    writer.WriteAttributeString("flags", text.FormatOptions.DisplayInvalidDataAsZero ? $"0x{(holdDisplay ? 8 : 0):X2}" : $"0x{(holdDisplay ? 12 : 4):X2}");
                    writer.WriteEndElement();
                }

                // Any other lap-timing parameter writes no entries.
                switch ((LapTimingParameterSourceType)text.Parameter.Parameter)
                {
                    case LapTimingParameterSourceType.BravarexCurrentLapFromStartFinishLine:
                        // From the start/finish line there is one entry: at lap end it shows the
                        // previous lap time and holds it.
                        WriteEntry("laptiming.end_lap", "lapresults.lap.previous.lap_time_ms", true);
                        break;
                    case LapTimingParameterSourceType.BravarexCurrentLapFromSplitLine:
                        // From the split line, the split time is shown unheld at each split. At
                        // lap end the previous lap's split[1] time is shown and held.
                        WriteEntry("laptiming.end_split", "laptiming.split_time_ms", false);
                        WriteEntry("laptiming.end_lap", "lapresults.lap.previous.split[1].time_ms", true);
                        break;
                }
            }

            public static void Track(XmlWriter writer, ITrackElement track, string backgroundImage, string positionMarkerImage, int ignoreStartLineCount, int ignoreFinishLineCount)
            {
                // Writes a map element containing a marker and a _trackdata child. An empty
                // backgroundImage selects relative placement, which writes the screen position and
                // the ignore-line counts and falls back to the track's own image.
                writer.WriteStartElement("map");
                writer.WriteAttributeString("name", track.SaveName);

                if (string.IsNullOrEmpty(backgroundImage))
                {
                    writer.WriteAttributeString("_screen_pos", $"({(int)track.Location.X},{(int)track.Location.Y})");
                    writer.WriteAttributeString("_ignorestartlinecount", $"{ignoreStartLineCount}");
                    writer.WriteAttributeString("_ignorefinishlinecount", $"{ignoreFinishLineCount}");
                }

                // An auto-detected track writes type tracks_database and skips the region
                // calculation, so map_region is written as "(0,0,0,0)".
                writer.WriteAttributeString("type", track.AutoDetect ? "tracks_database" : "fixed");

                LatitudeMinutes topLeftLatCoord = 0;
                LatitudeMinutes bottomRightLatCoord = 0;
                LongitudeMinutes topLeftLongCoord = 0;
                LongitudeMinutes bottomRightLongCoord = 0;

                if (!track.AutoDetect)
                {
                    // For example, a 400 by 200 metre track with an offset of 5 gives a 20 metre
                    // border on every side.
                    var border = System.Math.Max(track.TrackSizeInMetres.X, track.TrackSizeInMetres.Y) / 100 * TrackPercentageOffset;  // add on a 5% border around the track
                    var latLong = BasePoint.ConvertMetresToLatLong(border, -border);
                    // The converted point holds longitude in X and latitude in Y.
                    topLeftLongCoord = latLong.X;
                    topLeftLatCoord = latLong.Y;
                    latLong = BasePoint.ConvertMetresToLatLong(0, 0);
                    // Only the last ConvertMetresToLatLong result is kept. The two calls before it
                    // overwrite latLong without it being read.
                    latLong = BasePoint.ConvertMetresToLatLong(-track.TrackSizeInMetres.Y, track.TrackSizeInMetres.X);
                    latLong = BasePoint.ConvertMetresToLatLong(-track.TrackSizeInMetres.Y - border, track.TrackSizeInMetres.X + border);
                    bottomRightLongCoord = latLong.X;
                    bottomRightLatCoord = latLong.Y;
                    // Metres per pixel on each axis, including both borders. For 400 m plus 40 m
                    // of border over a width of 880 pixels, X is 0.500, written with three
                    // decimals.
                    writer.WriteAttributeString("pixel_res", $"({(track.TrackSizeInMetres.X + 2 * border) / track.Size.Width:0.000},{(track.TrackSizeInMetres.Y + 2 * border) / track.Size.Height:0.000})");
                }

                // The order is top-left latitude, bottom-right longitude, bottom-right latitude,
                // top-left longitude.
                writer.WriteAttributeString("map_region", $"({(double)topLeftLatCoord},{(double)bottomRightLongCoord},{(double)bottomRightLatCoord},{(double)topLeftLongCoord})");
                writer.WriteAttributeString("image", string.IsNullOrEmpty(backgroundImage) ? track.BackgroundImage : backgroundImage);

                if (track.AutoDetect)
                {
                    // Auto-detected maps write a reserved size instead of a pixel resolution.
                    writer.WriteAttributeString("reserved_size", $"({track.Size.Width},{track.Size.Height})");
                }

                writer.WriteStartElement("dynamic_point");
                writer.WriteAttributeString("name", track.SaveName + "_marker");
                // The marker follows the longitude data source on x and the latitude data source
                // on y.
                writer.WriteAttributeString("x_datasource", "vbox.lng_degE7");
                writer.WriteAttributeString("y_datasource", "vbox.lat_degE7");
                // An empty marker image falls back to the track's position indicator image.
                writer.WriteAttributeString("image", string.IsNullOrEmpty(positionMarkerImage) ? track.PositionIndicatorImage : positionMarkerImage);
                writer.WriteAttributeString("trgtpt_offset", "(0,0)");
                writer.WriteEndElement();

                writer.WriteStartElement("_trackdata");

                if (!track.AutoDetect)
                {
                    // Fixed tracks store the image size and the drawing style. Auto-detected
                    // tracks store at most the position colour.
                    writer.WriteAttributeString("imagesize", $"({track.Size.Width},{track.Size.Height})");
                    writer.WriteAttributeString("trackcolour", Colour(track.Colour));
                    writer.WriteAttributeString("isfilled", track.IsFilled.ToString());
                    writer.WriteAttributeString("outlinecolor", Colour(track.OutlineColour));
                    writer.WriteAttributeString("isoutlinevisible", track.IsOutlineVisible.ToString());
                    writer.WriteAttributeString("outlinewidth", track.OutlineWidth.ToString());
                    writer.WriteAttributeString("showsplits", track.ShowSplits.ToString());
                    if (!track.UserDefinedPositionImage)
                    {
                        // A position colour is written only when the marker is not a user-defined
                        // image.
                        writer.WriteAttributeString("positioncolour", Colour(track.PositionColour));
                    }

                    if (track.IsUserTrack)
                    {
                        writer.WriteAttributeString("basepoint", $"({(double)BasePoint.Latitude},{(double)BasePoint.Longitude},{BasePoint.Ratio})");
                        writer.WriteAttributeString("tracksizemetres", $"({track.TrackSizeInMetres.X},{track.TrackSizeInMetres.Y})");
                        // Each point is wrapped in brackets and the results are joined, so points
                        // p1 and p2 give "(p1),(p2)", using each point's ToString.
                        writer.WriteAttributeString("points", $"({string.Join("),(", track.TrackPositionInMetres)})");
                    }
                    else
                    {
                        // Database tracks are identified by country and circuit name. The base
                        // point is added only in relative placement.
                        writer.WriteAttributeString("country", track.Country.Name);
                        writer.WriteAttributeString("circuit", track.Circuit.Name);
                        if (string.IsNullOrEmpty(backgroundImage))
                        {
                            writer.WriteAttributeString("basepoint", $"({(double)BasePoint.Latitude},{(double)BasePoint.Longitude},{BasePoint.Ratio})");
                        }
                    }
                }
                else if (!track.UserDefinedPositionImage)
                {
                    writer.WriteAttributeString("positioncolour", Colour(track.PositionColour));
                }

                // Closes _trackdata, then the following call closes map.
                writer.WriteEndElement();

                writer.WriteEndElement();
            }

            /// <summary>
            ///     Write all configuration data of graphics.
            /// </summary>
            /// <param name="writer"> The <see cref="XmlWriter"/>. </param>
            /// <param name="folder"> The name of folder where project composition data is present. </param>
            /// <param name="sceneSettings"> The configuration data of graphics. </param>
            /// <param name="dataLoggerExtraChannels"> Used by the channel properties save command. </param>
            internal static void UnitConfig(XmlWriter writer, string folder, ISceneSettings sceneSettings, List<System.Xml.Linq.XElement> dataLoggerExtraChannels,
                List<CanSignal> elementOrGroupCanSignals, List<IMathsChannel> elementOrGroupMathsChannels, OledFlags oled,
                ProductType product, out List<VciBin> vciBins)
            {
                // The element name and the optional user attribute come from the general settings.
                writer.WriteStartElement(sceneSettings.GeneralSettings.UnitCfgSectionName);

                if (!string.IsNullOrEmpty(sceneSettings.GeneralSettings.UnitCfgUserName))
                {
                    writer.WriteAttributeString("user", sceneSettings.GeneralSettings.UnitCfgUserName);
                }

                // The bins are built before any section because VbController, VBox, Can,
                // DataLogger and the maths channel sources all take the list. The out parameter
                // hands the same list back to the caller.
                vciBins = GetVciBins(sceneSettings, elementOrGroupCanSignals, product);

                if (elementOrGroupCanSignals == null)
                {
                    // The performance-test flag is true only when a Tests list exists and has at
                    // least one entry.
                    VbController(writer, sceneSettings, vciBins, sceneSettings.PerformanceTestSettings?.Tests?.Count > 0, product);
                    Gnss(writer, sceneSettings.GeneralSettings.Gnss, product);
                    VBox(writer, sceneSettings, vciBins);
                }

                // CAN is written in both modes. With a signal filter it carries only the VCI bins.
                Can(writer, sceneSettings, vciBins, sceneSettings.GeneralSettings.VbController.VBoxSource, elementOrGroupCanSignals, oled, product);

                if (elementOrGroupCanSignals == null)
                {
                    Serial(writer, sceneSettings.GeneralSettings.Serial, oled);
                    Bluetooth(writer, sceneSettings.GeneralSettings.BlueTooth, sceneSettings.ObdSettings, product);
                    DataLogger(writer, sceneSettings, vciBins, dataLoggerExtraChannels, product);
                }
                else
                {
                    // In the filtered mode, a null elementOrGroupMathsChannels keeps every maths
                    // channel. Otherwise only channels found by Contains in that list are written.
                    writer.WriteStartElement("mathsChannels");

                    foreach (var channel in sceneSettings.MathsChannels)
                    {
                        if (elementOrGroupMathsChannels == null || elementOrGroupMathsChannels.Contains(channel))
                        {
                            // Each channel uses its own name for both name arguments and a fixed
                            // 64-bit float format in signed scientific notation with six decimals.
                            SaveChannel(writer, channel.Name, channel.Name, channel.Units, "FLOAT64: %+.6E", GetMathsChannnelSource(sceneSettings, channel, vciBins, product));
                        }
                    }

                    writer.WriteEndElement();
                }

                if (sceneSettings.GeneralSettings.Ethernet != null)
                {
                    writer.WriteStartElement("ethernet");
                    // Static mode adds the address, gateway and netmask. DHCP mode writes only the
                    // mode.
                    writer.WriteAttributeString("mode", sceneSettings.GeneralSettings.Ethernet.UseDhcp ? "dhcp" : "static");
                    if (!sceneSettings.GeneralSettings.Ethernet.UseDhcp)
                    {
                        SaveIpv4(writer, "ip", sceneSettings.GeneralSettings.Ethernet.IpAddress);
                        SaveIpv4(writer, "gateway", sceneSettings.GeneralSettings.Ethernet.Gateway);
                        SaveIpv4(writer, "netmask", sceneSettings.GeneralSettings.Ethernet.NetMask);
                    }
                    writer.WriteEndElement();
                }

                // ProductType.HD1 writes a Recorder section, and every other product writes
                // Graphics.
                if (product == ProductType.HD1)
                {
                    Recorder(writer, sceneSettings, elementOrGroupCanSignals);
                }
                else
                {
                    Graphics(writer, sceneSettings, elementOrGroupCanSignals);
                }

                writer.WriteEndElement();
            }

            public static void VBoxHdXml(string tempFolderName, string softwareVersion, string vehicleDatabaseVersion, string circuitDatabaseVersion, bool isWebApp, ISceneSettings sceneSettings, List<System.Xml.Linq.XElement> dataLoggerExtraChannels, List<CanSignal> elementOrGroupCanSignals, List<IMathsChannel> elementOrGroupMathsChannels, OledFlags oled, out List<VciBin> vciBins, ProductType product = ProductType.HD2)
            {
                // The folder is checked before the writer opens VBOXHD.XML inside it. The writer
                // is disposed after WriteVBoxHdXml has flushed it.
                FileRoutines.CheckFolderExists(tempFolderName);

                using (var writer = XmlWriter.Create(Path.Combine(tempFolderName, "VBOXHD.XML"), FileRoutines.GetXmlSettings()))
                {
                    WriteVBoxHdXml(writer, tempFolderName, softwareVersion, vehicleDatabaseVersion, circuitDatabaseVersion, isWebApp, sceneSettings, dataLoggerExtraChannels, elementOrGroupCanSignals, elementOrGroupMathsChannels, oled, out vciBins, product);
                }
            }

            public static MemoryStream VBoxHdXml(string softwareVersion, string vehicleDatabaseVersion, string circuitDatabaseVersion, bool isWebApp, ISceneSettings sceneSettings, List<System.Xml.Linq.XElement> dataLoggerExtraChannels, List<CanSignal> elementOrGroupCanSignals, List<IMathsChannel> elementOrGroupMathsChannels, OledFlags oled, out List<VciBin> vciBins, ProductType product = ProductType.HD2)
            {
                // Writes the same content as the file overload, using an empty folder name. The
                // returned stream belongs to the caller.
                var stream = new MemoryStream();
                using (var writer = XmlWriter.Create(stream, FileRoutines.GetXmlSettings()))
                {
                    WriteVBoxHdXml(writer, "", softwareVersion, vehicleDatabaseVersion, circuitDatabaseVersion, isWebApp, sceneSettings, dataLoggerExtraChannels, elementOrGroupCanSignals, elementOrGroupMathsChannels, oled, out vciBins, product);
                }

                return stream;
            }

            private static void WriteVBoxHdXml(XmlWriter writer, string tempFolderName, string softwareVersion, string vehicleDatabaseVersion, string circuitDatabaseVersion, bool isWebApp, ISceneSettings sceneSettings, List<System.Xml.Linq.XElement> dataLoggerExtraChannels, List<CanSignal> elementOrGroupCanSignals, List<IMathsChannel> elementOrGroupMathsChannels, OledFlags oled, out List<VciBin> vciBins, ProductType product)
            {
                // The RLCFG root holds the version information, the targets and the unit
                // configuration, in that order. The final Flush pushes buffered output before the
                // caller disposes the writer.
                writer.WriteStartDocument();
                writer.WriteStartElement("RLCFG");
                WriteVersionInformation(writer, softwareVersion, vehicleDatabaseVersion, circuitDatabaseVersion, isWebApp, product);
                Targets(writer, elementOrGroupCanSignals, product);
                UnitConfig(writer, tempFolderName, sceneSettings, dataLoggerExtraChannels, elementOrGroupCanSignals, elementOrGroupMathsChannels, oled, product, out vciBins);
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
            }

            private static int DataRateToInt(DataRate value)
            {
                // Maps the enum to bits per second, so Baud2000K gives 2000000. Any other value
                // throws ArgumentException.
                switch (value)
                {
                    case DataRate.Baud500K:
                        return 500000;
                    case DataRate.Baud1000K:
                        return 1000000;
                    case DataRate.Baud2000K:
                        return 2000000;
                    case DataRate.Baud4000K:
                        return 4000000;
                    case DataRate.Baud5000K:
                        return 5000000;
                    case DataRate.Baud8000K:
                        return 8000000;
                    case DataRate.Baud10000K:
                        return 10000000;
                    default:
                        throw new ArgumentException("DataRate value not supported", nameof(value));
                }
            }

            internal static void Can(XmlWriter writer, ISceneSettings sceneSettings, List<VciBin> vciBins, VboxSourceType vboxSource, List<CanSignal> elementOrGroupCanSignals, OledFlags oled, ProductType product)
            {
                writer.WriteStartElement("can");
                // Bus settings are written only for a full configuration. Bus 1 gets CanSettings2
                // for HD1 and null for every other product.
                if (elementOrGroupCanSignals == null)
                {
                    SaveCanBus(writer, 0, sceneSettings.CanSettings, vboxSource, oled, product);
                    SaveCanBus(writer, 1, product == ProductType.HD1 ? sceneSettings.CanSettings2 : null, vboxSource, oled, product);
                }
                // VCI bins are written in both modes.
                SaveVci(writer, sceneSettings, vciBins, elementOrGroupCanSignals, product);
                writer.WriteEndElement();
            }

            private static void CheckForVciBin(int bus, CanSignal item, List<VciBin> vciBins, ProductType product)
            {
                // Finds this signal's bin on the bus, then creates, replaces or merges it. The
                // lookup at the end is repeated because the bin found here may have been removed
                // and replaced.
                var vciBin = Helper.GetVciBin(bus, item, vciBins, product);
                if (item.Source == CanOrBluetoothSourceType.Lidar)
                {
                    if (vciBin == null)
                    {
                        // A Lidar signal gets a bin with identifier 0 and its own data length. An
                        // existing Lidar bin is left unchanged.
                        vciBins.Add(new VciBin(bus, 0, (int)item.Signal.DataLengthCode, item.SignalSource));
                    }
                }
                else
                {
                    if (vciBin == null)
                    {
                        var multiplexorAttributes = item.MultiplexorType == MultiplexorType.Extended ? Helper.GetSignalAttributesAsString(item.MultiplexorSignal.Signal, product) : "";
                        var multiplexorValue = item.MultiplexorType == MultiplexorType.Extended ? (float)item.Multiplexor : 0.0f;
                        var multiplexorName = item.MultiplexorType == MultiplexorType.Extended ? item.MultiplexorSignal.Name : "";
                        // Extended CAN identifiers get bit 31 set to mark them apart from standard
                        // ones, so extended 0x123 becomes 0x80000123.
                        var identifier = item.Signal.IsExtended ? item.Signal.Identifier | 0x80000000 : item.Signal.Identifier;
                        vciBins.Add(new VciBin(bus, (int)identifier, (int)item.Signal.DataLengthCode, item.SignalSource, multiplexorAttributes, multiplexorValue, multiplexorName));
                    }
                    else if (vciBin.Dlc != item.Signal.DataLengthCode && vciBin.Dlc != -1)
                    {
                        // A data length that differs from the bin's marks the bin with Dlc -1,
                        // kept together with its identifier and multiplexor. Once a bin is at -1,
                        // later signals fall through to the merge branch.
                        vciBins.Remove(vciBin);
                        vciBins.Add(new VciBin(bus, vciBin.Identifier, -1, item.SignalSource, vciBin.MultiplexorSignalAttributes, vciBin.MultiplexorValue, vciBin.MultiplexorName));
                    }
                    else
                    {
                        // The source is a comma-separated list, and each source is added only
                        // once. Vehicle database sources go to the front and others to the end, so
                        // "A" plus a vehicle database "B" gives "B,A".
                        var splitSource = vciBin.Source.Split(new char[] { ',' }).ToList();
                        if (!splitSource.Contains(item.SignalSource))
                        {
                            if (item.Source == CanOrBluetoothSourceType.VehicleDatabase)
                            {
                                splitSource.Insert(0, item.SignalSource);
                            }
                            else
                            {
                                splitSource.Add(item.SignalSource);
                            }

                            vciBins.Remove(vciBin);
                            var mergedBin = new VciBin(bus, vciBin.Identifier, vciBin.Dlc, string.Join(",", splitSource.ToArray()), vciBin.MultiplexorSignalAttributes, vciBin.MultiplexorValue, vciBin.MultiplexorName);
                            // The replacement bin keeps the signals collected so far.
                            mergedBin.Signals.AddRange(vciBin.Signals);
                            vciBins.Add(mergedBin);
                        }
                    }
                }

                // Each bin lists the signals it carries, in the order they were added.
                Helper.GetVciBin(bus, item, vciBins, product)?.Signals.Add(item);
            }

            public static List<VciBin> GetVciBins(ISceneSettings sceneSettings, List<CanSignal> elementOrGroupCanSignals, ProductType product)
            {
                // Builds a new list on each call and numbers the signals once all bins are built.
                var vciBins = new List<VciBin>();

                void GetVciBin(int bus, CanSettings canSettings)
                {
                    // Buses in RacelogicOutput mode contribute no bins.
                    if (canSettings.Mode != CanModeType.RacelogicOutput)
                    {
                        // For a full configuration, the bus's valid signals are scanned, plus the
                        // driver information signal when logging asks for it. With a filter, only
                        // the given signals are scanned. In both cases only multiplexed signals
                        // produce bins.
                        if (elementOrGroupCanSignals == null)
                        {
                            if (sceneSettings.GeneralSettings.Logging.IncludeDriverInfoFromCan)
                            {
                                // The driver information signal is always taken from the first CAN
                                // settings, whichever settings this call received.
                                CheckForVciBin(bus, sceneSettings.CanSettings.DriverInfoSignal, vciBins, product);
                            }

                            foreach (var item in canSettings.Signals.Where(c => c.IsValid))
                            {
                                if (item.MultiplexorType != MultiplexorType.NotMultiplexed)
                                {
                                    CheckForVciBin(bus, item, vciBins, product);
                                }
                            }
                        }
                        else
                        {
                            foreach (var item in elementOrGroupCanSignals)
                            {
                                if (item.MultiplexorType != MultiplexorType.NotMultiplexed)
                                {
                                    CheckForVciBin(bus, item, vciBins, product);
                                }
                            }
                        }
                    }
                }

                // Only bus 0 is scanned, and for HD1 nothing is scanned, so HD1 gets an empty
                // list.
                if (product != ProductType.HD1)
                {
                    GetVciBin(0, sceneSettings.CanSettings);
                }

                // Each signal keeps the index of the bin that carries it, which a scene names as
                // "can.bin[n]".
                for (int bin = 0; bin < vciBins.Count; bin++)
                {
                    // Indexes are set only after all bins exist, because CheckForVciBin removes
                    // and re-adds bins and so reorders the list. Signals in the third bin get Bin
                    // 2.
                    foreach (var signal in vciBins[bin].Signals)
                    {
                        signal.Bin = bin;
                    }
                }

                return vciBins;
            }
        }
    }
}
