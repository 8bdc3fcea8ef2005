/*
 * Turns parts of a unit configuration XML into scene elements and data-source descriptions. The
 * source-string parsers match the first space-separated token of a source to an enum value stored
 * in a ParameterProperties, and the unit helpers read an optional " scaling=" suffix to pick a
 * unit. The element loaders read screen position and size attributes directly, leave the rest of
 * the parsing to ZenveTec.Settings.FileRoutines.Load, resolve image keys through dictionaries,
 * then fetch an element with GetElement and call its Initialise. The settings loaders pass their
 * XML to Load routines together with the "SceneCanvas" application resource and show any returned
 * messages through the "LoadUserNotification" resource. The needle dictionary is built once by
 * LoadNeedles through its ref parameter and then handed to the gauge loaders.
 */
using Racelogic.DataSource;
using Racelogic.FileRoutines;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Collections.Generic;
using System.IO;
using ZenveTec.Settings;
using static ZenveTec.Settings.FileRoutines;

namespace ZenveTec
{
    static partial class VVBHD
    {
        /// <summary>
        /// Maps a static-information source string to a ParameterProperties with ParameterSource
        /// StaticInformation. Only the text before the first space is matched, so "unit.id.serial
        /// anything" still selects UnitSerialNumber. Any token not listed returns null rather than
        /// a half-filled object, so callers must check for null.
        /// </summary>
        private static ParameterProperties LoadStaticInfoSource(string source, ElementType elementType)
        {
            var sourceSplit = source.Split(' ');
            // The object is built before the switch so each case only has to set Parameter; the
            // default case discards it.
            var pp = new ParameterProperties(elementType) { ParameterSource = ParameterSourceType.StaticInformation };
            switch (sourceSplit[0])
            {
                case "unit.id.serial":
                    pp.Parameter = StaticInformationParameterSourceType.UnitSerialNumber;
                    break;
                case "tracks.current_str":
                    pp.Parameter = StaticInformationParameterSourceType.CurrentTrackName;
                    break;
                case "misc.scene_str":
                    pp.Parameter = StaticInformationParameterSourceType.CurrentSceneName;
                    break;
                case "unit.id.type":
                    pp.Parameter = StaticInformationParameterSourceType.UnitType;
                    break;
                case "unit.id.subtype":
                    pp.Parameter = StaticInformationParameterSourceType.SubType;
                    break;
                case "tracks.db.vers_str":
                    pp.Parameter = StaticInformationParameterSourceType.TrackmapDatabaseVersion;
                    break;
                case "tracks.db.date_str":
                    pp.Parameter = StaticInformationParameterSourceType.TrackmapDatabaseDateTime;
                    break;
                case "gnss.utc_offset":
                    pp.Parameter = StaticInformationParameterSourceType.GpsToUtcOffset;
                    break;
                case "unit.fw.vers_str":
                    pp.Parameter = StaticInformationParameterSourceType.FirmwareVersion;
                    break;
                case "fpga.fw_str":
                    pp.Parameter = StaticInformationParameterSourceType.FpgaFirmware;
                    break;
                case "fpga.hw_str":
                    pp.Parameter = StaticInformationParameterSourceType.FpgaHardware;
                    break;
                case "unit.fw.date_str":
                    pp.Parameter = StaticInformationParameterSourceType.FirmwareDateTime;
                    break;
                case "unit.hw.pcb_str":
                    pp.Parameter = StaticInformationParameterSourceType.MainPcb;
                    break;
                case "gnss.fw_str":
                    pp.Parameter = StaticInformationParameterSourceType.GnssFirmware;
                    break;
                case "gnss.hw_str":
                    pp.Parameter = StaticInformationParameterSourceType.GnssHardware;
                    break;
                default:
                    pp = null;
                    break;
            }
            return pp;
        }

