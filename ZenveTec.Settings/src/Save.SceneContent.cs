/*
 * Writes a scene's image list and content sections to XML and renders the PNG files those entries
 * point to into an "images" folder. SceneImages is the main path: it creates the folder and opens
 * the images element. It adds the picture-in-picture border through PiPBorderImage and, if
 * present, the camera 2 background. It then gives each element a save name from the counters in
 * the SceneSaveContext and writes its image, mostly through SaveBackgroundImage.
 * SaveBackgroundImage uses GetUniqueBackgroundImage so that red-dot and heart-rate backgrounds of
 * the same size share one file. Every image is recorded in the images dictionary, keyed by name,
 * and element SaveName values are changed during the save. SceneContent instead writes back the
 * sections that were loaded with the scene.
 */
using Racelogic.Core;
using Racelogic.MathsChannel;
using Racelogic.WPF.Controls;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;

using ZenveTec.Settings;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        /// <summary>
        /// Contains helper methods to save the scene content to a file.
        /// </summary>
        public static partial class Save
        {
            /// <summary>
            /// Returns the size of the border image it wrote, or null when it wrote nothing. That
            /// happens when neither camera is visible, or when the mode is picture-in-picture and
            /// camera 2 is hidden. When a size is returned, one image element has been written and
            /// a PNG of that size has been saved as imageFolder/pipBorderImageName.png.
            /// </summary>
            public static Size? PiPBorderImage(XmlWriter writer, string imageFolder, Size canvasSize, PictureInPictureProperties pipProperties, string pipBorderImageName)
            {
                Size? pipBorderSize = null;

                bool isCamera1Visible = pipProperties.IsCameraVisible(1);
                bool isCamera2Visible = pipProperties.IsCameraVisible(2);

                if (isCamera1Visible || isCamera2Visible)
                {
                    bool isCroppedToCamera2 = false;

                    // In picture-in-picture mode only camera 2 gets a border image. If camera 2 is hidden the
                    // size stays null and nothing is written, even when camera 1 is visible.
                    if (pipProperties.CameraMode == CameraModeType.PictureInPicture)
                    {
                        if (isCamera2Visible)
                        {
                            // If camera 2's element sits closer to the left or top edge than one
                            // border thickness, the border on that side is dropped from the image
                            // size. For example, with BorderThickness 4, Location.X 2 and
                            // CameraWidth 320, xOffset is 4 and the width is 320 + 8 - 4 = 324.
                            // With Location.X 10, xOffset is 0 and the width is 328.
                            int xOffset = pipProperties.PictureInPictureElements[1].Location.X < pipProperties.BorderThickness ? pipProperties.BorderThickness : 0;
                            int yOffset = pipProperties.PictureInPictureElements[1].Location.Y < pipProperties.BorderThickness ? pipProperties.BorderThickness : 0;

                            pipBorderSize = new Size(pipProperties.PictureInPictureElements[1].CameraWidth + 2 * pipProperties.BorderThickness - xOffset, pipProperties.PictureInPictureElements[1].CameraHeight + 2 * pipProperties.BorderThickness - yOffset);
                            // Marks that the image covers only camera 2's bordered area, so the
                            // lines are drawn in that image's own coordinates and camera 1's
                            // border is left out.
                            isCroppedToCamera2 = true;
                        }
                    }
                    else
                    {
                        // In any other camera mode the border image spans the whole canvas, and
                        // each border is drawn at its canvas position.
                        pipBorderSize = canvasSize;
                    }

                    if (pipBorderSize.HasValue)
                    {
                        writer.WriteStartElement("image");
                        writer.WriteAttributeString("name", pipBorderImageName);
                        // The relative path "images/" matches the subfolder that SceneImages
                        // passes in as imageFolder, so the XML entry points at the PNG that
                        // SavePiPImage writes.
                        writer.WriteAttributeString("path", "images/" + pipBorderImageName + ".png");
                        writer.WriteEndElement();

                        DrawingVisual drawingVisual = new DrawingVisual();

                        using (DrawingContext dc = drawingVisual.RenderOpen())
                        {
                            // Camera 1's border is drawn only when the image is not cropped to
                            // camera 2, because a cropped image has no room for it.
                            if (!isCroppedToCamera2 & isCamera1Visible)
                            {
                                GetPipBorder(dc, pipProperties.PictureInPictureElements[0], canvasSize, pipProperties.BorderThickness, pipProperties.BorderColour);
                            }

                            if (isCamera2Visible)
                            {
                                GetPipBorder(dc, pipProperties.PictureInPictureElements[1], canvasSize, pipProperties.BorderThickness, pipProperties.BorderColour, isCroppedToCamera2);
                            }
                        }

                        SavePiPImage(drawingVisual, pipBorderSize.Value, imageFolder, pipBorderImageName);
                    }
                }

                return pipBorderSize;
            }

            private static void SavePiPImage(DrawingVisual dv, Size requiredSize, string imageFolder, string imageName)
            {
                // The bitmap is 96 DPI, so one drawing unit equals one pixel. The size is cut to
                // whole pixels, so a width of 324.7 gives a 324-pixel bitmap.
                RenderTargetBitmap bmp = new RenderTargetBitmap((int)requiredSize.Width, (int)requiredSize.Height, 96d, 96d, PixelFormats.Pbgra32);
                bmp.Render(dv);

                PngBitmapEncoder pngImage = new PngBitmapEncoder();
                BitmapFrame frame = BitmapFrame.Create(bmp);
                pngImage.Frames.Add(frame);

                // File.Create overwrites any existing file of the same name, so saving again
                // replaces the earlier image.
                using (FileStream file = File.Create(Path.Combine(imageFolder, imageName + ".png")))
                {
                    pngImage.Save(file);
                }

            }

            /// <summary>
            /// Draws up to four border edges of one picture-in-picture element onto the given
            /// context. The endpoints come from Helper, relative to the element's location. Without
            /// crop they are shifted by pip.Location into canvas coordinates. With crop they are
            /// shifted by borderThickness, because the cropped image starts one thickness above and
            /// left of the element.
            /// </summary>
            private static void GetPipBorder(DrawingContext dc, IPictureInPicture pip, Size canvasSize, int borderThickness, Color borderColour, bool crop = false)
            {
                // A WPF pen stroke is centred on its line, so a width of twice the thickness
                // reaches borderThickness on each side of the edge line.
                Pen borderPen = new Pen(new SolidColorBrush(borderColour), borderThickness * 2);

                // GetHorizontalBorder returns the top and bottom edge endpoints and
                // GetVerticalBorder below the left and right ones.
                Helper.GetHorizontalBorder(pip, canvasSize, borderThickness, out Point? topLeftHorizontal, out Point? topRightHorizontal, out Point? bottomLeftHorizontal, out Point? bottomRightHorizontal);

                // An edge is drawn only when both of its endpoints came back with a value. A null
                // endpoint leaves that edge out of the image.
                if (topLeftHorizontal.HasValue && topRightHorizontal.HasValue)
                {
                    if (crop)
                    {
                        // Crop mode moves each point by borderThickness on both axes. For example,
                        // a Helper point (0, 0) lands at (4, 4) with thickness 4.
                        dc.DrawLine(borderPen, new Point(topLeftHorizontal.Value.X + borderThickness, topLeftHorizontal.Value.Y + borderThickness), new Point(topRightHorizontal.Value.X + borderThickness, topRightHorizontal.Value.Y + borderThickness));
                    }
                    else
                    {
                        dc.DrawLine(borderPen, new Point(topLeftHorizontal.Value.X + pip.Location.X, topLeftHorizontal.Value.Y + pip.Location.Y), new Point(topRightHorizontal.Value.X + pip.Location.X, topRightHorizontal.Value.Y + pip.Location.Y));
                    }
                }

                if (bottomLeftHorizontal.HasValue && bottomRightHorizontal.HasValue)
                {
                    if (crop)
                    {
                        dc.DrawLine(borderPen, new Point(bottomLeftHorizontal.Value.X + borderThickness, bottomLeftHorizontal.Value.Y + borderThickness), new Point(bottomRightHorizontal.Value.X + borderThickness, bottomRightHorizontal.Value.Y + borderThickness));
                    }
                    else
                    {
                        dc.DrawLine(borderPen, new Point(bottomLeftHorizontal.Value.X + pip.Location.X, bottomLeftHorizontal.Value.Y + pip.Location.Y), new Point(bottomRightHorizontal.Value.X + pip.Location.X, bottomRightHorizontal.Value.Y + pip.Location.Y));
                    }
                }

                // These out parameters come in a different order from the horizontal call:
                // top-left, bottom-left, top-right, bottom-right.
                Helper.GetVerticalBorder(pip, canvasSize, borderThickness, out Point? topLeftVertical, out Point? bottomLeftVertical, out Point? topRightVertical, out Point? bottomRightVertical);

                if (topLeftVertical.HasValue && bottomLeftVertical.HasValue)
                {
                    if (crop)
                    {
                        dc.DrawLine(borderPen, new Point(topLeftVertical.Value.X + borderThickness, topLeftVertical.Value.Y + borderThickness), new Point(bottomLeftVertical.Value.X + borderThickness, bottomLeftVertical.Value.Y + borderThickness));
                    }
                    else
                    {
                        dc.DrawLine(borderPen, new Point(topLeftVertical.Value.X + pip.Location.X, topLeftVertical.Value.Y + pip.Location.Y), new Point(bottomLeftVertical.Value.X + pip.Location.X, bottomLeftVertical.Value.Y + pip.Location.Y));
                    }
                }

                if (topRightVertical.HasValue && bottomRightVertical.HasValue)
                {
                    if (crop)
                    {
                        dc.DrawLine(borderPen, new Point(topRightVertical.Value.X + borderThickness, topRightVertical.Value.Y + borderThickness), new Point(bottomRightVertical.Value.X + borderThickness, bottomRightVertical.Value.Y + borderThickness));
                    }
                    else
                    {
                        dc.DrawLine(borderPen, new Point(topRightVertical.Value.X + pip.Location.X, topRightVertical.Value.Y + pip.Location.Y), new Point(bottomRightVertical.Value.X + pip.Location.X, bottomRightVertical.Value.Y + pip.Location.Y));
                    }
                }
            }

            /// <summary>
            /// Writes the loaded scene sections back out in a fixed order: images, needles, fonts,
            /// graphics, video mappings, layouts. Missing images become an empty images element,
            /// and missing needles or fonts are left out. Missing layouts are replaced by
            /// DefaultLayout.
            /// </summary>
            public static void SceneContent(XmlWriter writer, ISceneSettings sceneSettings, Action<XmlWriter> writeMapElement)
            {
                SceneElementSections loadedSceneElements = sceneSettings.LoadedSceneElements;

                if (loadedSceneElements.Images != null)
                {
                    loadedSceneElements.Images.WriteTo(writer);
                }
                else
                {
                    writer.WriteStartElement("images");
                    writer.WriteEndElement();
                }

                if (loadedSceneElements.Needles != null)
                {
                    loadedSceneElements.Needles.WriteTo(writer);
                }

                if (loadedSceneElements.Fonts != null)
                {
                    loadedSceneElements.Fonts.WriteTo(writer);
                }

                writer.WriteStartElement("graphics");

                // GraphicsElements is enumerated and counted without a null check, so it must be
                // non-null even when it is empty.
                foreach (XElement xElement in loadedSceneElements.GraphicsElements)
                {
                    xElement.WriteTo(writer);
                }

                // The map callback writes into the graphics element only when no graphics were
                // loaded. A null callback leaves the graphics element empty.
                if (loadedSceneElements.GraphicsElements.Count == 0 && writeMapElement != null)
                {
                    writeMapElement(writer);
                }

                writer.WriteEndElement(); //graphics

                // The video mappings are written after graphics closes and before the layouts,
                // keeping this order in the output.
                VideoMappings(writer, sceneSettings);

                if (loadedSceneElements.Layouts != null)
                {
                    loadedSceneElements.Layouts.WriteTo(writer);
                }
                else
                {
                    DefaultLayout(writer, sceneSettings);
                }
            }

            /// <summary>
            /// The element and group arguments act as filters; when both are null, every available
            /// element is saved. The counters in context are read and increased here, so names stay
            /// unique across calls that share one context. The out dictionary maps each written
            /// image name to its ImageLink. Any name added twice makes Dictionary.Add throw, so
            /// save names must be unique across the scene.
            /// </summary>
            public static void SceneImages(XmlWriter writer, ISceneSettings sceneSettings, string folder, ISceneElement element, IReadOnlyList<ISceneElement> group, ISaveCallbacks callbacks, SceneSaveContext context, out Dictionary<string, ImageLink> images)
            {
                string imageFolder = Path.Combine(folder, "images");

                // The images subfolder is created on demand, so every later file write in this
                // method has a folder to write into.
                if (!Directory.Exists(imageFolder))
                {
                    Directory.CreateDirectory(imageFolder);
                }

                writer.WriteStartElement("images");
                images = new Dictionary<string, ImageLink>();
                // One counter numbers both g-ball and track markers, so xyMarker_N names do not
                // clash within this call. It is stepped back when a marker write is reported as
                // not done.
                int trackIndex = 0;

                PictureInPictureProperties pipProperties = sceneSettings.PictureInPictureSettings;

                // The border entry is written first, so it leads the images element. Its size is
                // also reused below for the camera 2 background.
                Size? pipBorderSize = PiPBorderImage(writer, imageFolder, sceneSettings.CanvasSize, pipProperties, Helper.PiPBorderImageName);

                if (pipBorderSize.HasValue)
                {
                    images.Add(Helper.PiPBorderImageName, new ImageLink(Helper.PiPBorderImageName, pipBorderSize.Value));
                }

                // A background image applies only to the camera 2 element, and only in
                // picture-in-picture mode with EnableCamera2 set. The element is picked out as a
                // PiP-type element with Index 2.
                if (pipProperties.CameraMode == CameraModeType.PictureInPicture && pipProperties.EnableCamera2)
                {
                    foreach (IPictureInPicture pip in sceneSettings.AvailableElements.Where((e) => e.ElementType == ElementType.PiP).OfType<IPictureInPicture>().Where((p) => p.Index == 2))
                    {
                        if (File.Exists(pip.PiPBackgroundImage))
                        {
                            // The background is sized to match the border image when one was made,
                            // otherwise to the camera's own size. With more than one matching
                            // element whose file exists, the second Add would throw on the
                            // repeated name.
                            Size backgroundSize = pipBorderSize ?? new Size(pip.CameraWidth, pip.CameraHeight);
                            PiPBackgroundImage(writer, imageFolder, pip.PiPBackgroundImage, Helper.PiPBackgroundImageName, backgroundSize);
                            images.Add(Helper.PiPBackgroundImageName, new ImageLink(Helper.PiPBackgroundImageName, backgroundSize));
                        }
                    }
                }

                // Save the background images and images
                foreach (ISceneElement element2 in sceneSettings.AvailableElements)
                {
                    // With a group, elements outside it are skipped. With a single element,
                    // everything else is skipped. If both are given, both filters apply.
                    if (group != null && !group.Contains(element2))
                    {
                        continue;
                    }

                    if (element != null && element2 != element)
                    {
                        continue;
                    }

                    // Type patterns are tried in order and the first match wins. An element
                    // implementing more than one of these interfaces is handled by the earliest
                    // case.
                    switch (element2)
                    {
                        case IGaugeElement gaugeElement:
                            if (string.IsNullOrWhiteSpace(gaugeElement.SaveName))
                            {
                                // The prefix increment means the first unnamed gauge, with
                                // GaugeCount 0, becomes Gauge_1 and leaves the count at 1.
                                gaugeElement.SaveName = $"Gauge_{++context.GaugeCount}";
                            }

                            SaveBackgroundImage(writer, gaugeElement, imageFolder, gaugeElement.SaveName, ref images, callbacks);

                            break;
                        case IGBallElement gBallElement:
                            if (string.IsNullOrWhiteSpace(gBallElement.SaveName))
                            {
                                gBallElement.SaveName = $"GBall{++context.GBallCount}";
                            }

                            SaveBackgroundImage(writer, gBallElement, imageFolder, gBallElement.SaveName, ref images, callbacks);
                            // The indicator's name is always replaced with a fresh marker name,
                            // whatever it held before.
                            gBallElement.PositionIndicator.SaveName = $"xyMarker_{++trackIndex}";

                            if (gBallElement.PositionIndicator.UserImage)
                            {
                                // When a new image is written, the indicator's SaveName becomes
                                // its BackgroundImage value. Otherwise the marker number is handed
                                // back so the next marker reuses it.
                                if (SaveBackgroundImage(writer, gBallElement.PositionIndicator, imageFolder, gBallElement.PositionIndicator.SaveName, ref images, callbacks))
                                {
                                    gBallElement.PositionIndicator.SaveName = gBallElement.PositionIndicator.BackgroundImage;
                                }
                                else
                                {
                                    trackIndex--;
                                }
                            }
                            else
                            {
                                string markerPath = Path.Combine(imageFolder, gBallElement.PositionIndicator.SaveName + ".png");

                                // The marker is rendered through DispatchToUiThread, unlike the
                                // shape and text renders below.
                                callbacks.DispatchToUiThread(() =>
                                {
                                    callbacks.RenderElementImage(gBallElement.PositionIndicator, markerPath);
                                });

                                // This entry stores the full file path as its link, while most
                                // other entries store the image name.
                                images.Add(gBallElement.PositionIndicator.SaveName, new ImageLink(markerPath, gBallElement.PositionIndicator.Size));

                                writer.WriteStartElement("image");
                                writer.WriteAttributeString("name", gBallElement.PositionIndicator.SaveName);
                                writer.WriteAttributeString("path", "images/" + gBallElement.PositionIndicator.SaveName + ".png");
                                writer.WriteEndElement();

                                // SaveName is replaced by the full path only after the XML entry
                                // has used the short name.
                                gBallElement.PositionIndicator.SaveName = markerPath;
                            }

                            break;
                        case IBarElement barElement:
                            if (string.IsNullOrWhiteSpace(barElement.SaveName))
                            {
                                barElement.SaveName = $"Multibar_{++context.BarCount}";
                            }

                            SaveBackgroundImage(writer, barElement, imageFolder, barElement.SaveName, ref images, callbacks);
                            break;
                        case IHeartRateElement heartRateElement:
                            if (string.IsNullOrWhiteSpace(heartRateElement.SaveName))
                            {
                                heartRateElement.SaveName = $"HeartRate_{++context.HeartRateCount}";
                            }

                            SaveBackgroundImage(writer, heartRateElement, imageFolder, heartRateElement.SaveName, ref images, callbacks);
                            break;
                        case IShapeElement shapeElement:
                            if (string.IsNullOrWhiteSpace(shapeElement.SaveName))
                            {
                                shapeElement.SaveName = $"Shape_{++context.ShapeCount}";
                            }

                            // Shapes and text are always rendered as their own images, without a
                            // shared background lookup.
                            images.Add(shapeElement.SaveName, new ImageLink(shapeElement.SaveName, shapeElement.Size));

                            callbacks.RenderShapeImage(shapeElement, Path.Combine(imageFolder, shapeElement.SaveName + ".png"));

                            writer.WriteStartElement("image");
                            writer.WriteAttributeString("name", shapeElement.SaveName);
                            writer.WriteAttributeString("path", "images/" + shapeElement.SaveName + ".png");
                            writer.WriteEndElement();
                            break;
                        case IRangeElement rangeElement:
                            if (string.IsNullOrWhiteSpace(rangeElement.SaveName))
                            {
                                // Every range element that is not of type Range is named as a
                                // carousel, each kind with its own counter.
                                rangeElement.SaveName = rangeElement.ElementType == ElementType.Range ? $"Range_{++context.RangeCount}" : $"Carousel_{++context.CarouselCount}";
                            }

                            // Child images are saved only when a new background image was written
                            // for this element.
                            if (SaveBackgroundImage(writer, rangeElement, imageFolder, rangeElement.SaveName, ref images, callbacks))
                            {
                                callbacks.SaveRangeChildImages(writer, rangeElement, imageFolder, images);
                            }

                            break;
                        case ITextElement textElement:
                            // Text bound to a parameter source gets no save name and no image
                            // here.
                            if (textElement.Parameter.ParameterSource != ParameterSourceType.None)
                            {
                                break;
                            }

                            if (string.IsNullOrWhiteSpace(textElement.SaveName))
                            {
                                textElement.SaveName = $"Text_{++context.TextCount}";
                            }

                            images.Add(textElement.SaveName, new ImageLink(textElement.SaveName, textElement.Size));

                            callbacks.RenderTextAsImage(textElement, Path.Combine(imageFolder, textElement.SaveName + ".png"));

                            writer.WriteStartElement("image");
                            writer.WriteAttributeString("name", textElement.SaveName);
                            writer.WriteAttributeString("path", "images/" + textElement.SaveName + ".png");
                            writer.WriteEndElement();
                            break;
                        case ITrackElement trackElement:
                            if (string.IsNullOrWhiteSpace(trackElement.SaveName))
                            {
                                // The name is assigned before the ShowTrack check, so TrackCount
                                // grows even when the track is then skipped.
                                trackElement.SaveName = $"Map_{++context.TrackCount}";
                            }

                            if (!sceneSettings.LapTimingSettings.ShowTrack)
                            {
                                // Inside the switch, continue moves on to the next element, so a
                                // hidden track writes no image and no marker.
                                continue;
                            }

                            SaveBackgroundImage(writer, trackElement, imageFolder, trackElement.SaveName, ref images, callbacks);

                            trackElement.PositionIndicatorSaveName = $"xyMarker_{++trackIndex}";

                            string trackMarkerPath = Path.Combine(imageFolder, trackElement.PositionIndicatorSaveName + ".png");
                            ISceneElement trackMarker = null;

                            // trackMarker is read after this call, so the dispatch must have run
                            // the lambda by then; otherwise null reaches SaveBackgroundImage.
                            callbacks.DispatchToUiThread(() =>
                            {
                                trackMarker = callbacks.CreateTrackMarker(trackElement);
                                callbacks.RenderElementImage(trackMarker, trackMarkerPath);
                            });

                            if (trackElement.UserDefinedPositionImage)
                            {
                                // The marker's image is sized by PositionIndicatorImageSize rather
                                // than the marker element's own Size.
                                if (!SaveBackgroundImage(writer, trackMarker, imageFolder, trackElement.PositionIndicatorSaveName, ref images, callbacks, trackElement.PositionIndicatorImageSize))
                                {
                                    trackIndex--;
                                }

                                // The user image path replaces the marker name whether or not a
                                // new image was written.
                                trackElement.PositionIndicatorSaveName = trackElement.PositionIndicatorImage;
                            }
                            else
                            {
                                // Like the g-ball default marker, the link holds the full path and
                                // the XML entry holds the short name.
                                images.Add(trackElement.PositionIndicatorSaveName, new ImageLink(trackMarkerPath, trackElement.PositionIndicatorImageSize));

                                writer.WriteStartElement("image");
                                writer.WriteAttributeString("name", trackElement.PositionIndicatorSaveName);
                                writer.WriteAttributeString("path", "images/" + trackElement.PositionIndicatorSaveName + ".png");
                                writer.WriteEndElement();

                                trackElement.PositionIndicatorSaveName = trackMarkerPath;
                            }

                            break;
                        case IColourBlockElement colourBlockElement:
                            if (string.IsNullOrWhiteSpace(colourBlockElement.SaveName))
                            {
                                colourBlockElement.SaveName = $"HeatBlock_{++context.ColourBlockCount}";
                            }

                            SaveBackgroundImage(writer, colourBlockElement, imageFolder, colourBlockElement.SaveName, ref images, callbacks);
                            break;
                        default:
                            switch (element2.ElementType)
                            {
                                // PiP elements need nothing here because their border and
                                // background were handled before this loop.
                                case ElementType.PiP:
                                    // do nothing
                                    break;
                                case ElementType.Image:
                                    if (string.IsNullOrWhiteSpace(element2.SaveName))
                                    {
                                        element2.SaveName = $"Image_{++context.ImageCount}";
                                    }

                                    SaveBackgroundImage(writer, element2, imageFolder, element2.SaveName, ref images, callbacks);
                                    break;
                                // Graphs get a save name but no image file.
                                case ElementType.Graph:
                                    if (string.IsNullOrWhiteSpace(element2.SaveName))
                                    {
                                        element2.SaveName = $"Graph_{++context.GraphCount}";
                                    }

                                    break;
                                default:
                                    // Any element type without a case here stops the save with an
                                    // exception, so a new ElementType needs its own branch.
                                    throw new NotImplementedException("Save.SceneImages - element not handled");
                            }

                            break;
                    }
                }

                writer.WriteEndElement(); //images
            }

            /// <summary>
            /// Returns true when it rendered a new PNG and wrote an image element. It returns false
            /// when a shared background of the same size already exists, in which case nothing is
            /// written. imageSize overrides the element's Size for lookup and recording.
            /// </summary>
            private static bool SaveBackgroundImage(XmlWriter writer, ISceneElement element, string imageFolder, string imageName, ref Dictionary<string, ImageLink> images, ISaveCallbacks callbacks, Size? imageSize = null)
            {
                bool isCarousel = element.ElementType == ElementType.Carousel;
                bool exists;

                if (!element.IsBackgroundTransparent || isCarousel)
                {
                    // A carousel always takes this path, using CarouselBackgroundImage even if its
                    // background is transparent. The cast needs every carousel to be an
                    // IRangeElement.
                    exists = GetUniqueBackgroundImage(isCarousel ? ((IRangeElement)element).CarouselBackgroundImage : element.BackgroundImage, imageSize ?? element.Size, ref imageName, ref images);
                }
                else
                {
                    exists = false;
                    // A transparent background cannot be shared, so it is recorded under the given
                    // name and rendered as its own image.
                    images.Add(imageName, new ImageLink(imageName, imageSize ?? element.Size));
                }

                if (!exists)
                {
                    // imageName may have been replaced by GetUniqueBackgroundImage with a shared
                    // name such as RedDot_2, and that name is used for both the file and the XML
                    // entry.
                    callbacks.RenderElementImage(element, Path.Combine(imageFolder, imageName + ".png"));

                    writer.WriteStartElement("image");
                    writer.WriteAttributeString("name", imageName);
                    writer.WriteAttributeString("path", "images/" + imageName + ".png");
                    writer.WriteEndElement();
                }

                return !exists;
            }

            /// <summary>
            /// Returns true when an image with the same shared background and size is already
            /// listed, so no new image is needed. Otherwise it adds an entry and may rename
            /// imageName. Only "RedDot" and "heartrate" are shared. Any other value is recorded
            /// under the caller's name, and Add throws if that name is already used.
            /// </summary>
            private static bool GetUniqueBackgroundImage(string backgroundImage, Size size, ref string imageName, ref Dictionary<string, ImageLink> images)
            {
                bool exists = false;

                switch (backgroundImage)
                {
                    case "RedDot":
                        int index = 1;

                        // Worked example: if RedDot_1 is 20x20 and RedDot_2 is 30x30, a 30x30
                        // request moves index to 2 and then to 3 before it matches, so nothing is
                        // added. A 40x40 request finds no match and leaves index at 3, giving
                        // RedDot_3.
                        foreach (KeyValuePair<string, ImageLink> image in images.Where((i) => i.Key.StartsWith("RedDot_")))
                        {
                            index++;

                            if (image.Value.Size == size)
                            {
                                exists = true;
                                break;
                            }
                        }

                        if (!exists)
                        {
                            imageName = $"RedDot_{index}";
                            // The link's source is the fixed file "red dot.png" and not the new
                            // name, so every size maps back to the same picture.
                            images.Add(imageName, new ImageLink("red dot.png", size));
                        }

                        break;
                    case "heartrate":
                        int index2 = 1;

                        // The prefix differs from heart rate element save names, so only shared
                        // heart rate backgrounds count toward the index and can match by size.
                        foreach (KeyValuePair<string, ImageLink> image in images.Where((i) => i.Key.StartsWith("HeartRateBackground_")))
                        {
                            index2++;

                            if (image.Value.Size == size)
                            {
                                exists = true;
                                break;
                            }
                        }

                        if (!exists)
                        {
                            imageName = $"HeartRateBackground_{index2}";
                            // As with the red dot, each new size gets the next
                            // HeartRateBackground_N name, linked to the fixed "heartrate.png"
                            // source.
                            images.Add(imageName, new ImageLink("heartrate.png", size));
                        }

                        break;
                    default:
                        // The link records the element's own background image as the source, under
                        // the caller's name.
                        images.Add(imageName, new ImageLink(backgroundImage, size));
                        break;
                }

                return exists;
            }
        }
    }
}
