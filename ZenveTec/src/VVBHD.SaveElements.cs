/*
 * Turns a scene's display elements into scene XML, in one of two modes. In snapshot mode no image
 * dictionary exists, so elements are written without image names. In full .vbv mode, images,
 * needles and fonts are saved to a folder first, and the resulting name dictionaries are used when
 * each element is written. Range images and needle images are rendered through WPF on the UI
 * dispatcher. Performance-test fields become source strings of the form perfdata.test[index].field
 * with an optional scaling attribute. The static element counters, such as GaugeElement.Count, are
 * copied into a SceneSaveContext and back again, so names generated while saving images and names
 * generated while saving elements follow one sequence.
 */
using Racelogic.DataSource;
using Racelogic.FileRoutines;
using Racelogic.WPF.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml;
using ZenveTec.Settings;
using static ZenveTec.Settings.FileRoutines;
using Application = System.Windows.Application;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace ZenveTec
{
    internal static partial class VVBHD
    {
        /// <summary>
        /// Builds the source string for a performance test's alternate display. A Gnss parameter is
        /// accepted only for Speed and is resolved through GetVBoxSource. An alternate display type
        /// is accepted only for VelocityMax and VelocityEnd; it uses the given test index and
        /// scales by the parameter's own SpeedUnits, not the test's. Every other source or
        /// parameter throws ArgumentException rather than returning an empty string.
        /// </summary>
        private static string GetPerformanceTestAlternateDisplaySource(ParameterProperties parameterProperties, int performanceTestIndex)
        {
            var returnValue = string.Empty;

            switch (parameterProperties.ParameterSource)
            {
                case ParameterSourceType.Gnss:
                    switch ((GpsParameterSourceType)parameterProperties.Parameter)
                    {
                        case GpsParameterSourceType.Speed:
                            returnValue = GetVBoxSource(parameterProperties);
                            break;
                        default:
                            throw new ArgumentException("GetPerformanceTestAlternateDisplaySource - Unhandled Gnss Source");
                    }

                    break;
                case ParameterSourceType.PerformanceTestAlternateDisplayType:
                    switch ((PerformanceTestDisplayType)parameterProperties.Parameter)
                    {
                        case PerformanceTestDisplayType.VelocityMax:
                            returnValue = $"perfdata.test[{performanceTestIndex}].spd_max_mps scaling={Helper.GetSpeedScaling(parameterProperties.SpeedUnits)}";
                            break;
                        case PerformanceTestDisplayType.VelocityEnd:
                            returnValue = $"perfdata.test[{performanceTestIndex}].spd_tst_mps scaling={Helper.GetSpeedScaling(parameterProperties.SpeedUnits)}";
                            break;
                        default:
                            throw new ArgumentException("GetPerformanceTestAlternateDisplaySource - Unhandled PerformanceTestAlternateDisplayType Source");
                    }
                    break;
                default:
                    throw new ArgumentException("GetPerformanceTestAlternateDisplaySource - Unhandled Source Type");
            }

            // Each switch branch either assigns or throws, so this check can fire only when
            // GetVBoxSource hands back null or an empty string.
            if (string.IsNullOrEmpty(returnValue))
            {
                throw new ArgumentException("GetPerformanceTestAlternateDisplaySource - Unhandled parameterProperties");
            }

            return returnValue;
        }

        /// <summary>
        /// Maps a display type of a test to its source string. A display type not in the switch
        /// yields an empty string here, unlike the alternate-display method, which throws.
        /// </summary>
        private static string GetPerformanceTestSource(PerformanceTest performanceTest, PerformanceTestDisplayType displayType)
        {
            var returnValue = string.Empty;

            // Under a running WPF Application the index comes from the PerformanceTestSettings
            // resource; otherwise it comes from the static PerformanceTests list. If the test is
            // not in the list, IndexOf gives -1, and that value is written into the path
            // unchanged.
            var performanceTestIndex = Application.Current != null ? ((PerformanceTestSetup)Application.Current.Resources["PerformanceTestSettings"]).AllTests.IndexOf(performanceTest) : PerformanceTests.AllTests.IndexOf(performanceTest);

            switch (displayType)
            {
                case PerformanceTestDisplayType.VelocityAverage:
                    returnValue = $"perfdata.test[{performanceTestIndex}].spd_avg_mps scaling={Helper.GetSpeedScaling(performanceTest.SpeedUnits)}";
                    break;
                case PerformanceTestDisplayType.Distance:
                    // The distance field is held in millimetres; the scaling comes from the test's
                    // DistanceUnits together with the fixed factor passed here.
                    returnValue = $"perfdata.test[{performanceTestIndex}].dist_mm scaling={Helper.GetDistanceScaling(performanceTest.DistanceUnits, 1000.0)}";
                    break;
                case PerformanceTestDisplayType.PeakAcceleration:
                    // Acceleration always uses Metric scaling, whatever units the test uses.
                    returnValue = $"perfdata.test[{performanceTestIndex}].lngacc_max_mps2 scaling={Helper.GetAccelScaling(AccelerationUnit.Metric)}";
                    break;
                case PerformanceTestDisplayType.TimeTaken:
                    // Times are written without a scaling attribute.
                    returnValue = $"perfdata.test[{performanceTestIndex}].time_ms";
                    break;
                case PerformanceTestDisplayType.BestTimeTaken:
                    // The best time is read from perfresults rather than perfdata, since it is a
                    // result kept across runs of the test.
                    returnValue = $"perfresults.test[{performanceTestIndex}].time_min_ms";
                    break;
                case PerformanceTestDisplayType.VelocityMax:
                    returnValue = $"perfdata.test[{performanceTestIndex}].spd_max_mps scaling={Helper.GetSpeedScaling(performanceTest.SpeedUnits)}";
                    break;
                case PerformanceTestDisplayType.VelocityEnd:
                    returnValue = $"perfdata.test[{performanceTestIndex}].spd_tst_mps scaling={Helper.GetSpeedScaling(performanceTest.SpeedUnits)}";
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Writes one range or carousel element. A null images dictionary means snapshot mode: the
        /// background name stays empty and rangeImages stays null. Otherwise every available range
        /// must resolve to an image name in the dictionary, and the resulting list is index-aligned
        /// with AvailableRanges before the element is passed to the shared saver.
        /// </summary>
        private static void SaveDisplayRange(XmlWriter writer, RangeElement displayRange, int displayRangeCount, Dictionary<string, ImageLink> images, List<VciBin> vciBins)
        {
            var isSnapShot = images == null;
            var backgroundImage = string.Empty;
            IReadOnlyList<string> rangeImages = null;

            if (!isSnapShot)
            {
                KeyValuePair<string, ImageLink> background = default;
                // In full mode a missing background image is an error and stops the save.
                if (!Settings.FileRoutines.Save.GetBackgroundImage(images, displayRange, ref background))
                {
                    throw new NotImplementedException("VVBHD.SaveDisplayRange - background image is not present in image dictionary");
                }
                backgroundImage = background.Key;

                var list = new List<string>(displayRange.AvailableRanges.Count);
                for (var i = 0; i < displayRange.AvailableRanges.Count; i++)
                {
                    // Index 0 of a carousel uses the bare SaveName, or "" if SaveName is null;
                    // every other entry uses SaveName_default for index 0 and SaveName_i
                    // otherwise. For example, a range "Gear" with three entries looks up
                    // Gear_default, Gear_1 and Gear_2, while a carousel "Menu" looks up Menu,
                    // Menu_1 and Menu_2. These names must match those written by
                    // SaveDisplayRangeRangeImages.
                    var name = i == 0 && displayRange.ElementType == ElementType.Carousel ? displayRange.SaveName ?? "" : displayRange.SaveName + "_" + (i == 0 ? "default" : i.ToString());
                    if (images.ContainsKey(name))
                    {
                        list.Add(name);
                    }
                    else if (i == 0 && displayRange.DefaultRange.DisplayType != RangeDisplayType.Image && string.IsNullOrWhiteSpace(displayRange.DefaultRange.Text))
                    {
                        // A default entry that is not an image and has blank text never got an
                        // image file, so null keeps its slot and the list stays aligned with
                        // AvailableRanges. Any other missing name throws below.
                        list.Add(null);
                    }
                    else
                    {
                        throw new NotImplementedException("VVBHD.SaveDisplayRange - range image is not present in image dictionary");
                    }
                }

                rangeImages = list;
            }
            // Snapshot and full saves share this call; only the image names and the isSnapShot
            // flag differ.
            Settings.FileRoutines.Save.DisplayRange(writer, displayRange, backgroundImage, rangeImages, vciBins, isSnapShot, new WpfSaveCallbacks());
        }

        /// <summary>
        /// Writes image entries for the ranges of a range element. For ElementType.Range the loop
        /// starts at index 0 (the default entry); for other element types it starts at 1, so index
        /// 0 is not written by this loop. The names follow the same SaveName_default / SaveName_i
        /// rule that SaveDisplayRange looks up.
        /// </summary>
        private static void SaveDisplayRangeRangeImages(XmlWriter writer, RangeElement rangeElement, string imageFolder, int displayRangeCount, ref Dictionary<string, ImageLink> images)
        {
            for (var i = rangeElement.ElementType == ElementType.Range ? 0 : 1; i < rangeElement.AvailableRanges.Count; i++)
            {
                SaveDisplayRangeRangeImages(writer, imageFolder, rangeElement.SaveName + "_" + (i == 0 ? "default" : i.ToString()), rangeElement.AvailableRanges[i], rangeElement.TypeFaceOptions, ref images);
            }
        }

        /// <summary>
        /// Skips text ranges whose text is blank, so no image element, file or dictionary entry is
        /// made for them. Every other range gets an image element whose path is relative
        /// ("images/name.png"), while the PNG itself is written to imageFolder under the same file
        /// name.
        /// </summary>
        private static void SaveDisplayRangeRangeImages(XmlWriter writer, string imageFolder, string name, RangeChildElement range, TypeFaceOptions typeFaceOptions, ref Dictionary<string, ImageLink> images)
        {
            if (range.DisplayType != RangeDisplayType.Text || !string.IsNullOrWhiteSpace(range.Text))
            {
                writer.WriteStartElement("image");
                writer.WriteAttributeString("name", name);
                writer.WriteAttributeString("path", "images/" + name + ".png");
                // Text ranges are drawn from their text, typeface and colour; every other display
                // type is drawn from the range's background image.
                if (range.DisplayType == RangeDisplayType.Text)
                {
                    SaveTextImageOnUi(range.Text, typeFaceOptions, Path.Combine(imageFolder, name + ".png"), range.Colour);
                }
                else
                {
                    RenderImageOnUI(range, Path.Combine(imageFolder, name + ".png"));
                }
                // The entry is stored with a default size. Dictionary.Add throws if the name is
                // already present, so two ranges that produce the same name stop the save.
                images.Add(name, new ImageLink(name, default(Size)));
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Renders a range's background image at the element's size into a PNG file. The work runs
        /// synchronously through Dispatcher.Invoke, because WPF visuals and RenderTargetBitmap must
        /// be used on the UI thread. This requires Application.Current to be non-null, and
        /// File.Create overwrites any existing file.
        /// </summary>
        private static void RenderImageOnUI(RangeChildElement element, string fileName)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var grid = new System.Windows.Controls.Grid();
                var size = new Size(element.Size.Width, element.Size.Height);
                // The grid and image are not in a visual tree, so they must be measured and
                // arranged by hand; without layout, RenderTargetBitmap would draw them at zero
                // size.
                grid.Measure(size);
                grid.Arrange(new System.Windows.Rect(0.0, 0.0, size.Width, size.Height));

                var image = new System.Windows.Controls.Image()
                {
                    Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(element.BackgroundImage))
                };
                image.Measure(size);
                image.Arrange(new System.Windows.Rect(0.0, 0.0, size.Width, size.Height));

                grid.Children.Add(image);
                // The pixel size is truncated to an int; for example, a width of 120.7 gives a
                // 120-pixel bitmap. At 96 DPI one device-independent unit equals one pixel.
                var saveBitmap = new System.Windows.Media.Imaging.RenderTargetBitmap((int)size.Width, (int)size.Height, 96.0, 96.0, System.Windows.Media.PixelFormats.Pbgra32);
                saveBitmap.Render(grid);
                image = null;
                grid = null;

                var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                var frame = System.Windows.Media.Imaging.BitmapFrame.Create(saveBitmap);
                encoder.Frames.Add(frame);

                using (var stream = File.Create(fileName))
                {
                    encoder.Save(stream);
                }
            });
        }

        /// <summary>
        /// Finds the box around the non-transparent pixels of a rendered needle and copies that box
        /// into a System.Drawing bitmap. The four bounds are passed in and out by ref. startX ==
        /// int.MaxValue means there is no previous box, so the whole bitmap is scanned. Otherwise
        /// the scan covers the previous box widened by border on every side and clamped to the
        /// bitmap, which suits a series of renders at small angle steps. The rotation point is
        /// shifted so that it is relative to the cropped image.
        /// </summary>
        private static Bitmap CropNeedleImage(System.Windows.Media.Imaging.RenderTargetBitmap bmp, ref Point rotationPoint, ref int startX, ref int startY, ref int finishX, ref int finishY)
        {
            var src = new int[bmp.PixelWidth * bmp.PixelHeight];
            // The stride is 4 bytes per pixel, since the format is Pbgra32. Read as a
            // little-endian int, each pixel has alpha in its top byte.
            bmp.CopyPixels(src, 4 * bmp.PixelWidth, 0);

            var height = (int)bmp.Height;
            // Using Width in place of PixelWidth for indexing holds only because the bitmaps
            // passed in are rendered at 96 DPI, where the two are equal.
            var width = (int)bmp.Width;
            const int border = 10;
            int x;
            int y;
            int leftScan;
            int rightScan;
            int topScan;
            int bottomScan;

            if (startX == int.MaxValue)
            {
                leftScan = 0;
                topScan = 0;
                rightScan = width;
                bottomScan = height;
            }
            else
            {
                // Example: a previous box with x from 40 to 60 on a 200-wide bitmap gives leftScan
                // 30 and rightScan 70. rightScan and bottomScan are exclusive bounds.
                leftScan = Math.Max(startX - border, 0);
                topScan = Math.Max(startY - border, 0);
                rightScan = Math.Min(finishX + border, width);
                bottomScan = Math.Min(finishY + border, height);
            }

            // See if we can find the leftmost non-transparent pixel
            startX = -1;
            finishX = -1;
            startY = -1;
            finishY = -1;

            x = leftScan;
            while (x < rightScan)
            {
                for (y = topScan; y < bottomScan; ++y)
                {
                    // Only the alpha byte is tested. With premultiplied alpha, any pixel that
                    // shows colour has nonzero alpha.
                    if ((src[y * width + x] & 0xff000000L) != 0)
                    {
                        startX = x;
                        break;
                    }
                }

                if (startX != -1)
                {
                    break;
                }

                ++x;
            }

            // See if we can find the rightmost non-transparent pixel
            x = rightScan - 1;
            while (x >= leftScan)
            {
                for (y = topScan; y < bottomScan; ++y)
                {
                    if ((src[y * width + x] & 0xff000000L) != 0)
                    {
                        finishX = x;
                        break;
                    }
                }

                if (finishX != -1)
                {
                    break;
                }

                --x;
            }

            // See if we can find the topmost non-transparent pixel
            y = topScan;
            while (y < bottomScan)
            {
                for (x = leftScan; x < rightScan; ++x)
                {
                    if ((src[y * width + x] & 0xff000000L) != 0)
                    {
                        startY = y;
                        break;
                    }
                }

                if (startY != -1)
                {
                    break;
                }

                ++y;
            }

            // See if we can find the bottommost non-transparent pixel
            y = bottomScan - 1;
            while (y >= topScan)
            {
                for (x = leftScan; x < rightScan; ++x)
                {
                    if ((src[y * width + x] & 0xff000000L) != 0)
                    {
                        finishY = y;
                        break;
                    }
                }

                if (finishY != -1)
                {
                    break;
                }

                --y;
            }

            // Example: opaque pixels spanning x 40 to 60 and y 10 to 150 give a 21 × 141 box, and
            // a rotation point of (50, 140) becomes (10, 130). If no pixel is opaque, all bounds
            // stay -1, which gives a 1 × 1 bitmap and shifts the rotation point by +1 on each
            // axis.
            width = finishX - startX + 1;
            height = finishY - startY + 1;

            rotationPoint.X -= startX;
            rotationPoint.Y -= startY;

            var bitmap = new Bitmap(width, height);

            for (y = startY; y < finishY; y++)
            {
                for (x = startX; x < finishX; x++)
                {
                    bitmap.SetPixel(x - startX, y - startY, System.Drawing.Color.FromArgb(src[(int)(y * bmp.Width) + x]));
                }
            }

            return bitmap;
        }

        /// <summary>
        /// Rotates the needle image by angle degrees about its rotation point, renders it, and
        /// crops the result. The width and height arguments are used as an offset for the arrange
        /// rectangle, not as a size. The bitmap is twice (offset + rotation point) on each axis, so
        /// the pivot at (offset + rotation point) sits exactly at its centre. For example, an
        /// offset of 100 and a pivot X of 20 give a 240-wide bitmap with the pivot at 120. This
        /// method does not dispatch, so it must run on the thread that owns the image.
        /// </summary>
        private static RenderRotatedNeedleOnUIResults RenderRotatedNeedleOnUI(ref System.Windows.Controls.Image image, NeedleElement needle, int angle, int width, int height, Point rp, ref int startX, ref int startY, ref int finishX, ref int finishY)
        {
            image.RenderTransform = new System.Windows.Media.RotateTransform(angle, needle.RotationPoint.X, needle.RotationPoint.Y);
            image.Arrange(new System.Windows.Rect(width, height, needle.Size.Width, needle.Size.Height));
            var saveBitmap = new System.Windows.Media.Imaging.RenderTargetBitmap((width + (int)needle.RotationPoint.X) * 2, (height + (int)needle.RotationPoint.Y) * 2, 96.0, 96.0, System.Windows.Media.PixelFormats.Pbgra32);
            saveBitmap.Render(image);
            return new RenderRotatedNeedleOnUIResults(CropNeedleImage(saveBitmap, ref rp, ref startX, ref startY, ref finishX, ref finishY), rp);
        }

        /// <summary>
        /// Writes a gauge element. A blank SaveName is replaced with one built from a
        /// pre-incremented shared counter; for example, a Count of 3 gives Gauge_4 and leaves Count
        /// at 4. In snapshot mode (images null) the gauge is written with empty image names.
        /// Otherwise both a background and a needle are required.
        /// </summary>
        private static void SaveGauge(XmlWriter writer, GaugeElement gauge, int gaugeCount, Dictionary<string, ImageLink> images, Dictionary<string, ImageLink> needles, List<VciBin> vciBins)
        {
            KeyValuePair<string, ImageLink> background = default;

            if (string.IsNullOrWhiteSpace(gauge.SaveName))
            {
                gauge.SaveName = $"Gauge_{++GaugeElement.Count}";
            }

            if (images != null)
            {
                if (Settings.FileRoutines.Save.GetBackgroundImage(images, gauge, ref background))
                {
                    var foundNeedle = false;
                    // A needle entry matches when both its path and its size equal the gauge
                    // needle's. The gauge properties are written once for each matching entry.
                    foreach (var needle in needles.Where(n => n.Value.Path == gauge.Needle.BackgroundImage && n.Value.Size == gauge.Needle.Size))
                    {
                        foundNeedle = true;
                        SaveGaugeProperties(writer, gauge, background.Key, needle.Key, vciBins, images == null);
                    }

                    if (!foundNeedle)
                    {
                        throw new NotImplementedException("VVBHD.SaveGauge - needle image is not present in needle dictionary");
                    }
                }
                else
                {
                    throw new NotImplementedException("VVBHD.SaveGauge - background image is not present in image dictionary");
                }
            }
            else
            {
                SaveGaugeProperties(writer, gauge, string.Empty, string.Empty, vciBins, images == null);
            }
        }

        /// <summary>
        /// Saves out the gauge properties for a Scene Xml.
        /// </summary>
        /// <param name="writer">Scene Xml Writer.</param>
        /// <param name="gauge">Gauge to save out.</param>
        /// <param name="backgroundImage">Background image path.</param>
        /// <param name="needleImage">Needle image path.</param>
        /// <param name="vciBins">Available Vci bin layouts.</param>
        internal static void SaveGaugeProperties(XmlWriter writer, GaugeElement gauge, string backgroundImage, string needleImage, List<VciBin> vciBins, bool isSnapShot)
        {
            // isSnapShot is passed straight through; the callers here set it to true exactly when
            // no image dictionary exists.
            Settings.FileRoutines.Save.GaugeProperties(writer, gauge, backgroundImage, needleImage, vciBins, isSnapShot, new WpfSaveCallbacks());
        }

        /// <summary>
        /// Writes a g-ball element. In full mode it needs both a background image and a
        /// position-indicator image from the same dictionary, and it throws if either is missing.
        /// </summary>
        private static void SaveGBall(XmlWriter writer, GBallElement gBall, int gBallCount, Dictionary<string, ImageLink> images, List<VciBin> vciBins)
        {
            if (string.IsNullOrWhiteSpace(gBall.SaveName))
            {
                gBall.SaveName = $"GBall_{GBallElement.Count}";
            }

            var isSnapShot = images == null;
            var backgroundImage = string.Empty;
            var positionImage = string.Empty;

            if (!isSnapShot)
            {
                KeyValuePair<string, ImageLink> background = default;
                if (!Settings.FileRoutines.Save.GetBackgroundImage(images, gBall, ref background))
                {
                    throw new NotImplementedException("VVBHD.SaveGBall - background image is not present in image dictionary");
                }

                KeyValuePair<string, ImageLink> indicator = default;
                // The indicator's SaveName is passed as the image name; GetMarkerImage treats it
                // as a file path when such a file exists.
                if (!GetMarkerImage(gBall.PositionIndicator.SaveName, gBall.PositionIndicator.Size, images, ref indicator))
                {
                    throw new NotImplementedException("VVBHD.SaveGBall - position image is not present in image dictionary");
                }
                backgroundImage = background.Key;
                positionImage = indicator.Key;
            }

            Settings.FileRoutines.Save.GBall(writer, gBall, backgroundImage, positionImage, vciBins, isSnapShot, new WpfSaveCallbacks());
        }

        /// <summary>
        /// Picks a marker image from the dictionary and reports whether one was found. If imageName
        /// names an existing file, the first entry with that path and an equal size is chosen.
        /// Otherwise the first entry whose key starts with "RedDot_" and whose size is equal is
        /// chosen. When nothing matches, positionMarker is left unchanged and false is returned.
        /// </summary>
        [SuppressMessage("Maintainability", "S3776:Refactor this method to reduce its Cognitive Complexity from 18 to the 15 allowed.", Justification = "Use Xaml for Scene Appearance")]
        private static bool GetMarkerImage(string imageName, Size size, Dictionary<string, ImageLink> images, ref KeyValuePair<string, ImageLink> positionMarker)
        {
            var foundPositionImage = false;

            if (File.Exists(imageName))
            {
                foreach (var m in images.Where(m => m.Value.Path == imageName && m.Value.Size == size))
                {
                    positionMarker = m;
                    foundPositionImage = true;
                    break;
                }
            }
            else
            {
                foreach (var m in images.Where(m => m.Key.StartsWith("RedDot_") && m.Value.Size == size))
                {
                    positionMarker = m;
                    foundPositionImage = true;
                    break;
                }
            }

            return foundPositionImage;
        }

        /// <summary>
        /// A blank SaveName is filled from the pre-incremented graph counter. The images dictionary
        /// is used only to set the snapshot flag.
        /// </summary>
        private static void SaveGraph(XmlWriter writer, GraphElement graph, int graphCount, Dictionary<string, ImageLink> images, List<VciBin> vciBins)
        {
            if (string.IsNullOrWhiteSpace(graph.SaveName))
            {
                graph.SaveName = $"Graph_{++GraphElement.Count}";
            }

            Settings.FileRoutines.Save.Graph(writer, graph, images == null, vciBins, new WpfSaveCallbacks());
        }

        #region Snapshot snapshot functionality

        /// <summary>
        /// Save a snapshot of current scene settings to scene xml.
        /// </summary>
        private static MemoryStream SaveSceneXmlSnapShot(ISceneSettings sceneSettings, List<VciBin> vciBins, ProductType product)
        {
            // Writes the whole scene into memory: isWebApp is false, element and group are null,
            // and null image and needle dictionaries put every element saver into snapshot mode.
            // No files are written. The writer is disposed before the stream is returned to the
            // caller.
            var memoryStream = new MemoryStream();

            using (var writer = CreateSceneXml(memoryStream, ((About)Application.Current.Resources["About"]).Version, ((About)Application.Current.Resources["About"]).VehicleCanDataBaseVersion, ((About)Application.Current.Resources["About"]).CircuitDataBaseVersion, false, null, null, sceneSettings.GeneralSettings.UnitCfgSectionName, sceneSettings.GeneralSettings.UnitCfgUserName, product))
            {
                // The active view is stored as its integer enum value.
                writer.WriteAttributeString("_activeview", $"{(int)((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView}");
                // With nothing selected, an empty string is written.
                writer.WriteAttributeString("_selectedelement", ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).SelectedElement?.SaveName ?? "");

                SaveGraphics(writer, null, null, null, null, vciBins);

                // Video Mappings
                Settings.FileRoutines.Save.VideoMappings(writer, (SceneCanvas)Application.Current.Resources["SceneCanvas"]);

                CloseSceneXmlTags(writer);
            }
            return memoryStream;
        }

        #endregion

        #region Vbv Functionality

        /// <summary>
        /// Create a .vbv scene xml
        /// </summary>
        private static void SaveSceneXml(string folder, ISceneSettings sceneSettings, Element element, List<WeakReference> group, List<VciBin> vciBins, bool isWebApp, ProductType product = ProductType.HD1)
        {
            // Create Xml.
            var viewProperties = (ViewProperties)Application.Current.Resources["ViewProperties"];
            // The scene XML itself is created on TempSaveFolder, while images, needles and fonts
            // are written to folder. The order matters: images and needles produce the
            // dictionaries that SaveGraphics and SaveLayout then look names up in. A null element
            // and a null group mean that the whole scene is being saved.
            using (var writer = CreateSceneXml(TempSaveFolder, ((About)Application.Current.Resources["About"]).Version, ((About)Application.Current.Resources["About"]).VehicleCanDataBaseVersion, ((About)Application.Current.Resources["About"]).CircuitDataBaseVersion, isWebApp, element, group, sceneSettings.GeneralSettings.UnitCfgSectionName, sceneSettings.GeneralSettings.UnitCfgUserName, product))
            {
                // The busy text is updated before each stage, so the UI shows which kind of file
                // is being written.
                viewProperties.Busy.BusyText = string.Format(Properties.Resources.SavingFile, Properties.Resources.Image);
                SaveImages(writer, folder, element, group, out var images);

                viewProperties.Busy.BusyText = string.Format(Properties.Resources.SavingFile, Properties.Resources.Needle);
                SaveNeedles(writer, folder, element, group, out var needles);

                viewProperties.Busy.BusyText = string.Format(Properties.Resources.SavingFile, Properties.Resources.Font);
                // Only the fonts that the selected element or group needs are saved.
                Settings.FileRoutines.Save.Fonts(writer, folder, RequiredFonts(element, group), sceneSettings.CanSettings, Application.Current.Dispatcher, null);
                SaveGraphics(writer, images, needles, element, @group, vciBins);

                // Video mappings belong to the scene as a whole, so they are written only when
                // neither a single element nor a group was chosen.
                if (element == null && group == null)
                {
                    // Video Mappings
                    Settings.FileRoutines.Save.VideoMappings(writer, (SceneCanvas)Application.Current.Resources["SceneCanvas"]);
                }

                SaveLayout(writer, element, group, images);

                CloseSceneXmlTags(writer);
            }
        }

        /// <summary>
        /// Save images required to Xml.
        /// </summary>
        /// <param name="writer">Scene Xml Writer.</param>
        private static void SaveImages(XmlWriter writer, string folder, Element element, List<WeakReference> group, out Dictionary<string, ImageLink> images)
        {
            // Group members are held as weak references. Collected or non-Element targets are
            // dropped, and a null group gives a null list, which leaves the choice to element.
            var sceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
            var elements = group?.Select(w => w.Target as Element).Where(e => e != null).Cast<ISceneElement>().ToList();
            // The static counters are copied in so that the shared saver can number the names it
            // generates. Whatever values it leaves are copied back below, so later saves, such as
            // SaveGauge's Gauge_{++Count}, continue the same sequence. For example, a GaugeCount
            // of 2 advanced to 3 during image saving stays 3 afterwards.
            var imageLoadSaveParameters = new SceneSaveContext
            {
                BarCount = BarElement.Count,
                CarouselCount = RangeElement.CarouselCount,
                ColourBlockCount = ColourBlockElement.Count,
                GaugeCount = GaugeElement.Count,
                GBallCount = GBallElement.Count,
                GraphCount = GraphElement.Count,
                HeartRateCount = HeartRateElement.Count,
                ImageCount = ImageElement.Count,
                RangeCount = RangeElement.Count,
                ShapeCount = ShapeElement.Count,
                TextCount = TextElement.Count,
                TrackCount = TrackElement.Count,
            };
            Settings.FileRoutines.Save.SceneImages(writer, sceneCanvas, folder, element, elements, new WpfSaveCallbacks(), imageLoadSaveParameters, out images);

            BarElement.Count = imageLoadSaveParameters.BarCount;
            RangeElement.CarouselCount = imageLoadSaveParameters.CarouselCount;
            ColourBlockElement.Count = imageLoadSaveParameters.ColourBlockCount;
            GaugeElement.Count = imageLoadSaveParameters.GaugeCount;
            GBallElement.Count = imageLoadSaveParameters.GBallCount;
            GraphElement.Count = imageLoadSaveParameters.GraphCount;
            HeartRateElement.Count = imageLoadSaveParameters.HeartRateCount;
            ImageElement.Count = imageLoadSaveParameters.ImageCount;
            RangeElement.Count = imageLoadSaveParameters.RangeCount;
            ShapeElement.Count = imageLoadSaveParameters.ShapeCount;
            TextElement.Count = imageLoadSaveParameters.TextCount;
            TrackElement.Count = imageLoadSaveParameters.TrackCount;
        }

        /// <summary>
        /// Save needles required to Xml
        /// </summary>
        /// <param name="writer">Scene Xml Writer.</param>
        private static void SaveNeedles(XmlWriter writer, string folder, Element element, List<WeakReference> group, out Dictionary<string, ImageLink> needles)
        {
            // The group is filtered the same way as in SaveImages. Needle saving takes no
            // counters, and its dictionary is what SaveGauge later matches on path and size.
            var sceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
            var elements = group?.Select(w => w.Target as Element).Where(e => e != null).Cast<ISceneElement>().ToList();
            Settings.FileRoutines.Save.SceneNeedles(writer, sceneCanvas, folder, element, elements, new WpfSaveCallbacks(), out needles);
        }
        #endregion
    }
}