        /// <summary>
        /// Builds a StaticTarget ParameterProperties, but only when the GeneralSettings resource
        /// has VBox.AllowStaticTargets set; otherwise it returns null for every source. The
        /// resource is cast directly, so a GeneralSettings must be registered under
        /// "GeneralSettings" before this runs.
        /// </summary>
        private static ParameterProperties LoadStaticTargetSource(string source, ElementType elementType)
        {
            ParameterProperties pp = null;
            if (((GeneralSettings)Application.Current.Resources["GeneralSettings"]).VBox.AllowStaticTargets)
            {
                pp = new ParameterProperties(elementType) { ParameterSource = ParameterSourceType.StaticTarget };

                // Only target index 0 is matched. Any other source still returns a StaticTarget
                // object whose Parameter has not been set by this method.
                if (source.StartsWith("target[0]."))
                {
                    // Strips the 10-character "target[0]." prefix, so "target[0].range_m
                    // scaling=0.001" becomes "range_m scaling=0.001". The remaining text, suffix
                    // included, is what GetDistanceUnits reads, and in this example it gives
                    // DistanceUnit.Kilometre.
                    source = source.Remove(0, 10);
                    var sourceSplit = source.Split(' ');
                    switch (sourceSplit[0])
                    {
                        case "bearing_deg":
                            // bearing_deg sets only Parameter and leaves the unit fields
                            // untouched.
                            pp.Parameter = StaticTargetSourceType.BearingToTarget;
                            break;
                        case "range_m":
                            pp.Parameter = StaticTargetSourceType.RangeToTarget;
                            pp.DistanceUnits = GetDistanceUnits(source);
                            break;
                    }
                }
            }
            return pp;
        }

        /// <summary>
        /// Maps a system-information source to ParameterProperties. Most tokens keep
        /// ParameterSource SystemInformation, but "day", "month" and "year" switch it to Gnss, so
        /// the returned ParameterSource depends on the token and not only on which loader was
        /// called. Unknown tokens return null.
        /// </summary>
        private static ParameterProperties LoadSystemSource(string source, ElementType elementType)
        {
            ParameterProperties pp = new ParameterProperties(elementType) { ParameterSource = ParameterSourceType.SystemInformation };
            var sourceSplit = source.Split(' ');
            switch (sourceSplit[0])
            {
                case "active_capacity_bytes":
                    pp.Parameter = SystemInformationParameterSourceType.CapacityBytes;
                    break;
                case "active_free_space_bytes":
                    pp.Parameter = SystemInformationParameterSourceType.FreeSpaceBytes;
                    break;
                case "active_free_space_pc":
                    pp.Parameter = SystemInformationParameterSourceType.FreeSpacePercent;
                    break;
                case "status_logging":
                    pp.Parameter = SystemInformationParameterSourceType.LoggingActiveFlag;
                    break;
                case "status_media_ok":
                    pp.Parameter = SystemInformationParameterSourceType.MediaAvailableFlag;
                    break;
                case "day":
                    // ParameterSource is overwritten as well as Parameter, so that it agrees with
                    // the GpsParameterSourceType value assigned next.
                    pp.ParameterSource = ParameterSourceType.Gnss;
                    pp.Parameter = GpsParameterSourceType.DayOfMonth;
                    break;
                case "month":
                    pp.ParameterSource = ParameterSourceType.Gnss;
                    pp.Parameter = GpsParameterSourceType.Month;
                    break;
                case "year":
                    pp.ParameterSource = ParameterSourceType.Gnss;
                    pp.Parameter = GpsParameterSourceType.Year;
                    break;
                case "filename.datalogger":
                    pp.Parameter = SystemInformationParameterSourceType.VboFileName;
                    break;
                case "filename.recorder":
                    pp.Parameter = SystemInformationParameterSourceType.VideoFileName;
                    break;
                case "filename.can":
                    pp.Parameter = SystemInformationParameterSourceType.CanFileName;
                    break;
                default:
                    pp = null;
                    break;
            }
            return pp;
        }

