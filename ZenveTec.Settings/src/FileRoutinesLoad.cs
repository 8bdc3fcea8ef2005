/*
 * Reads a unit configuration XML tree into an ISceneSettings instance, and turns
 * picture-in-picture and lap-timing nodes into settings objects. LoadUnitConfig is the entry
 * point. It handles the CAN element first so that the VciBin list it yields can go to the VBox and
 * graphics loaders, then reads the datalogger and Bluetooth elements, then dispatches every
 * remaining top-level child by local name. Platform-specific work is handed to an ILoadCallbacks
 * instance at fixed points in that sequence. VideoMappings parses each video_mapping node through
 * ParseVideoMapping and applies it with ApplyVideoMapping. The result classes carry graphics
 * element values, and the helpers build split points from gate coordinates scaled by 60 and
 * compare CAN FD signals by a subset of their fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using Racelogic.Core;
using Racelogic.DataSource;
using Racelogic.DataSource.CanFd;
using Racelogic.MathsChannel;
using ZenveTec.Settings;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        /// <summary>
        /// This is used to load an unitconfig xml file
        /// </summary>
        public static partial class Load
        {
            #region Scene Settings Loading

            #region Loading Video Unit Settings
            /// <summary>
            /// Maps a flip setting string to an enum value using an exact, case-sensitive match.
            /// "ON" gives 180 degrees, "AUTO" gives Auto, and anything else, including null or
            /// "on", falls back to ZeroDegrees, so unexpected text never throws.
            /// </summary>
            internal static VideoImageFlip LoadVideoImageFlip(string value)
            {
                switch (value)
                {
                    case "ON":
                        return VideoImageFlip.OneHundredAndEightyDegrees;
                    case "AUTO":
                        return VideoImageFlip.Auto;
                    default:
                        return VideoImageFlip.ZeroDegrees;
                }
            }
            #endregion

            #region Loading VBOX Unit Settings
            /// <summary>
            /// Loads unit-level settings into sceneSettings and returns the VciBin list produced by
            /// the CAN loader, or null when there is no "can" child. Element names are matched on
            /// LocalName with an ordinal, case-sensitive comparison, so XML namespaces are ignored
            /// but "CAN" would not match. When loadAllSettings is false only the CAN and datalogger
            /// sections are read, and Bluetooth and every other child are skipped. Warnings are
            /// appended to the caller's list, which must not be null whenever a warning is added.
            /// </summary>
            public static List<VciBin> LoadUnitConfig(XElement unitConfigElement, ISceneSettings sceneSettings, ProductType product, List<string> warnings, bool loadAllSettings = true, ILoadCallbacks callbacks = null)
            {
                // Default callbacks to desktop behaviour if not provided
                callbacks = callbacks ?? new DefaultLoadCallbacks();

                // If a CAN element is found, load it.
                List<VciBin> vciBins = null;
                // Only the first "can" child is loaded, and later ones hit the empty "can" case in
                // the loop below. CAN must come first because vciBins feeds the VBox loader and
                // the graphics callback further down.
                XElement canElement = unitConfigElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "can"));
                if (canElement != null)
                {
                    // Can reports its warning through this ref string, and it is added to the list
                    // only when it is non-empty.
                    string warning = null;
                    // Filled by Can and used here only to pass on to AfterCan; this method keeps
                    // no reference to it.
                    Dictionary<int, List<CanSignal>> newMultiplexorsByBus;
                    Can(canElement, sceneSettings, out vciBins, out newMultiplexorsByBus, ref warning, product, callbacks);

                    if (!String.IsNullOrEmpty(warning))
                    {
                        warnings.Add(warning);
                    }

                    // Allow platform code to post-process the CAN import
                    callbacks.AfterCan(canElement, vciBins, newMultiplexorsByBus, sceneSettings, product);

                    // Datalogger
                    XElement dataloggerElement = unitConfigElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "datalogger"));
                    // The datalogger element is read only when a CAN element exists. When it is
                    // absent, OnDataLoggerMissing fires only if loadAllSettings is false, so a
                    // full load with no datalogger does nothing here.
                    if (dataloggerElement != null)
                    {
                        DataLogger(dataloggerElement, sceneSettings, warnings);
                    }
                    else if (!loadAllSettings)
                    {
                        // If datalogger is not defined AND this is a configuration restore
                        callbacks.OnDataLoggerMissing(unitConfigElement);
                    }
                }

                // Bluetooth (only load if true)
                if (loadAllSettings)
                {
                    // Bluetooth is loaded whether or not CAN was present, and it receives the
                    // datalogger element too, which is null when the document has none. The OBD
                    // signal list it returns is not stored by this method; it only reaches
                    // AfterBluetooth.
                    XElement bluetoothElement = unitConfigElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "bluetooth"));
                    if (bluetoothElement != null)
                    {
                        XElement dataloggerElement = unitConfigElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "datalogger"));
                        List<Racelogic.DataSource.ObdSignal> obdSignals = Bluetooth(bluetoothElement, dataloggerElement, sceneSettings, product);
                        callbacks.AfterBluetooth(bluetoothElement, dataloggerElement, obdSignals, sceneSettings);
                    }

                    // Loop around and find all top-level unitconfig elements
                    foreach (var element in unitConfigElement.Elements())
                    {
                        // Every top-level child is visited in document order, so repeated elements
                        // such as two gnss nodes are each passed to their loader in turn. Elements
                        // handled earlier go to empty cases so they are not reported as
                        // unrecognised.
                        switch (element.Name.LocalName)
                        {
                            case "vbcontroller":
                                VbController(element, sceneSettings, warnings);
                                break;
                            case "gnss":
                                Gnss(element, sceneSettings, warnings);
                                break;
                            case "vbox":
                            {
                                // The splits list is replaced, not merged, by whatever VBox
                                // returns, and vciBins is still null here when the document had no
                                // CAN element.
                                List<Racelogic.DataSource.SplitPoint> vboxSplits = VBox(element, sceneSettings, vciBins, warnings);
                                sceneSettings.LapTimingSettings.SplitsList = vboxSplits;
                                break;
                            }
                            case "serial":
                                Serial(element, sceneSettings);
                                break;
                            case "ethernet":
                                Ethernet(element, sceneSettings);
                                break;
                            case "graphics":
                                // LoadGraphicsSettings gets the first "settings" child, or null
                                // when the graphics element has none, before the callback sees the
                                // whole element.
                                LoadGraphicsSettings(element.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "settings")), sceneSettings, warnings);
                                // Let platform code handle the rest of the graphics element
                                callbacks.OnGraphicsElement(element, vciBins);
                                break;
                            case "recorder":
                                Hd1RecorderSettings(element, sceneSettings, warnings);
                                break;
                            case "can":
                                break; // already done above
                            case "datalogger":
                                break; // already done above
                            case "mathsChannels":
                                break; // done in LoadGraphicsSettings
                            case "bluetooth":
                                break; // done above
                            // Any name not listed, including a known name in different case, goes
                            // to the callback instead of raising an error.
                            default:
                                callbacks.OnUnrecognizedElement(element.Name.LocalName);
                                break;
                        }
                    }
                }

                // The same list that AfterCan and the VBox loader received; null on a load without
                // a CAN element.
                return vciBins;
            }
            #endregion

            #region Video Mappings (UI-agnostic)
            /// <summary>
            /// Raw values read from one video_mapping node, produced by ParseVideoMapping, applied
            /// by ApplyVideoMapping and returned to the caller. CameraIndex is matched against each
            /// picture-in-picture element's Index, and a Size of 0 by 0 means the camera is
            /// switched off.
            /// </summary>
            public class VideoMappingData
            {
                public int CameraIndex { get; set; }
                public int Flags { get; set; }
                public Point Location { get; set; }
                public Size Size { get; set; }
                public Rect InputRegion { get; set; }
                public string BackgroundImage { get; set; }
            }

            /// <summary>
            /// Reads the picture-in-picture attributes on the mappings node, writes them into
            /// sceneSettings, then parses and applies each video_mapping child and returns those
            /// that parsed. A null node leaves sceneSettings untouched and yields an empty list.
            /// Attribute names are compared case-sensitively and unknown ones are ignored.
            /// </summary>
            public static List<VideoMappingData> VideoMappings(XElement videoMappings, ISceneSettings sceneSettings, List<string> warnings)
            {
                if (videoMappings != null)
                {
                    var pipProps = sceneSettings.PictureInPictureSettings;
                    // Mode, border colour and thickness start from the current settings, but the
                    // two camera locations start from fixed TopLeft and TopRight values, so a node
                    // lacking _cam1 or _cam2 resets them when the values are written back.
                    CameraModeType cameraMode = pipProps.CameraMode;
                    CameraLocationType camera1Location = CameraLocationType.TopLeft;
                    CameraLocationType camera2Location = CameraLocationType.TopRight;
                    Color borderColour = pipProps.BorderColour;
                    int borderThickness = pipProps.BorderThickness;

                    // Loop through all the attributes
                    foreach (var attribute in videoMappings.Attributes())
                    {
                        switch (attribute.Name.LocalName)
                        {
                            case "_mode":
                                // Enum.TryParse here is case-sensitive, and when it fails it
                                // writes the enum's default value into the variable instead of
                                // keeping the earlier one. int.TryParse below likewise sets
                                // borderThickness to 0 for text such as "2px".
                                Enum.TryParse(attribute.Value, out cameraMode);
                                break;
                            case "_cam1":
                                Enum.TryParse(attribute.Value, out camera1Location);
                                break;
                            case "_cam2":
                                Enum.TryParse(attribute.Value, out camera2Location);
                                break;
                            case "_bordercolour":
                                // Helper.LoadColour is given the current border colour as its
                                // fallback value.
                                borderColour = Helper.LoadColour(attribute.Value, pipProps.BorderColour);
                                break;
                            case "_borderthickness":
                                int.TryParse(attribute.Value, out borderThickness);
                                break;
                        }
                    }

                    pipProps.CameraMode = cameraMode;
                    pipProps.Camera1Location = camera1Location;
                    pipProps.Camera2Location = camera2Location;
                    pipProps.BorderColour = borderColour;
                    pipProps.BorderThickness = borderThickness;
                    // Both cameras are switched off before the mappings are applied, so a camera
                    // ends up enabled only if a mapping with a non-zero size targets it.
                    pipProps.EnableCamera1 = false;
                    pipProps.EnableCamera2 = false;

                    // Get all the video_mapping elements in the videoMappings node
                    var mappings = new List<VideoMappingData>();
                    foreach (var mapping in videoMappings.Elements().Where(e => String.Equals("video_mapping", e.Name.LocalName)))
                    {
                        // Mappings that ParseVideoMapping rejects with null are neither applied
                        // nor returned. Valid ones are applied in document order, so a later
                        // mapping for the same camera overrides an earlier one.
                        var mappingData = ParseVideoMapping(mapping);
                        if (mappingData != null)
                        {
                            ApplyVideoMapping(mappingData, sceneSettings);
                            mappings.Add(mappingData);
                        }
                    }
                    return mappings;
                }
                return new List<VideoMappingData>();
            }

            /// <summary>
            /// Copies one parsed mapping onto every picture-in-picture element whose Index equals
            /// its CameraIndex; if none match, nothing changes, including the enable flags. Only
            /// indexes 1 and 2 toggle EnableCamera1 and EnableCamera2, while other indexes still
            /// get their location and size.
            /// </summary>
            private static void ApplyVideoMapping(VideoMappingData data, ISceneSettings sceneSettings)
            {
                var pipProps = sceneSettings.PictureInPictureSettings;
                // Update the corresponding properties of the IPictureInPicture objects with the raw values
                foreach (var pip in pipProps.PictureInPictureElements.Where(p => p.Index == data.CameraIndex))
                {
                    pip.Location = data.Location;
                    // A 0 by 0 size, which ParseVideoMapping leaves when output_region is absent
                    // or its right or bottom is not positive, disables the camera. The new
                    // location is still applied, and the element keeps its previous width and
                    // height.
                    if (!(data.Size.Width == 0 && data.Size.Height == 0))
                    {
                        pip.CameraWidth = data.Size.Width;
                        pip.CameraHeight = data.Size.Height;
                        switch (data.CameraIndex)
                        {
                            case 1:
                                pipProps.EnableCamera1 = true;
                                break;
                            case 2:
                                pipProps.EnableCamera2 = true;
                                break;
                        }
                        if (data.BackgroundImage != null)
                        {
                            // A null BackgroundImage leaves the element's image as it was. A path
                            // to a file that does not exist when loading is replaced by an empty
                            // string.
                            pip.PiPBackgroundImage = File.Exists(data.BackgroundImage) ? data.BackgroundImage : "";
                        }
                    }
                    else
                    {
                        switch (data.CameraIndex)
                        {
                            case 1:
                                pipProps.EnableCamera1 = false;
                                break;
                            case 2:
                                pipProps.EnableCamera2 = false;
                                break;
                        }
                    }
                }
            }

            /// <summary>
            /// Turns a video_mapping node into a VideoMappingData, or null when the node has no
            /// usable camera id. Attributes are processed in document order, and that order
            /// matters. An output_region is skipped unless camera came before it. A bad flags or
            /// output_region value sets id to -1, yet a camera attribute that appears later sets it
            /// again.
            /// </summary>
            public static VideoMappingData ParseVideoMapping(XElement mapping)
            {
                // This routine parses a 'video_mapping' node inside a 'videomappings' node (old HD1 system)
                int id = -1;
                int flags = 0;
                Point location = default(Point);
                Size cameraSize = default(Size);
                Rect inputRegion = default(Rect);
                string path = null;
                foreach (var attribute in mapping.Attributes())
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "camera":
                            if (!int.TryParse(attribute.Value, out id)) id = -1;
                            break;
                        case "flags":
                            // Flags must be hexadecimal with a lowercase 0x prefix; for example,
                            // "0x1F" gives 31. A missing prefix or non-hex digits invalidate the
                            // whole mapping and leave flags at 0.
                            if (!(attribute.Value.StartsWith("0x") && int.TryParse(attribute.Value.Remove(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out flags))) id = -1;
                            break;
                        case "input_region":
                            var inputRegionSplit = Helper.GetValuesFromParenthesis(attribute.Value, 4);
                            // The third and fourth numbers are read as width and height with one
                            // added to each, so (0,0,719,575) becomes a rectangle at the origin
                            // 720 wide and 576 high. Text that does not give four numbers is
                            // skipped without invalidating the mapping.
                            if (inputRegionSplit == null || !(double.TryParse(inputRegionSplit[0], out double left) && double.TryParse(inputRegionSplit[1], out double top) && double.TryParse(inputRegionSplit[2], out double inRegionWidth) && double.TryParse(inputRegionSplit[3], out double inRegionHeight))) continue;
                            inputRegion = new Rect(left, top, inRegionWidth + 1, inRegionHeight + 1);
                            break;
                        case "output_region":
                            // The camera id must already be known; otherwise the region is ignored
                            // and the mapping stays invalid.
                            if (id < 0) continue;
                            var splitCoordinates = Helper.GetValuesFromParenthesis(attribute.Value, 4);
                            // Output region values are left, top, right and bottom, and failing to
                            // parse all four rejects the mapping.
                            if (splitCoordinates == null || !(double.TryParse(splitCoordinates[0], out double xPos) && double.TryParse(splitCoordinates[1], out double yPos) && double.TryParse(splitCoordinates[2], out double right) && double.TryParse(splitCoordinates[3], out double bottom)))
                            {
                                id = -1;
                                continue;
                            }
                            location = new Point(xPos, yPos);
                            // A right or bottom that is zero, negative or NaN keeps the location
                            // but leaves the size at 0 by 0, which ApplyVideoMapping treats as a
                            // disabled camera.
                            if (!(right > 0) || !(bottom > 0)) continue;
                            // Right and bottom are inclusive, hence the plus one. Width is then
                            // rounded down to a multiple of 16 and height to a multiple of 2:
                            // (0,0,100,50) gives 101 and 51, trimmed to 96 by 50, while
                            // (10,20,329,259) gives exactly 320 by 240.
                            double width = right - xPos + 1;
                            double height = bottom - yPos + 1;
                            width -= width % 16;
                            height -= height % 2;
                            cameraSize = new Size(width, height);
                            break;
                        case "_backgroundImage":
                            path = attribute.Value;
                            break;
                    }
                }

                // Without a valid id, nothing else that was parsed is returned, not even a
                // background image path.
                if (id < 0) return null;

                return new VideoMappingData
                {
                    CameraIndex = id,
                    Flags = flags,
                    Location = location,
                    Size = cameraSize,
                    InputRegion = inputRegion,
                    BackgroundImage = path
                };
            }
            #endregion

            #region Track Map (UI-agnostic)
            /// <summary>
            /// Holds the values of a track map element. A new instance starts with orange colours,
            /// a visible outline of width 2, splits shown, empty country and circuit names and a
            /// base point of (0,0), while Points and PositionColour start null.
            /// </summary>
            public class LoadTrackResult
            {
                public TrackMapType MapType { get; set; }
                public string PositionMarkerImageKey { get; set; }
                public Color Colour { get; set; } = Colors.Orange;
                public Color OutlineColour { get; set; } = Colors.Orange;
                public Color? PositionColour { get; set; }
                public Size Size { get; set; }
                public bool IsOutlineVisible { get; set; } = true;
                public int OutlineWidth { get; set; } = 2;
                public bool ShowSplits { get; set; } = true;
                public bool IsFilled { get; set; }
                public Size TrackSizeMetres { get; set; }
                public string CountryName { get; set; } = "";
                public string CircuitName { get; set; } = "";
                public Tuple<double, double> BasePoint { get; set; } = new Tuple<double, double>(0, 0);
                public Point[] Points { get; set; }
            }
            #endregion

            #region Text / Image / Shape / Bars/Gauges/Graphs (UI-agnostic results)
            /// <summary>
            /// Source is typed as object, so its meaning depends on the code that fills and reads
            /// it.
            /// </summary>
            public class LoadTextAlternateDisplayResult
            {
                public AlternateDisplayTriggerEvent Trigger { get; set; }
                public double Period { get; set; }
                public object Source { get; set; }
            }

            /// <summary>
            /// Text element values whose strings all start empty rather than null, and which start
            /// as a non-static label. AlternateDisplay starts null when no alternate display is
            /// set.
            /// </summary>
            public class LoadTextResult
            {
                public string Name { get; set; } = string.Empty;
                public string Font { get; set; } = string.Empty;
                public string Text { get; set; } = string.Empty;
                public string DataSource { get; set; } = string.Empty;
                public string ActualDataSource { get; set; } = string.Empty;
                public string FormatString { get; set; } = string.Empty;
                public string FormatFunction { get; set; } = string.Empty;
                public bool IsStaticLabel { get; set; } = false;
                public int Flags { get; set; }
                public TextAlignmentType Align { get; set; }
                public LoadTextAlternateDisplayResult AlternateDisplay { get; set; }
            }

            /// <summary>
            /// MaintainAspectRatio is nullable and starts null, which keeps "not specified" apart
            /// from an explicit false.
            /// </summary>
            public class LoadImageResult
            {
                public string Name { get; set; } = string.Empty;
                public bool? MaintainAspectRatio { get; set; } = null;
            }

            /// <summary>
            /// Shape values start from the ShapeElementDefaults constants, so changing a default
            /// there changes the starting values here.
            /// </summary>
            public class LoadShapeResult
            {
                public string Name { get; set; } = string.Empty;
                public ShapeType Shape { get; set; } = ShapeElementDefaults.Shape;
                public Color Colour { get; set; } = ShapeElementDefaults.Colour;
                public AngleOfRotationType AngleOfRotation { get; set; } = ShapeElementDefaults.AngleOfRotation;
                public int LineThickness { get; set; } = ShapeElementDefaults.LineThickness;
                public int CornerRadius { get; set; } = ShapeElementDefaults.CornerRadius;
                public FillDirectionType LineDirection { get; set; } = ShapeElementDefaults.LineDirection;
                public bool IsFilled { get; set; } = ShapeElementDefaults.IsFilled;
            }

            /// <summary>
            /// Bar element values. Size and SelectedBar are nullable so an absent value is distinct
            /// from zero, Bars starts as an empty list rather than null, and Name starts null.
            /// </summary>
            public class LoadBarResult
            {
                public string Name { get; set; }
                public string DataSource { get; set; } = "";
                public List<LoadBarGraphicResult> Bars { get; set; } = new List<LoadBarGraphicResult>();
                public bool Transparent { get; set; }
                public Size? Size { get; set; }
                public int? SelectedBar { get; set; }
            }

            /// <summary>
            /// One bar inside a bar element. It starts red and 100 by 30, with Range holding the
            /// pair (0,10) as a Point.
            /// </summary>
            public class LoadBarGraphicResult
            {
                public FillDirectionType FillDirection { get; set; }
                public bool Inverted { get; set; }
                public Color Colour { get; set; } = Colors.Red;
                public Point Location { get; set; }
                public Point Range { get; set; } = new Point(0, 10);
                public Size Size { get; set; } = new Size(100, 30);
            }

            /// <summary>
            /// Colour block values start with a 0 to 100 range, stops at 40 and 70, and blue, lime,
            /// yellow and red colours. They also start transparent, with automatic stop values
            /// turned on.
            /// </summary>
            public class LoadColourBlockResult
            {
                public string DataSource { get; set; } = "";
                public double RangeMinimum { get; set; } = 0;
                public double RangeMaximum { get; set; } = 100;
                public double Stop1Value { get; set; } = 40;
                public double Stop2Value { get; set; } = 70;
                public Color StartColour { get; set; } = Colors.Blue;
                public Color Stop1Colour { get; set; } = Colors.Lime;
                public Color Stop2Colour { get; set; } = Colors.Yellow;
                public Color EndColour { get; set; } = Colors.Red;
                public Size? Size { get; set; } = null;
                public bool IsTransparent { get; set; } = true;
                public bool AutoCalculateStopValues { get; set; } = true;
            }

            /// <summary>
            /// CarouselChangeTime starts from Save.DefaultCarouselChangeTimeSeconds, tying this
            /// starting value to the save-side constant. Children starts as an empty list.
            /// </summary>
            public class LoadDisplayRangeResult
            {
                public string DataSource { get; set; } = "";
                public bool IsCarousel { get; set; }
                public string Font { get; set; } = "";
                public bool IsTransparent { get; set; }
                public int CarouselChangeTime { get; set; } = Save.DefaultCarouselChangeTimeSeconds;
                public List<LoadDisplayRangeChildResult> Children { get; set; } = new List<LoadDisplayRangeChildResult>();
            }

            /// <summary>
            /// Each child's Minimum and Maximum both start at 0, its colour at
            /// TypeFaceOptions.DefaultColour, and Size at null.
            /// </summary>
            public class LoadDisplayRangeChildResult
            {
                public string ImageKey { get; set; } = "";
                public double Minimum { get; set; } = 0;
                public double Maximum { get; set; } = 0;
                public string Text { get; set; } = "";
                public Color Colour { get; set; } = TypeFaceOptions.DefaultColour;
                public Point Location { get; set; }
                public Size? Size { get; set; }
            }

            /// <summary>
            /// Gauge values start with a 0 to 100 range, one rotation and an Arc pair of (-179,
            /// 180), while the nullable sizes and the needle image start null.
            /// </summary>
            public class LoadGaugeResult
            {
                public string Name { get; set; }
                public string DataSource { get; set; } = "";
                public RotationType RotationDirection { get; set; }
                public Point Range { get; set; } = new Point(0, 100);
                public Point Arc { get; set; } = new Point(-179, 180);
                public int NumberOfRotations { get; set; } = 1;
                public Point NeedleLocation { get; set; }
                public Point CrossHairLocation { get; set; }
                public bool Transparent { get; set; }
                public string NeedleImage { get; set; }
                public Size? Size { get; set; }
                public Size? NeedleSize { get; set; }
            }

            /// <summary>
            /// Both axis ranges start at (-2, 2) and YDirection at BottomToTop, while XDirection
            /// starts at the enum's zero value and MarkerColour at null.
            /// </summary>
            public class LoadGBallResult
            {
                public string XSource { get; set; } = "";
                public string YSource { get; set; } = "";
                public FillDirectionType XDirection { get; set; }
                public Point XRange { get; set; } = new Point(-2, 2);
                public Point YRange { get; set; } = new Point(-2, 2);
                public FillDirectionType YDirection { get; set; } = FillDirectionType.BottomToTop;
                public Color? MarkerColour { get; set; }
                public bool IsTransparent { get; set; }
                public string ForegroundKey { get; set; } = "";
            }

            /// <summary>
            /// Graph values whose second trace is optional: Range2Minimum and Range2Maximum stay
            /// null until set. The background starts as black with alpha 128, about half opaque,
            /// over a 10 second time window.
            /// </summary>
            public class LoadGraphResult
            {
                public string DataSource { get; set; } = "";
                public double RangeMinimum { get; set; } = -100;
                public double RangeMaximum { get; set; } = 100;
                public string DataSource2 { get; set; } = "";
                public double? Range2Minimum { get; set; } = null;
                public double? Range2Maximum { get; set; } = null;
                public Color BackgroundColour { get; set; } = Color.FromArgb(128, 0, 0, 0);
                public Color LineColour { get; set; } = Colors.Lime;
                public Color Line2Colour { get; set; } = Colors.Red;
                public Color AxisColour { get; set; } = Colors.White;
                public double TimeWindowSeconds { get; set; } = 10;
                public int TraceThickness { get; set; } = 2;
                public Size? Size { get; set; }
            }

            /// <summary>
            /// Values start with an empty data source and transparency on.
            /// </summary>
            public class LoadHeartRateResult
            {
                public string DataSource { get; set; } = "";
                public bool IsTransparent { get; set; } = true;
            }
            #endregion
            #endregion

            #region Helpers
            /// <summary>
            /// Treats two CAN FD signals as equal when identifier, extended flag, DataLengthCode
            /// and byte order all match, and ignores every other member. As a result, signals
            /// sharing those four values collapse to one entry in hash-based collections or
            /// Distinct. GetHashCode combines the same four values, which keeps it consistent with
            /// Equals.
            /// </summary>
            internal class MultiplexorComparer : IEqualityComparer<CanFdFullSignal> {
              public bool Equals(CanFdFullSignal x, CanFdFullSignal y) {
                  return x.Identifier == y.Identifier && x.IsExtended == y.IsExtended && x.DataLengthCode == y.DataLengthCode && x.ByteOrder == y.ByteOrder;
              }
              public int GetHashCode(CanFdFullSignal obj) {
                  return HashCode.Combine(obj.Identifier, obj.IsExtended, obj.DataLengthCode, obj.ByteOrder);
              }
            }

            /// <summary>
            /// Checks whether element is named name and, if so, tries to build a split point from
            /// it. It returns true only when both gate_location and prev_location exist and parse.
            /// gateWidth is always set, to the default unless a gate_location is present alongside
            /// a width that parses. A mismatched element returns false with a null split, while a
            /// matching element whose name is outside start, start_finish, finish and split throws
            /// ArgumentException.
            /// </summary>
            internal static bool CheckLocalName(XElement element, string name, out Racelogic.DataSource.SplitPoint split, out double gateWidth)
            {
                bool splitPointParsed = false;
                gateWidth = LapTimingSettings.DefaultGateWidthMetres;
                split = null;
                if (String.Equals(element.Name.LocalName, name))
                {
                    var splitType = new SplitType();
                    switch (name)
                    {
                        case "start":
                        // start_finish is loaded as a Start split, the same as start.
                        case "start_finish":
                            splitType = SplitType.Start;
                            break;
                        case "finish":
                            splitType = SplitType.Finish;
                            break;
                        case "split":
                            splitType = SplitType.SplitTime;
                            break;
                        default:
                            throw new ArgumentException("Load LapTiming Error. CheckLocalName unrecognised element name - " + name);
                    }
                    var nameAttribute = element.Attributes().FirstOrDefault(a => String.Equals(a.Name.LocalName, "name"));
                    // The name attribute replaces the split's name; without one, the element name
                    // such as "finish" is used.
                    if (nameAttribute != null) name = nameAttribute.Value;

                    var gateLocationAttribute = element.Attributes().FirstOrDefault(a => String.Equals(a.Name.LocalName, "gate_location"));
                    if (gateLocationAttribute != null)
                    {
                        var prevLocationAttribute = element.Attributes().FirstOrDefault(a => String.Equals(a.Name.LocalName, "prev_location"));
                        Point gateLocation;
                        Point prevGateLocation;
                        if (prevLocationAttribute != null &&
                            ParseCoordinates(gateLocationAttribute.Value, out gateLocation) &&
                            ParseCoordinates(prevLocationAttribute.Value, out prevGateLocation))
                        {
                            // ParseCoordinates puts the first number in X and the second in Y,
                            // both already multiplied by 60. X is passed as latitude and Y as
                            // longitude, for both the gate and the previous location.
                            split = new Racelogic.DataSource.SplitPoint(splitType, name, (LongitudeMinutes)(gateLocation.Y), (LatitudeMinutes)(gateLocation.X), (LongitudeMinutes)(prevGateLocation.Y), (LatitudeMinutes)(prevGateLocation.X), null);
                            splitPointParsed = true;
                        }
                        // Width is parsed with the invariant culture and thousands separators
                        // allowed, so "1,200" reads as 1200. It is read whenever gate_location
                        // exists, even if the coordinates failed to parse.
                        var widthAttribute = element.Attributes().FirstOrDefault(a => String.Equals(a.Name.LocalName, "width"));
                        double width = 0.0;
                        if (widthAttribute != null && double.TryParse(widthAttribute.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out width))
                        {
                            gateWidth = width;
                        }
                    }
                }
                return splitPointParsed;
            }

            /// <summary>
            /// Reads parenthesised values and returns the first two multiplied by 60, so (51.5,
            /// -1.2, 100) gives X = 3090 and Y = -72. It returns false with a default point when
            /// Helper.GetValuesFromParenthesis gives null or either number fails to parse under the
            /// invariant culture.
            /// </summary>
            internal static bool ParseCoordinates(string data, out Point point)
            {
                bool completed = false;
                point = default(Point);
                var gpsSplit = Helper.GetValuesFromParenthesis(data, 3);
                if (gpsSplit != null && double.TryParse(gpsSplit[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var x) && double.TryParse(gpsSplit[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var y))
                {
                    // Don't bother processing the last parameter 
                    point = new Point(x * 60, y * 60);
                    completed = true;
                }
                return completed;
            }

            #endregion
        }
    }
}
