/*
 * Turns a saved scene's XML into canvas elements. LoadGraphicsScene reads the active view and
 * selected element, picks the first layout, and passes the graphics list to LoadGraphics.
 * LoadGraphics dispatches each graphic by its tag to a per-type loader. Every loader gets its
 * position from GetLocation and its image path from GetBackgroundImage, and most obtain their
 * element through GetElement. The shared ElementLocation and IsSceneLoad state decide whether
 * elements are placed at a dropped point or at layout positions, and whether existing canvas
 * elements are reused. The collected elements are handed to the canvas at the end, followed by the
 * video mappings.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Racelogic.DataSource;
using Racelogic.FileRoutines;
using Racelogic.LapTiming;
using ZenveTec.Settings;
using static ZenveTec.Settings.FileRoutines;
using Path = System.IO.Path;

namespace ZenveTec
{
    internal static partial class VVBHD
    {
        /// <summary>
        /// Reads scene-level attributes first, then loads graphics, then video mappings, so
        /// ActiveView and SelectedElement are set before any element exists. elementsInScene comes
        /// back null when no graphics were loaded, so callers must check it.
        /// </summary>
        internal static void LoadGraphicsScene(XElement sceneElement, List<VciBin> vciBins, bool isUndo, out List<string> elementsInScene)
        {
            XElement graphics = sceneElement.Elements()
                .FirstOrDefault(e => string.Equals(e.Name.LocalName, "graphics"));
            XElement layouts = sceneElement.Elements()
                .FirstOrDefault(e => string.Equals(e.Name.LocalName, "layouts"));
            XElement layout = null;

            // Attributes and children are matched by LocalName throughout, so a namespaced
            // "_activeview" is found as well. int.Parse throws FormatException on a non-numeric
            // value, which aborts the whole load.
            XAttribute attribute = sceneElement.Attributes()
                .FirstOrDefault(a => string.Equals(a.Name.LocalName, "_activeview"));
            if (attribute != null)
            {
                ActiveView = int.Parse(attribute.Value);
            }

            attribute = sceneElement.Attributes()
                .FirstOrDefault(a => string.Equals(a.Name.LocalName, "_selectedelement"));
            if (attribute != null)
            {
                SelectedElement = attribute.Value;
            }

            // Only the first layout child is used; any further layouts are ignored. An empty
            // layouts element leaves layout null.
            if (layouts != null && !layouts.IsEmpty)
            {
                layout = layouts.Elements()
                    .FirstOrDefault(e => string.Equals(e.Name.LocalName, "layout"));
            }

            elementsInScene = null;
            // Without a layout, graphics load only for undo. In that case LoadGraphics skips the
            // image table and uses raw attribute values as image paths.
            if (graphics != null && !graphics.IsEmpty && (layout != null || isUndo))
            {
                LoadGraphics(sceneElement, graphics, layout, vciBins, out elementsInScene);
            }

            // Runs whether or not graphics were loaded; the argument is null when the scene has no
            // video_mappings child.
            LoadVideoMappings(sceneElement.Elements()
                .FirstOrDefault(e => string.Equals(e.Name.LocalName, "video_mappings")));
        }

        /// <summary>
        /// Creates or reuses one element per recognised graphic and collects new ones in
        /// sceneElements. Unrecognised tags, unnamed graphics and image-based graphics whose image
        /// cannot be resolved are skipped. The busy text is updated before each loader so the UI
        /// shows which kind of item is being read.
        /// </summary>
        private static void LoadGraphics(XElement sceneElement, XElement graphics, XElement layout, List<VciBin> vciBins, out List<string> elementsInScene)
        {
            ViewProperties viewProperties = (ViewProperties)Application.Current.Resources["ViewProperties"];
            elementsInScene = [];
            Dictionary<string, ImageLink> images = null;
            Dictionary<string, ImageLink> needles = null;

            viewProperties.Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Properties.Resources.Image);
            if (layout != null)
            {
                // The image table is built only when a layout exists. When it is null,
                // GetBackgroundImage falls back to raw attribute values.
                LoadImages(sceneElement, ref images);
            }

            Point? groupLoc = null;
            // When a single drop point is pending and any graphic belongs to a group, that point
            // becomes an offset added to every element's layout position, so the group keeps its
            // shape. ElementLocation is cleared so GetLocation cannot also consume it for just the
            // first element. Example: offset (10,20) and a layout position of (100,50) give
            // (110,70).
            if (ElementLocation != null && graphics.Elements().Any(e => e.Attributes().Any(a => string.Equals(a.Name.LocalName, "_group"))))
            {
                groupLoc = ElementLocation;
                ElementLocation = null;
            }

            List<Element> sceneElements = [];
            foreach (XElement element in graphics.Elements())
            {
                XAttribute name = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "name"));
                // Resolved once per graphic for the default "background" attribute. It is null
                // when the table lacks the referenced key; callers that require an image then skip
                // the graphic.
                string backgroundImage = GetBackgroundImage(element, layout == null ? null : images);
                XAttribute group = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "_group"));

                // A graphic with no name attribute cannot be matched to a layout position or an
                // existing element, so it is dropped. PiP border images are skipped as well.
                if (name == null || name.Value.StartsWith(Helper.PiPBorderImageName))
                {
                    continue;
                }

                switch (element.Name.LocalName)
                {
                    default:
                        break;
                    case "dialgauge":
                        if (backgroundImage == null)
                        {
                            // Inside the switch, continue moves to the next graphic, so nothing is
                            // created for it.
                            continue;
                        }
                        // The needle table is loaded lazily on the first dial gauge and then
                        // reused for later gauges. With no layout it stays null.
                        if (needles == null && layout != null)
                        {
                            viewProperties.Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Properties.Resources.Needle);
                            LoadNeedles(sceneElement, ref needles);
                        }
                        viewProperties.Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Properties.Resources.Gauge);
                        // GetLocation is evaluated here before the loader runs, so a pending
                        // ElementLocation is consumed even if the loader later replaces the
                        // position with a _screen_pos attribute.
                        LoadGauge(sceneElements, elementsInScene, element, name.Value, GetLocation(layout, name.Value, groupLoc), backgroundImage, group, needles, vciBins, layout == null);
                        break;
                    case "static_image":
                        if (backgroundImage == null)
                        {
                            continue;
                        }
                        // A PiP background image does not become its own element. Its path is
                        // applied to the first PiP element whose Index is 2, the loop stops there,
                        // and nothing is added to sceneElements or elementsInScene.
                        if (name.Value.StartsWith(Helper.PiPBackgroundImageName))
                        {
                            foreach (PictureInPictureElement pip in ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements.Where(e => e.ElementType == ElementType.PiP && ((PictureInPictureElement)e).Index == 2).Cast<PictureInPictureElement>())
                            {
                                pip.PiPBackgroundImage = backgroundImage;
                                break;
                            }
                        }
                        else
                        {
                            viewProperties.Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Properties.Resources.Image);
                            LoadImage(sceneElements, elementsInScene, element, name.Value, GetLocation(layout, name.Value, groupLoc), backgroundImage, group);
                        }
                        break;
                    case "xyplot":
                        if (backgroundImage == null)
                        {
                            continue;
                        }
                        viewProperties.Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Properties.Resources.GBall);
                        LoadGBall(sceneElements, elementsInScene, element, name.Value, GetLocation(layout, name.Value, groupLoc), backgroundImage, group, vciBins, images);
                        break;
                    case "disprange":
                        viewProperties.Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Properties.Resources.Range);
                        LoadDisplayRange(sceneElements, elementsInScene, element, name.Value, GetLocation(layout, name.Value, groupLoc), backgroundImage, group, vciBins, images, viewProperties.Busy);
                        break;
                    case "text":
                        viewProperties.Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Properties.Resources.Text);
                        LoadDynamicText(sceneElements, elementsInScene, element, GetLocation(layout, name.Value, groupLoc), group, vciBins);
                        break;
                    case "multibar":
                        if (backgroundImage == null)
                        {
                            continue;
                        }
                        viewProperties.Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Properties.Resources.Bar);
                        LoadMultiBar(sceneElements, elementsInScene, element, name.Value, GetLocation(layout, name.Value, groupLoc), backgroundImage, group, vciBins);
                        break;
                    case "map":
                        viewProperties.Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Properties.Resources.Track);
                        LoadTrack(sceneElements, elementsInScene, element, name.Value, GetLocation(layout, name.Value, groupLoc), images);
                        break;
                    case "heartrate":
                        // Heart-rate graphics take their image from the "foreground" attribute,
                        // replacing the background value computed above. images is null here
                        // whenever there is no layout, so this behaves the same as the layout
                        // check used for other types.
                        backgroundImage = GetBackgroundImage(element, images, "foreground");
                        if (backgroundImage == null)
                        {
                            continue;
                        }
                        viewProperties.Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Properties.Resources.HeartRate);
                        LoadHeartRate(sceneElements, elementsInScene, element, name.Value, GetLocation(layout, name.Value, groupLoc), backgroundImage, group, vciBins);
                        break;
                    case "colour_block":
                        if (backgroundImage == null)
                        {
                            continue;
                        }
                        viewProperties.Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Properties.NotTranslated.ColourBlock);
                        LoadColourBlock(sceneElements, elementsInScene, element, name.Value, GetLocation(layout, name.Value, groupLoc), backgroundImage, group, vciBins);
                        break;
                    case "rolling_graph":
                        viewProperties.Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Properties.NotTranslated.Graph);
                        LoadGraph(sceneElements, elementsInScene, element, name.Value, GetLocation(layout, name.Value, groupLoc), backgroundImage, group, vciBins);
                        break;
                }
            }

            // For a full scene load the busy text switches to the file name without its extension,
            // and the load never counts as a group. Otherwise it is a group load only when more
            // than one element was added. For example, three new elements set IsGroupLoad to true,
            // one sets it to false.
            if (IsSceneLoad)
            {
                ((ViewProperties)Application.Current.Resources["ViewProperties"]).Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Path.GetFileNameWithoutExtension(FileToLoad));
                IsGroupLoad = false;
            }
            else
            {
                IsGroupLoad = sceneElements.Count > 1;
            }
            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).SetAvailableElements(sceneElements, IsSceneLoad);
        }

        /// <summary>
        /// Builds the name-to-file table from the scene's images element. Because the dictionary is
        /// passed by ref and the method returns early when it is already non-null, only the first
        /// call does any work.
        /// </summary>
        private static void LoadImages(XElement sceneElement, ref Dictionary<string, ImageLink> images)
        {
            if (images != null)
            {
                return;
            }

            images = [];
            XElement imagesElement = sceneElement.Elements()
                .FirstOrDefault(e => string.Equals(e.Name.LocalName, "images"));

            if (imagesElement != null)
            {
                foreach (XElement image in imagesElement.Elements().Where(e => string.Equals(e.Name.LocalName, "image")))
                {
                    XAttribute nameAttribute = image.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "name"));
                    XAttribute pathAttribute = image.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "path"));
                    // Forward slashes in the stored path are turned into backslashes and the path
                    // is rooted at TempFolder. For example, "img/a.png" becomes
                    // TempFolder\img\a.png. Entries whose file does not exist are left out, so any
                    // graphic that references them resolves to null. A repeated name makes
                    // Dictionary.Add throw ArgumentException.
                    if (nameAttribute != null && pathAttribute != null && File.Exists(Path.Combine(TempFolder, pathAttribute.Value.Replace('/', '\\'))))
                    {
                        images.Add(nameAttribute.Value, new ImageLink(Path.Combine(TempFolder, pathAttribute.Value.Replace('/', '\\')), default));
                    }
                }
            }
        }

        /// <summary>
        /// Two modes. With a table, the attribute value is a key and the result is the mapped path,
        /// or null when the attribute or key is missing. Without a table, the attribute value is
        /// returned as given, or "Transparent" when the attribute is absent, so the result is never
        /// null in that mode.
        /// </summary>
        private static string GetBackgroundImage(XElement element, Dictionary<string, ImageLink> images, string backgroundAttributeName = "background")
        {
            string backgroundImage = null;

            XAttribute backgroundAttribute = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, backgroundAttributeName));
            if (images != null)
            {
                if (backgroundAttribute != null && images.ContainsKey(backgroundAttribute.Value))
                {
                    backgroundImage = images[backgroundAttribute.Value].Path;
                }
            }
            else
            {
                backgroundImage = backgroundAttribute?.Value ?? "Transparent";
            }
            return backgroundImage;
        }

        /// <summary>
        /// Priority: a group offset added to the layout position, then a one-shot ElementLocation
        /// that is cleared after use so only the first element lands on the dropped point, and
        /// otherwise the layout position alone.
        /// </summary>
        private static Point GetLocation(XElement layout, string elementName, Point? groupOffset = null)
        {
            Point location;
            if (groupOffset != null)
            {
                location = GetLayoutLocation(layout, elementName);
                location.Offset(groupOffset.Value.X, groupOffset.Value.Y);
            }
            else if (ElementLocation != null)
            {
                location = ElementLocation.Value;
                ElementLocation = null;
            }
            else
            {
                location = GetLayoutLocation(layout, elementName);
            }
            return location;
        }

        /// <summary>
        /// Returns (0,0) when there is no layout, no graphic with this name, or no screen_pos. The
        /// first matching graphic that has a screen_pos wins; a matching graphic without one is
        /// passed over and the search continues.
        /// </summary>
        private static Point GetLayoutLocation(XElement layout, string elementName)
        {
            Point location = new(0, 0);

            if (layout != null)
            {
                foreach (XElement graphic in layout.Elements().Where(e => string.Equals(e.Name.LocalName, "graphic")))
                {
                    if (graphic.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "name") && string.Equals(a.Value, elementName)) != null)
                    {
                        XAttribute position = graphic.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "screen_pos"));
                        if (position != null)
                        {
                            location = Helper.ParseLocation(position.Value);
                            break;
                        }
                    }
                }
            }

            return location;
        }

        /// <summary>
        /// During a scene load with a non-empty name, the first available element of the same type
        /// and SaveName is reused and is not added to sceneElements. Otherwise a new element is
        /// created. Its SaveName is recorded in elementsInScene in both cases.
        /// </summary>
        private static Element GetElement(ElementType elementType, string name, List<Element> sceneElements, List<string> elementsInScene, object param = null)
        {
            Element element = null;

            SceneCanvas sc = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
            if (IsSceneLoad && !string.IsNullOrEmpty(name))
            {
                foreach (Element e in sc.AvailableElements.Where(elm => elm.ElementType == elementType && string.Equals(elm.SaveName, name)))
                {
                    element = e;
                    break;
                }
            }

            if (element == null)
            {
                // The new element is read back as the last entry of sceneElements, so this relies
                // on AddNewElement appending it to that list.
                sc.AddNewElement(elementType, param, true, sceneElements, name);
                element = sceneElements[sceneElements.Count - 1];
            }
            elementsInScene.Add(element.SaveName);
            return element;
        }

        /// <summary>
        /// Only one heart-rate element exists and it is found by type, so the passed name is not
        /// used for lookup. This element does not go through GetElement and is never added to
        /// sceneElements.
        /// </summary>
        private static void LoadHeartRate(List<Element> sceneElements, List<string> elementsInScene, XElement heartRate, string name, Point location, string foreground, XAttribute group, List<VciBin> vciBins)
        {
            Size? size = null;
            bool? maintainAspectRatio = null;
            string obdPid = ReadObdPid(heartRate, "datasource");
            // Attribute values override the passed location. bool.Parse throws unless the value is
            // "true" or "false" (case ignored).
            foreach (XAttribute attribute in heartRate.Attributes())
            {
                switch (attribute.Name.LocalName)
                {
                    case "_screen_pos":
                        location = Helper.ParseLocation(attribute.Value);
                        break;
                    case "_size":
                        size = Helper.ParseSize(attribute.Value);
                        break;
                    case "maintainaspectratio":
                        maintainAspectRatio = bool.Parse(attribute.Value);
                        break;
                }
            }

            Settings.FileRoutines.Load.LoadHeartRateResult heartRateInfo = Settings.FileRoutines.Load.ParseHeartRate(heartRate);

            Element element = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements.FirstOrDefault(e => e.ElementType == ElementType.HeartRate);
            if (element == null)
            {
                // When no heart-rate element exists and the settings report no monitor support, a
                // notice is queued and the graphic is dropped. Otherwise enabling the monitor is
                // expected to make the element available, and it is looked up again. If it is
                // still missing, nothing is initialised.
                if (!((GeneralSettings)Application.Current.Resources["GeneralSettings"]).SupportsHeartRateMonitor)
                {
                    CrossProductNotices.Add(Properties.Resources.CrossProductHeartRateItem);
                    return;
                }
                ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).BlueTooth.IsHeartRateMonitorEnabled = true;
                element = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements.FirstOrDefault(e => e.ElementType == ElementType.HeartRate);
            }

            if (element != null)
            {
                elementsInScene.Add(element.SaveName);
                ((HeartRateElement)element).Initialise(location, heartRateInfo.IsTransparent, foreground, group, heartRateInfo.DataSource, vciBins, size, maintainAspectRatio, obdPid);
            }
        }

        /// <summary>
        /// Chooses one of three element kinds from the children. A simple_shape child makes a
        /// shape, otherwise a label child makes static text, and otherwise a plain image is
        /// created. The name attribute is read again here and overrides the parameter.
        /// </summary>
        private static void LoadImage(List<Element> sceneElements, List<string> elementsInScene, XElement imageElement, string name, Point location, string backgroundImage, XAttribute group)
        {
            Size? size = null;
            foreach (XAttribute attribute in imageElement.Attributes())
            {
                switch (attribute.Name.LocalName)
                {
                    case "name":
                        name = attribute.Value;
                        break;
                    case "_screen_pos":
                        location = Helper.ParseLocation(attribute.Value);
                        break;
                    case "_size":
                        size = Helper.ParseSize(attribute.Value);
                        break;
                }
            }

            XElement shape = null;
            XElement label = null;
            // An empty element has no children, so it is loaded as a plain image.
            if (!imageElement.IsEmpty)
            {
                shape = imageElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "simple_shape"));
                label = imageElement.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "label"));
            }

            if (shape != null)
            {
                // The shape parser receives the whole graphic element, not only the simple_shape
                // child.
                Settings.FileRoutines.Load.LoadShapeResult shapeInfo = Settings.FileRoutines.Load.ParseShapeElement(imageElement);
                ((ShapeElement)GetElement(ElementType.Shape, name, sceneElements, elementsInScene)).Initialise(location, backgroundImage, group, shapeInfo.Shape, shapeInfo.Colour, shapeInfo.AngleOfRotation, shapeInfo.LineThickness, shapeInfo.LineDirection, shapeInfo.IsFilled, shapeInfo.CornerRadius, size);
            }
            else if (label != null)
            {
                LoadStaticText(sceneElements, elementsInScene, label, location, backgroundImage, group, name);
            }
            else
            {
                Settings.FileRoutines.Load.LoadImageResult imageInfo = Settings.FileRoutines.Load.ParseImageElement(imageElement);
                ((ImageElement)GetElement(ElementType.Image, name, sceneElements, elementsInScene, backgroundImage)).Initialise(location, backgroundImage, group, size, imageInfo.MaintainAspectRatio);
            }
        }

        /// <summary>
        /// The bar list is converted into helper objects. When the graphic defines no bars, no
        /// element is created and its name is not recorded in elementsInScene.
        /// </summary>
        private static void LoadMultiBar(List<Element> sceneElements, List<string> elementsInScene, XElement multiBar, string name, Point location, string backgroundImage, XAttribute group, List<VciBin> vciBins)
        {
            Settings.FileRoutines.Load.LoadBarResult barInfo = Settings.FileRoutines.Load.ParseMultiBar(multiBar);

            // Unlike the other loaders, this uses the unqualified attribute name rather than
            // matching by LocalName.
            XAttribute attribute = multiBar.Attribute("_screen_pos");
            if (attribute != null)
            {
                location = Helper.ParseLocation(attribute.Value);
            }
            string obdPid = ReadObdPid(multiBar, "datasource");

            List<BarGraphicHelper> bars = [];
            foreach (Settings.FileRoutines.Load.LoadBarGraphicResult bar in barInfo.Bars)
            {
                bars.Add(new BarGraphicHelper(bar.Colour, bar.FillDirection, bar.Inverted, bar.Location, bar.Range, bar.Size));
            }

            if (bars.Count > 0)
            {
                ((BarElement)GetElement(ElementType.Bar, name, sceneElements, elementsInScene, false)).Initialise(location, barInfo.Transparent, backgroundImage, group, barInfo.DataSource, bars, vciBins, barInfo.Size, barInfo.SelectedBar, obdPid);
            }
        }

        /// <summary>
        /// Hands a serial settings element to the shared parser, using the scene canvas as the
        /// settings target.
        /// </summary>
        private static void LoadSerial(XElement serialElement)
        {
            ISceneSettings sceneSettings = (ISceneSettings)Application.Current.Resources["SceneCanvas"];
            Settings.FileRoutines.Load.Serial(serialElement, sceneSettings);
        }

        /// <summary>
        /// The element is looked up by the name the text parser returns, not by a caller-supplied
        /// name. The first _screen_pos attribute overrides the location, and the loop stops there.
        /// </summary>
        private static void LoadDynamicText(List<Element> sceneElements, List<string> elementsInScene, XElement textElement, Point location, XAttribute group, List<VciBin> vciBins)
        {
            WpfLoadCallbacks callbacks = new(false, null);
            Settings.FileRoutines.Load.LoadTextResult textInfo = Settings.FileRoutines.Load.ParseDynamicText(textElement, vciBins, callbacks);
            foreach (XAttribute attribute in textElement.Attributes())
            {
                if (string.Equals(attribute.Name.LocalName, "_screen_pos"))
                {
                    location = Helper.ParseLocation(attribute.Value);
                    break;
                }
            }
            string obdPid = ReadObdPid(textElement, "datasource");
            AlternateDisplay alternateDisplay = null;
            // When present, the parsed alternate display is copied into a new AlternateDisplay
            // field by field; otherwise null is passed on.
            if (textInfo.AlternateDisplay != null)
            {
                alternateDisplay = new AlternateDisplay { Trigger = textInfo.AlternateDisplay.Trigger, Period = textInfo.AlternateDisplay.Period, Source = textInfo.AlternateDisplay.Source };
            }
            ((TextElement)GetElement(ElementType.Text, textInfo.Name, sceneElements, elementsInScene)).Initialise(location, "", group, "", textInfo.Font, textInfo.DataSource, textInfo.FormatString, textInfo.FormatFunction, textInfo.Align, alternateDisplay, textInfo.Flags, vciBins, textInfo.ActualDataSource, obdPid);
        }

        /// <summary>
        /// With the default null name, GetElement skips the reuse lookup and always creates a new
        /// text element.
        /// </summary>
        private static void LoadStaticText(List<Element> sceneElements, List<string> elementsInScene, XElement label, Point location, string backgroundImage, XAttribute group, string name = null)
        {
            Settings.FileRoutines.Load.LoadTextResult labelInfo = Settings.FileRoutines.Load.ParseStaticText(label);
            ((TextElement)GetElement(ElementType.Text, name, sceneElements, elementsInScene)).Initialise(location, backgroundImage, group, labelInfo.Text, labelInfo.Font, "");
        }

        /// <summary>
        /// Returns without creating anything when the track cannot be parsed, or when a table is
        /// given but lacks the marker image key. Without a table, the key itself is used as the
        /// image path.
        /// </summary>
        private static void LoadTrack(List<Element> sceneElements, List<string> elementsInScene, XElement map, string name, Point location, Dictionary<string, ImageLink> images)
        {
            int? ignoreStartLineCount = null;
            int? ignoreFinishLineCount = null;
            foreach (XAttribute attribute in map.Attributes())
            {
                switch (attribute.Name.LocalName)
                {
                    case "_screen_pos":
                        location = Helper.ParseLocation(attribute.Value);
                        break;
                    case "_ignorestartlinecount":
                        // int.Parse throws FormatException on a non-numeric count. Counts left
                        // null when the attributes are absent are passed through as null.
                        ignoreStartLineCount = int.Parse(attribute.Value);
                        break;
                    case "_ignorefinishlinecount":
                        ignoreFinishLineCount = int.Parse(attribute.Value);
                        break;
                }
            }

            Settings.FileRoutines.Load.LoadTrackResult track = Settings.FileRoutines.Load.ParseTrack(map);

            if (track == null)
            {
                return;
            }

            string imagePath;
            if (images != null)
            {
                if (!images.ContainsKey(track.PositionMarkerImageKey))
                {
                    return;
                }
                imagePath = images[track.PositionMarkerImageKey].Path;
            }
            else
            {
                imagePath = track.PositionMarkerImageKey;
            }

            SceneCanvas sc = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
            LapTimingProperties ltsp = (LapTimingProperties)Application.Current.Resources["LapTimingProperties"];
            // The current split list is copied before the track is initialised, so that same list
            // can be restored with SetSplits afterwards.
            List<SplitPoint> oldSplits = [.. ltsp.Splits];

            switch (track.MapType)
            {
                case Settings.FileRoutines.Load.TrackMapType.Fixed:
                    BasePoint.Clear();
                    ltsp.ShowTrack = true;
                    // The GPS track element is looked up by type among the canvas elements. It is
                    // removed from the available elements so that it is handed
                    // back once, through sceneElements, when SetAvailableElements runs.
                    TrackElement newTrack = (TrackElement)sc.AvailableElements.First(elm => elm.ElementType == ElementType.Track);
                    // Dispatcher.Invoke runs the removal synchronously on the UI thread, so the
                    // element is off the canvas list before it is added to sceneElements.
                    Application.Current.Dispatcher.Invoke(() => sc.AvailableElements.Remove(newTrack));

                    sceneElements.Add(newTrack);
                    elementsInScene.Add(newTrack.SaveName);
                    newTrack.Initialise(location, imagePath, track.Size, track.Colour, track.PositionColour, track.IsFilled, track.OutlineColour, track.IsOutlineVisible, track.OutlineWidth, track.ShowSplits, track.CountryName, track.CircuitName, track.BasePoint, track.TrackSizeMetres, track.Points, ignoreStartLineCount, ignoreFinishLineCount);
                    ltsp.SetSplits(oldSplits);
                    // Gathers the splits of every circuit whose name matches, within countries
                    // whose name matches, in database order.
                    List<SplitPoint> newSplits = [.. ((TrackMapDataBase)Application.Current.Resources["TrackMapDataBase"]).Countries.Where(c => c.Name == track.CountryName).SelectMany(c => c.Circuits.Where(x => x.Name == track.CircuitName)).SelectMany(c => c.Splits)];

                    // Auto-detection stays on only when the database splits equal the saved ones
                    // pairwise and in the same order. Example: four saved and four database splits
                    // that all match set it true; three saved against four set it false.
                    if (newSplits.Count == oldSplits.Count)
                    {
                        bool autoDetect = true;
                        for (int i = 0; i < newSplits.Count; i++)
                        {
                            if (!newSplits[i].Equals(oldSplits[i], 5))
                            {
                                autoDetect = false;
                                break;
                            }
                        }
                        ltsp.AutoDetectSplits = autoDetect;
                    }
                    else
                    {
                        ltsp.AutoDetectSplits = false;
                    }
                    ltsp.SetSplits(oldSplits);
                    break;
                case Settings.FileRoutines.Load.TrackMapType.TracksDatabase:
                    ltsp.ShowTrack = true;
                    TrackElement element = (TrackElement)sc.AvailableElements.First(elm => elm.ElementType == ElementType.Track);
                    Application.Current.Dispatcher.Invoke(() => sc.AvailableElements.Remove(element));

                    sceneElements.Add(element);
                    elementsInScene.Add(element.SaveName);
                    element.Initialise(location, imagePath, track.PositionColour, ignoreStartLineCount, ignoreFinishLineCount);
                    // For a database track, auto-detection is enabled only when no splits were
                    // saved; any saved split turns it off. The saved list is then restored.
                    ltsp.AutoDetectSplits = oldSplits.Count == 0;
                    ltsp.SetSplits(oldSplits);
                    break;
            }
        }
    }
}