        /// <summary>
        /// Maps a GNSS source to ParameterProperties with ParameterSource Gnss. Several tokens are
        /// aliases for one parameter: tod_ms and utc_ms, the short and long latitude and longitude
        /// names, and both moving-period names. Tokens that carry units read the matching unit
        /// helper from the whole source string, so "speed_gnd_mps scaling=2.236936292054402" gives
        /// Speed with SpeedUnit.Mph. Unknown tokens return null.
        /// </summary>
        private static ParameterProperties LoadVboxSource(string source, ElementType elementType)
        {
            var pp = new ParameterProperties(elementType) { ParameterSource = ParameterSourceType.Gnss };
            var sourceSplit = source.Split(' ');
            switch (sourceSplit[0])
            {
                case "sats_used":
                    pp.Parameter = GpsParameterSourceType.Satellites;
                    break;
                // Both spellings fall through to one assignment, so files that use either name
                // load the same UtcTime parameter.
                case "tod_ms":
                case "utc_ms":
                    pp.Parameter = GpsParameterSourceType.UtcTime;
                    break;
                case "local_ms":
                    pp.Parameter = GpsParameterSourceType.LocalTime;
                    break;
                case "lat_degE7":
                case "latitude_degE7":
                    pp.Parameter = GpsParameterSourceType.Latitude;
                    break;
                case "lng_degE7":
                case "longitude_degE7":
                    pp.Parameter = GpsParameterSourceType.Longitude;
                    break;
                case "speed_gnd_mps":
                    pp.Parameter = GpsParameterSourceType.Speed;
                    pp.SpeedUnits = GetSpeedUnits(source);
                    break;
                case "heading_deg":
                    pp.Parameter = GpsParameterSourceType.Heading;
                    pp.DistanceUnits = GetDistanceUnits(source);
                    break;
                case "alt_msl_m":
                    pp.Parameter = GpsParameterSourceType.Height;
                    pp.DistanceUnits = GetDistanceUnits(source);
                    break;
                case "lng_acc_smth_mps2":
                    pp.Parameter = GpsParameterSourceType.LongitudinalAcceleration;
                    pp.AccelerationUnits = GetAccelUnits(source);
                    break;
                case "lat_acc_smth_mps2":
                    pp.Parameter = GpsParameterSourceType.LateralAcceleration;
                    pp.AccelerationUnits = GetAccelUnits(source);
                    break;
                case "combo_acc_smth_mps2":
                    pp.Parameter = GpsParameterSourceType.ComboG;
                    pp.AccelerationUnits = GetAccelUnits(source);
                    break;
                case "turn_radius_smth_m":
                    pp.Parameter = GpsParameterSourceType.RadiusOfTurn;
                    pp.DistanceUnits = GetDistanceUnits(source);
                    break;
                case "speed_d_mps":
                    pp.Parameter = GpsParameterSourceType.VerticalSpeed;
                    pp.SpeedUnits = GetSpeedUnits(source);
                    break;
                // From here the entries set only Parameter; no unit helper is consulted, so any
                // scaling suffix on these sources is ignored.
                case "flags":
                    pp.Parameter = GpsParameterSourceType.Flags;
                    break;
                case "hori_acc_mm":
                    pp.Parameter = GpsParameterSourceType.Hori_acc_mm;
                    break;
                case "vert_acc_mm":
                    pp.Parameter = GpsParameterSourceType.Vert_acc_mm;
                    break;
                case "spd_acc_mm":
                    pp.Parameter = GpsParameterSourceType.Spd_acc_mm;
                    break;
                case "hdg_acc_mm":
                    pp.Parameter = GpsParameterSourceType.Hdg_acc_mm;
                    break;
                case "pos_dop":
                    pp.Parameter = GpsParameterSourceType.Pos_dop;
                    break;
                case "dist_total_m":
                    pp.Parameter = GpsParameterSourceType.DistanceSincePowerup;
                    pp.DistanceUnits = GetDistanceUnits(source);
                    break;
                case "dist_run_m":
                    pp.Parameter = GpsParameterSourceType.DistanceSinceStationary;
                    pp.DistanceUnits = GetDistanceUnits(source);
                    break;
                case "period_stationary_ms":
                    pp.Parameter = GpsParameterSourceType.TimeStationary;
                    break;
                case "period_moving_ext_ms":
                case "period_moving_ms":
                    pp.Parameter = GpsParameterSourceType.TimeMoving;
                    break;
                case "gradient_ratio":
                    pp.Parameter = GpsParameterSourceType.GradientPercentage;
                    break;
                case "solution_type":
                    pp.Parameter = GpsParameterSourceType.VBoxSolutionType;
                    break;
                default:
                    pp = null;
                    break;
            }
            return pp;
        }

        /// <summary>
        /// Reads the text after " scaling=" and maps it to an AccelerationUnit. The match is an
        /// exact string comparison, not a numeric one: "1.0" gives Metric, but "1" or "1.00"
        /// matches no case and keeps the MetricGForce default, as does a source with no scaling
        /// suffix. With "lat_acc_smth_mps2 scaling=3.280839895013123" the split yields two parts
        /// and Imperial is chosen.
        /// </summary>
        private static AccelerationUnit GetAccelUnits(string source)
        {
            AccelerationUnit units = AccelerationUnit.MetricGForce;
            // Splitting on the whole " scaling=" string, leading space included, turns "x
            // scaling=1.0" into ["x", "1.0"]. Any text written after the value stays in split[1]
            // and then matches no case.
            var split = source.Split(new string[] { " scaling=" }, StringSplitOptions.None);
            if (split.Length > 1)
            {
                switch (split[1])
                {
                    case "3.280839895013123":
                        units = AccelerationUnit.Imperial;
                        break;
                    case "0.1019716213":
                        units = AccelerationUnit.MetricGForce;
                        break;
                    case "1.0":
                        units = AccelerationUnit.Metric;
                        break;
                }
            }
            return units;
        }

        /// <summary>
        /// Same exact-text scheme for distances, defaulting to Metric when there is no suffix or
        /// the value is not listed. "0.001" gives Kilometre and "0.000621371192237334" gives Mile;
        /// because these are compared as strings they must appear in the file exactly as written
        /// here.
        /// </summary>
        private static DistanceUnit GetDistanceUnits(string source)
        {
            DistanceUnit units = DistanceUnit.Metric;
            var split = source.Split(new string[] { " scaling=" }, StringSplitOptions.None);
            if (split.Length > 1)
            {
                switch (split[1])
                {
                    case "3.280839895013123":
                        units = DistanceUnit.Imperial;
                        break;
                    case "0.001":
                        units = DistanceUnit.Kilometre;
                        break;
                    case "0.000621371192237334":
                        units = DistanceUnit.Mile;
                        break;
                    case "0.0005399568034557235":
                        units = DistanceUnit.NauticalMile;
                        break;
                    case "1.0":
                        units = DistanceUnit.Metric;
                        break;
                }
            }
            return units;
        }

        /// <summary>
        /// Scaling lookup used for GNSS speeds. With no suffix or an unlisted value the result is
        /// Kmph, not Metric; only the exact text "1.0" gives SpeedUnit.Metric.
        /// </summary>
        private static SpeedUnit GetSpeedUnits(string source)
        {
            SpeedUnit units = SpeedUnit.Kmph;
            var split = source.Split(new string[] { " scaling=" }, StringSplitOptions.None);
            if (split.Length > 1)
            {
                switch (split[1])
                {
                    case "3.280839895013123":
                        units = SpeedUnit.Imperial;
                        break;
                    case "3.6":
                        units = SpeedUnit.Kmph;
                        break;
                    case "1.943844492440605":
                        units = SpeedUnit.Knots;
                        break;
                    case "2.236936292054402":
                        units = SpeedUnit.Mph;
                        break;
                    case "1.0":
                        units = SpeedUnit.Metric;
                        break;
                }
            }
            return units;
        }

        /// <summary>
        /// Speed unit lookup for OBD sources, with its own table: here "1.0" and a missing or
        /// unlisted value both give Kmph, whereas in GetSpeedUnits "1.0" gives Metric and "3.6"
        /// gives Kmph. Calling the wrong helper for a source would therefore pick a different unit
        /// for the same scaling text.
        /// </summary>
        private static SpeedUnit GetObdSpeedUnits(string source)
        {
            SpeedUnit units = SpeedUnit.Kmph;
            var split = source.Split(new string[] { " scaling=" }, StringSplitOptions.None);
            if (split.Length > 1)
            {
                switch (split[1])
                {
                    case "0.9113444152814232":
                        units = SpeedUnit.Imperial;
                        break;
                    case "0.5399568034557235":
                        units = SpeedUnit.Knots;
                        break;
                    case "0.2777777777777778":
                        units = SpeedUnit.Metric;
                        break;
                    case "0.621371192237334":
                        units = SpeedUnit.Mph;
                        break;
                    case "1.0":
                        units = SpeedUnit.Kmph;
                        break;
                }
            }
            return units;
        }

        /// <summary>
        /// Loads a range or carousel display element. Screen position, size and selected range come
        /// straight from attributes; everything else comes from Load.ParseDisplayRange. The element
        /// is only fetched and initialised when at least one child was built, so a display range
        /// with no children adds nothing to the scene.
        /// </summary>
        private static void LoadDisplayRange(List<Element> sceneElements, List<string> elementsInScene,
                XElement displayRange, string name, Point location, string backgroundImage,
                XAttribute group, List<VciBin> vciBins, Dictionary<string, ImageLink> images, BusyIndicator busyIndicator)
        {
            Size? size = null;
            int? selectedRange = null;
            string datasource = ReadObdPid(displayRange, "datasource");
            foreach (var attr in displayRange.Attributes())
            {
                switch (attr.Name.LocalName)
                {
                    case "_screen_pos":
                        // Overrides the location passed in; without a _screen_pos attribute the
                        // caller's location is used.
                        location = Helper.ParseLocation(attr.Value);
                        break;
                    case "_size":
                        size = Helper.ParseSize(attr.Value);
                        break;
                    case "_selectedrange":
                        {
                            // Only a parsed, non-negative integer is kept; negative or non-numeric
                            // text leaves selectedRange null, and that null is what Initialise
                            // receives.
                            if (int.TryParse(attr.Value, out var sr))
                            {
                                if (sr >= 0)
                                {
                                    selectedRange = sr;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            var result = ZenveTec.Settings.FileRoutines.Load.ParseDisplayRange(displayRange);
            // Updates the progress text shown while loading, naming Carousel or Range from the
            // parsed result.
            busyIndicator.BusyText = string.Format(Properties.Resources.LoadingFile, result.IsCarousel ? Properties.Resources.Carousel : Properties.Resources.Range);
            var children = BuildRangeChildren(result, images);
            if (children.Count > 0)
            {
                if (result.IsCarousel)
                {
                    // A carousel takes its background from the first child, replacing the
                    // backgroundImage argument; a plain range keeps the caller's background and
                    // passes null as the last argument to GetElement.
                    backgroundImage = children[0].BackgroundImage;
                }
                ((RangeElement)GetElement(result.IsCarousel ? ElementType.Carousel : ElementType.Range, name, sceneElements, elementsInScene, result.IsCarousel ? backgroundImage : null)).Initialise(
                        location, result.IsTransparent, backgroundImage, group, result.DataSource, result.Font, children, vciBins, size, selectedRange, result.CarouselChangeTime, datasource);
            }
        }

        /// <summary>
        /// Turns each parsed child into a RangeChildElement. An image key is resolved through
        /// images when that dictionary is supplied, or treated as a file path that must exist when
        /// images is null; either way a found image sets the background, measures its size and
        /// switches the display type to Image. Non-empty text then takes precedence: it clears the
        /// background and switches back to Text, so a child with both an image key and text ends up
        /// as a text child.
        /// </summary>
        internal static List<RangeChildElement> BuildRangeChildren(ZenveTec.Settings.FileRoutines.Load.LoadDisplayRangeResult result, Dictionary<string, ImageLink> images)
        {
            var children = new List<RangeChildElement>();
            foreach (var child in result.Children)
            {
                // Text is the starting display type, so a child whose image key is absent from the
                // dictionary, or whose file does not exist, stays a text child with no background.
                var rce = new RangeChildElement(null, true);
                rce.DisplayType = RangeDisplayType.Text;
                if (!string.IsNullOrEmpty(child.ImageKey))
                {
                    if (images != null)
                    {
                        // A key that is not in the dictionary is ignored rather than reported.
                        if (images.ContainsKey(child.ImageKey))
                        {
                            rce.BackgroundImage = images[child.ImageKey].Path;
                            Helper.GetImageSize(rce.BackgroundImage, out var sizeX, out var sizeY);
                            rce.Size = new Size(sizeX, sizeY);
                            rce.DisplayType = RangeDisplayType.Image;
                        }
                    }
                    else
                    {
                        if (File.Exists(child.ImageKey))
                        {
                            rce.BackgroundImage = child.ImageKey;
                            Helper.GetImageSize(rce.BackgroundImage, out var sizeX, out var sizeY);
                            rce.Size = new Size(sizeX, sizeY);
                            rce.DisplayType = RangeDisplayType.Image;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(child.Text))
                {
                    rce.Text = child.Text;
                    rce.BackgroundImage = "";
                    rce.DisplayType = RangeDisplayType.Text;
                }
                rce.Range.Minimum = child.Minimum;
                rce.Range.Maximum = child.Maximum;
                rce.Location = child.Location;
                // Image children take an explicit parsed size over the measured one, and only text
                // children take the parsed colour; each kind leaves the other property as it was
                // set above.
                if (rce.DisplayType == RangeDisplayType.Image)
                {
                    if (child.Size != null)
                    {
                        rce.Size = new Size(child.Size.Value.Width, child.Size.Value.Height);
                    }
                }
                else
                {
                    rce.Colour = child.Colour;
                }

                children.Add(rce);
            }

            return children;
        }

        /// <summary>
        /// Passes the ethernet element to Load.Ethernet together with the scene settings held in
        /// the "SceneCanvas" application resource.
        /// </summary>
        private static void LoadEthernet(XElement ethernetElement)
        {
            ISceneSettings sceneSettings = (ISceneSettings)Application.Current.Resources["SceneCanvas"];
            ZenveTec.Settings.FileRoutines.Load.Ethernet(ethernetElement, sceneSettings);
        }

        /// <summary>
        /// Parses a gauge and initialises the matching GaugeElement. The element name comes from
        /// the parsed result rather than from a parameter. The parsed needle value is looked up in
        /// needles; when found it is replaced by that entry's image path, otherwise the raw value
        /// goes to Initialise unchanged, and null goes through when no needle was parsed.
        /// </summary>
        internal static void LoadGaugeProperties(XElement xElement, Point location, string backgroundImage, XAttribute group, List<Element> sceneElements, List<string> elementsInScene, List<VciBin> vciBins, Dictionary<string, ImageLink> needles = null)
        {
            ZenveTec.Settings.FileRoutines.Load.LoadGaugeResult r = ZenveTec.Settings.FileRoutines.Load.ParseGauge(xElement);

            foreach (var attr in xElement.Attributes())
            {
                // Stops at the first _screen_pos; XML attribute names are unique within an
                // element, so there is at most one.
                if (String.Equals(attr.Name.LocalName, "_screen_pos"))
                {
                    location = Helper.ParseLocation(attr.Value);
                    break;
                }
            }

            string datasource = ReadObdPid(xElement, "datasource");

            string needle = r.NeedleImage;
            if (needle != null)
            {
                if ((needles != null) && needles.ContainsKey(needle))
                {
                    needle = needles[needle].Path;
                }
            }

            ((GaugeElement)GetElement(ElementType.Gauge, r.Name, sceneElements, elementsInScene)).Initialise(
                            location, r.Transparent, backgroundImage, group, r.Range, r.Arc,
                            r.RotationDirection, r.NeedleLocation, r.CrossHairLocation, r.NumberOfRotations, needle, r.DataSource, vciBins, r.Size, r.NeedleSize, datasource);
        }

        /// <summary>
        /// Forwards to LoadGaugeProperties, passing needles last so that needle names resolve to
        /// image paths.
        /// </summary>
        private static void LoadGauge(List<Element> sceneElements, List<string> elementsInScene,
                XElement gauge, string name, Point location, string backgroundImage,
                XAttribute group, Dictionary<string, ImageLink> needles, List<VciBin> vciBins, bool isUndo)
        {
            LoadGaugeProperties(gauge, location, backgroundImage, group, sceneElements, elementsInScene, vciBins, needles);
        }

        /// <summary>
        /// Builds the needle name-to-image dictionary once. When needles is already non-null
        /// nothing happens, so the first call fixes its contents for later calls. When it is null a
        /// new dictionary is assigned through the ref parameter even if no "needles" element
        /// exists, so an empty dictionary also stops later scans.
        /// </summary>
        private static void LoadNeedles(XElement videoOutput, ref Dictionary<string, ImageLink> needles)
        {
            if (needles == null)
            {
                needles = new Dictionary<string, ImageLink>();

                var needlesElement = videoOutput.Elements().FirstOrDefault(e => String.Equals(e.Name.LocalName, "needles"));
                if (needlesElement != null)
                {
                    foreach (var needle in needlesElement.Elements().Where(e => String.Equals(e.Name.LocalName, "needle")))
                    {
                        var nameAttribute = needle.Attributes().FirstOrDefault(a => String.Equals(a.Name.LocalName, "name"));
                        var imagesAttribute = needle.Attributes().FirstOrDefault(a => String.Equals(a.Name.LocalName, "images"));

                        // The images attribute is a relative folder with '/' separators; they
                        // become '\\' and the folder is combined with TempFolder and "needle.png",
                        // so images="a/b" looks for TempFolder\a\b\needle.png. A needle without
                        // that file is skipped, and a needle without an images attribute throws
                        // NullReferenceException here.
                        if (File.Exists(System.IO.Path.Combine(Path.Combine(TempFolder, imagesAttribute.Value.Replace('/', '\\')), "needle.png")))
                        {
                            // Dictionary.Add throws ArgumentException if two needle elements with
                            // existing files share a name.
                            needles.Add(nameAttribute.Value, new ImageLink(System.IO.Path.Combine(Path.Combine(TempFolder, imagesAttribute.Value.Replace('/', '\\')), "needle.png"), new Size(0, 0)));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Loads a G-ball element. Position, size and position-indicator size come from attributes,
        /// the rest from Load.ParseGBall, and separate x and y datasource attributes are read for
        /// the two axes.
        /// </summary>
        private static void LoadGBall(List<Element> sceneElements, List<string> elementsInScene,
                XElement gBall, string name, Point location, string backgroundImage, XAttribute group, List<VciBin> vciBins, Dictionary<string, ImageLink> images)
        {
            Size? size = null;
            Size? positionSize = null;
            string xDatasource = ReadObdPid(gBall, "x_datasource");
            string yDatasource = ReadObdPid(gBall, "y_datasource");

            foreach (var attr in gBall.Attributes())
            {
                switch (attr.Name.LocalName)
                {
                    case "_screen_pos":
                        location = Helper.ParseLocation(attr.Value);
                        break;
                    case "_size":
                        size = Helper.ParseSize(attr.Value);
                        break;
                    case "_positionindicatorsize":
                        positionSize = Helper.ParseSize(attr.Value);
                        break;
                    default:
                        break;
                }
            }

            var r = ZenveTec.Settings.FileRoutines.Load.ParseGBall(gBall);

            string foreground = "";
            // Same two modes as BuildRangeChildren: with a dictionary the foreground key must be
            // present or the foreground stays an empty string; without one the key itself is
            // passed as the foreground path without checking that the file exists.
            if (images != null)
            {
                if (images.ContainsKey(r.ForegroundKey))
                {
                    foreground = images[r.ForegroundKey].Path;
                }
            }
            else
            {
                foreground = r.ForegroundKey;
            }

            ((GBallElement)GetElement(ElementType.GBall, name, sceneElements, elementsInScene)).Initialise(
                    location, r.IsTransparent, backgroundImage, group, foreground, r.MarkerColour,
                    r.XSource, r.XRange, r.XDirection, r.YSource, r.YRange, r.YDirection, vciBins, size, positionSize, xDatasource, yDatasource);
        }

        /// <summary>
        /// Parses the gnss element into the scene settings while collecting user messages in a
        /// list, then shows each one through the "LoadUserNotification" resource on the calling
        /// thread, in the order the loader added them.
        /// </summary>
        private static void LoadGnss(XElement gnssElement)
        {
            ISceneSettings sceneSettings = (ISceneSettings)Application.Current.Resources["SceneCanvas"];
            var gnssUserNotifications = new List<string>();
            ZenveTec.Settings.FileRoutines.Load.Gnss(gnssElement, sceneSettings, gnssUserNotifications);
            foreach (var message in gnssUserNotifications)
            {
                ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(message);
            }
        }

        /// <summary>
        /// Loads a graph. The first range always exists; the second is created only when at least
        /// one of its bounds was parsed, with the missing bound taken from GraphElement defaults,
        /// so Range2Minimum -5 with no maximum gives r2 = (-5, GraphElement.DefaultMaximum).
        /// Transparency is always GraphElement.DefaultTransparent, and the second trace is switched
        /// on only when DataSource2 holds non-whitespace text.
        /// </summary>
        private static void LoadGraph(List<Element> sceneElements, List<string> elementsInScene,
                XElement graph, string name, Point location, string backgroundImage, XAttribute group, List<VciBin> vciBins)
        {
            foreach (var attr in graph.Attributes())
            {
                if (String.Equals(attr.Name.LocalName, "_screen_pos"))
                {
                    location = Helper.ParseLocation(attr.Value);
                    break;
                }
            }

            string datasource1 = ReadObdPid(graph, "datasource1");
            string datasource2 = ReadObdPid(graph, "datasource2");

            ZenveTec.Settings.FileRoutines.Load.LoadGraphResult r = ZenveTec.Settings.FileRoutines.Load.ParseGraph(graph);

            MinMax r1 = new MinMax(r.RangeMinimum, r.RangeMaximum);

            MinMax r2 = null;
            if (r.Range2Minimum != null || r.Range2Maximum != null)
            {
                r2 = new MinMax(GraphElement.DefaultMinimum, GraphElement.DefaultMaximum);
                if (r.Range2Minimum != null)
                {
                    r2.Minimum = r.Range2Minimum.Value;
                }
                if (r.Range2Maximum != null)
                {
                    r2.Maximum = r.Range2Maximum.Value;
                }
            }

            // A missing size falls back to a new Size built from GraphElement.DefaultSize.
            var size = r.Size ?? new Size(GraphElement.DefaultSize.Width, GraphElement.DefaultSize.Height);

            ((GraphElement)GetElement(ElementType.Graph, name, sceneElements, elementsInScene)).Initialise(location,
                        GraphElement.DefaultTransparent, backgroundImage, group, r1, r2, r.BackgroundColour,
                        r.LineColour, r.Line2Colour, r.AxisColour,
                        r.TimeWindowSeconds, r.TraceThickness,
                        !String.IsNullOrWhiteSpace(r.DataSource2), r.DataSource2, r.DataSource, vciBins, size, datasource1, datasource2);
        }

        /// <summary>
        /// Loads graphics settings into the scene settings while collecting warnings, then shows
        /// them inside Dispatcher.Invoke, which runs the loop on the application's UI thread and
        /// blocks until it finishes; the notifications therefore reach the UI thread even when this
        /// method runs on another thread.
        /// </summary>
        private static void LoadGraphicsSettings(XElement settings)
        {
            ISceneSettings sceneSettings = (ISceneSettings)Application.Current.Resources["SceneCanvas"];
            List<string> warnings = new List<string>();
            ZenveTec.Settings.FileRoutines.Load.LoadGraphicsSettings(settings, sceneSettings, warnings);
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (var warning in warnings)
                {
                    ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(warning);
                }
            });
        }

        /// <summary>
        /// Same pattern as LoadGraphicsSettings, with Load.Hd1RecorderSettings doing the parsing
        /// and the warnings shown through the dispatcher.
        /// </summary>
        private static void LoadHd1RecorderSettings(XElement settings)
        {
            ISceneSettings sceneSettings = (ISceneSettings)Application.Current.Resources["SceneCanvas"];
            List<string> warnings = new List<string>();
            ZenveTec.Settings.FileRoutines.Load.Hd1RecorderSettings(settings, sceneSettings, warnings);
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (var warning in warnings)
                {
                    ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(warning);
                }
            });
        }


        /// <summary>
        /// Handles each child of the graphics element in document order: "settings" goes to
        /// LoadGraphicsSettings and "scene" to LoadGraphicsScene, while any other name is reported
        /// through the "LoadUserNotification" resource and skipped.
        /// </summary>
        private static void LoadGraphics(XElement graphicsElement, List<VciBin> vciBins,
                bool isUndo, out List<string> elementsInScene)
        {
            // The out parameter must be assigned on every path, so it starts as null; it stays
            // null when there is no scene child, and if several scene children appear the caller
            // receives the list from the last one.
            elementsInScene = null;
            foreach (var element in graphicsElement.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "settings":
                        LoadGraphicsSettings(element);
                        break;
                    case "scene":
                        LoadGraphicsScene(element, vciBins, isUndo, out elementsInScene);
                        break;
                    default:
                        ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show("unitcfg->graphics element not recognised - " + element.Name.LocalName);
                        break;
                }
            }
        }
    }
}
