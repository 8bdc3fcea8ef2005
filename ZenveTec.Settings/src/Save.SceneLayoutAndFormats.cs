/*
 * Writes parts of a scene file through an XmlWriter and builds printf-style format strings, each
 * paired with a format-function name, for text fields. SceneLayout writes one layouts/layout
 * block: first the picture-in-picture border and background graphics, then a graphic or camera
 * video_map for each selected element. A single z-order counter runs through the graphics in that
 * order. Positions can be made relative to a group origin that GetOriginAndSize finds.
 * SceneNeedles merges gauge needles that share an image and size, writes a needles section, and
 * has callbacks render the needle images. Most of the format helpers either call
 * GetDefaultFormatString or set fixed strings per enum value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Xml;
using Racelogic.FileRoutines;
using Racelogic.Utilities;

namespace ZenveTec.Settings
{
	public static partial class FileRoutines
	{
		public static partial class Save
		{
			/// <summary>
			/// The element and group arguments filter what is written. With a group, only its
			/// members are written, placed relative to the group's top-left corner. With an
			/// element, only that element is written, at (0,0). If both are given, the element must
			/// also be in the group or nothing is written for it.
			/// </summary>
			public static void SceneLayout(XmlWriter writer, ISceneSettings sceneSettings, ISceneElement element, IReadOnlyList<ISceneElement> group, Dictionary<string, ImageLink> images)
			{
				writer.WriteStartElement("layouts");
				writer.WriteStartElement("layout");
				writer.WriteAttributeString("name", "Layout_1");
				// Writes the canvas size with a space after the comma, for example a 1920 by 1080
				// canvas gives "(1920, 1080)". The screen_pos values below have no space.
				writer.WriteAttributeString("format", $"({sceneSettings.CanvasSize.Width}, {sceneSettings.CanvasSize.Height})");

				Point origin = new(0, 0);
				int zOrder = 0;
				if (group is not null)
				{
					// The origin is the smallest X and smallest Y over the group members, and the
					// size output is discarded. If no available element is in the group, the
					// origin stays at int.MaxValue.
					GetOriginAndSize(sceneSettings.AvailableElements, group, out origin, out var _);
				}
				PictureInPictureProperties pictureSettings = sceneSettings.PictureInPictureSettings;
				var pipLocation = new Point(0, 0);

				// The break at the end means this body runs at most once. It acts as a test for
				// whether images holds the PiP border key, and writes one border graphic if it
				// does.
				foreach (var _ in from i in images where string.Equals(i.Key, Helper.PiPBorderImageName) select new { })
				{
					writer.WriteStartElement("graphic");
					writer.WriteAttributeString("name", Helper.PiPBorderImageName);
					if (pictureSettings.CameraMode == CameraModeType.PictureInPicture && pictureSettings.EnableCamera2)
					{
						foreach (var i in from e in sceneSettings.AvailableElements where e.ElementType == ElementType.PiP select e as IPictureInPicture into p where p is not null
										  where p.Index == 2 select p)
						{
							// Moves the camera 2 PiP position up and left by the border thickness
							// so the border surrounds the video, clamped at 0. For example,
							// location (100,50) with thickness 4 gives (96,46). If no PiP with
							// index 2 exists, no screen_pos attribute is written.
							double xLocation = Math.Max(i.Location.X - pictureSettings.BorderThickness, 0);
							double yLocation = Math.Max(i.Location.Y - pictureSettings.BorderThickness, 0);
							// Kept so the background graphic below can reuse the same position. If
							// no border image is present, this stays at (0,0).
							pipLocation = new Point(xLocation, yLocation);
							writer.WriteAttributeString("screen_pos", $"({pipLocation.X:0},{pipLocation.Y:0})");
						}
					}
					else
					{
						writer.WriteAttributeString("screen_pos", "(0,0)");
					}

					// Post-increment, so the first graphic written gets z-order 0 and each later
					// graphic gets the next number.
					writer.WriteAttributeString("zorder", (zOrder++).ToString());
					writer.WriteEndElement();
					break;
				}

				// The background graphic is written only in PictureInPicture mode with camera 2
				// enabled, and only if the image file exists on disk at save time.
				if (pictureSettings.CameraMode == CameraModeType.PictureInPicture && pictureSettings.EnableCamera2)
				{
					foreach (var p in from e in sceneSettings.AvailableElements where e.ElementType == ElementType.PiP select e as IPictureInPicture into p where p is not null
									  where p.Index == 2 select p)
					{
						if (File.Exists(p.PiPBackgroundImage))
						{
							writer.WriteStartElement("graphic");
							writer.WriteAttributeString("name", Helper.PiPBackgroundImageName);
							writer.WriteAttributeString("screen_pos", $"({pipLocation.X:0},{pipLocation.Y:0})");
							writer.WriteAttributeString("zorder", (zOrder++).ToString());
							writer.WriteEndElement();
						}
					}
				}

				foreach (var element2 in sceneSettings.AvailableElements)
				{
					// With no group and no element, every available element passes both filters.
					if (group is not null && !group.Contains(element2))
					{
						continue;
					}

					if (element is not null && element2 != element)
					{
						continue;
					}

					if (element2.ElementType != ElementType.PiP)
					{
						writer.WriteStartElement("graphic");
						writer.WriteAttributeString("name", element2.SaveName);
						if (element is not null)
						{
							writer.WriteAttributeString("screen_pos", $"(0,0)");
						}
						else
						{
							// Relative to the group origin, or absolute when there is no group,
							// and truncated to int. For example, location (350.7,120) with origin
							// (300,100) gives (50,20).
							writer.WriteAttributeString("screen_pos", $"({(int)(element2.Location.X - origin.X)},{(int)(element2.Location.Y - origin.Y)})");
						}

						writer.WriteAttributeString("zorder", (zOrder++).ToString());
						writer.WriteEndElement();
					}
					else
					{
						var cameraElement = element2 as IPictureInPicture;

						// Handle cameras
						if (cameraElement is null || (!pictureSettings.IsCameraVisible(cameraElement.Index) && (cameraElement.Index != 1 || pictureSettings.CameraMode != CameraModeType.PictureInPicture)))
						{
							continue;
						}

						writer.WriteStartElement("video_map");
						writer.WriteAttributeString("name", $"Cam{cameraElement.Index}");
						writer.WriteEndElement();
					}
				}

				// Closes layout, then layouts.
				writer.WriteEndElement();
				writer.WriteEndElement();
			}

			/// <summary>
			/// Uses two passes because the extent needs the final origin. For example, elements at
			/// (10,20) size 100x50 and at (60,5) size 30x30 give origin (10,5). The width is
			/// max(10-10+100, 60-10+30) = 100 and the height is max(20-5+50, 5-5+30) = 65.
			/// </summary>
			private static void GetOriginAndSize(IReadOnlyList<ISceneElement> availableElements, IReadOnlyList<ISceneElement> group, out Point origin, out Size maxSize)
			{
				// Starts at int.MaxValue so the first member always lowers it.
				origin = new Point(int.MaxValue, int.MaxValue);
				maxSize = new Size(0, 0);

				foreach (ISceneElement element in availableElements.Where(e => group.Contains(e)))
				{
					if (element.Location.X < origin.X)
					{
						origin.X = element.Location.X;
					}

					if (element.Location.Y < origin.Y)
					{
						origin.Y = element.Location.Y;
					}
				}

				foreach (ISceneElement element in availableElements.Where(e => group.Contains(e)))
				{
					double x = element.Location.X - origin.X + element.Size.Width;
					if (x > maxSize.Width)
					{
						maxSize.Width = x;
					}

					double y = element.Location.Y - origin.Y + element.Size.Height;
					if (y > maxSize.Height)
					{
						maxSize.Height = y;
					}
				}
			}

			/// <summary>
			/// Gauges that share a needle image path and size get a single needle entry. The entry
			/// keeps the widest rotation range seen: Point.X holds the minimum angle and Point.Y
			/// the maximum. Entries are named needle_1, needle_2 and so on, in the order they are
			/// found. The returned dictionary maps these names to their ImageLink.
			/// </summary>
			public static void SceneNeedles(XmlWriter writer, ISceneSettings sceneSettings, string folder, ISceneElement? element, IReadOnlyList<ISceneElement> group, ISaveCallbacks callbacks, out Dictionary<string, ImageLink> needles)
			{
				// Get list of gauges with conflicting needle parameters - also build a dictionary of unique needle configurations
				Dictionary<string, Tuple<ImageLink, Point, IGaugeElement>> allNeedleNames = new();
				int newNeedleCount = 0;

				foreach (var e in sceneSettings.AvailableElements.Where(g => g.ElementType == ElementType.Gauge))
				{
					if (e is not IGaugeElement gauge)
					{
						continue;
					}

					if (group is not null && !group.Contains(e))
					{
						continue;
					}

					if (element is not null && e != element)
					{
						continue;
					}

					bool existingNeedleFound = false;
					// When a match is found, the merged entry also takes the current gauge.
					// Rendering below therefore uses the needle of the last gauge that matched.
					foreach (var existingNeedleName in allNeedleNames.Where(n => n.Value.Item1.Path == gauge.Needle.BackgroundImage && n.Value.Item1.Size == gauge.Needle.Size))
					{
						var minimum = Math.Min(gauge.Needle.MinimumRotationAngle, existingNeedleName.Value.Item2.X);
						var maximum = Math.Max(gauge.Needle.MaximumRotationAngle, existingNeedleName.Value.Item2.Y);

						allNeedleNames[existingNeedleName.Key] = new Tuple<ImageLink, Point, IGaugeElement>(existingNeedleName.Value.Item1, new Point(minimum, maximum), gauge);
						existingNeedleFound = true;
						break;
					}

					if (!existingNeedleFound)
					{
						allNeedleNames.Add($"needle_{++newNeedleCount}", new Tuple<ImageLink, Point, IGaugeElement>(new ImageLink(gauge.Needle.BackgroundImage, gauge.Needle.Size), new Point(gauge.Needle.MinimumRotationAngle, gauge.Needle.MaximumRotationAngle), gauge));
					}
				}

				// Generate the render images to file and the <needles> section in the .sc2
				if (allNeedleNames.Count > 0)
				{
					// Each needle gets its own subfolder under folder/images. The images attribute
					// points at it with a relative path such as "images/needle_1".
					string imagesFolder = Path.Combine(folder, "images");
					if (!Directory.Exists(imagesFolder))
					{
						Directory.CreateDirectory(imagesFolder);
					}

					writer.WriteStartElement("needles");
					foreach (var needle in allNeedleNames)
					{
						writer.WriteStartElement("needle");
						writer.WriteAttributeString("name", needle.Key);
						writer.WriteAttributeString("images", "images/" + needle.Key);

						var folderName = Path.Combine(imagesFolder, needle.Key);
						if (!Directory.Exists(folderName))
						{
							Directory.CreateDirectory(folderName);
						}

						// Save the original needle graphic
						callbacks.RenderElementImage(needle.Value.Item3.Needle, Path.Combine(folderName, "needle.png"), null, false);

						// Save the rotated versions of the needle graphic
						int minWidth = (int)(needle.Value.Item3.Needle.Size.Width + 0.5);
						// Sizes a square box for the rotated renders from the rounded needle size.
						// The longer side is used, or 1.5 times the side when width equals height.
						// Both values are then made odd. For example, 20x40 gives 40x40, then
						// 41x41, and 30x30 gives 45x45, which stays 45x45.
						int minHeight = (int)(needle.Value.Item3.Needle.Size.Height + 0.5);

						if (minWidth > minHeight)
						{
							minHeight = minWidth;
						}
						else if (minHeight > minWidth)
						{
							minWidth = minHeight;
						}
						else
						{
							minWidth = minWidth + (minWidth / 2);
							minHeight = minHeight + (minHeight / 2);
						}

						if (minWidth % 2 == 0)
						{
							minWidth++;
						}

						if (minHeight % 2 == 0)
						{
							minHeight++;
						}

						// This is assuming the rotation point passed is from the center of the needle
						Point rotationPoint = new(needle.Value.Item3.Needle.RotationPoint.X + minWidth, needle.Value.Item3.Needle.RotationPoint.Y + minHeight);

						string offsetsString = string.Empty;
						// Rotated images and offsets are produced only for a full-scene save.
						// Element or group saves write an empty needle element apart from
						// needle.png.
						if (element is null && group is null)
						{
							// Create rotated needles - including any wrapping past 360 deg
							var difference = needle.Value.Item2.Y + 1 - needle.Value.Item2.X;
							int rotationCount = Math.Abs(Math.Min((int)difference, 360));
							List<int> precalculatedRotations = new(rotationCount);
							// Folds each whole degree into -179..180 and drops repeats. For
							// example, -200 becomes 160, so a range of -200 to 200 gives all 360
							// angles once each.
							for (int rotationAngle = (int)needle.Value.Item2.X; rotationAngle <= (int)needle.Value.Item2.Y; rotationAngle++)
							{
								int finalAngle = rotationAngle;
								while (finalAngle < -179)
								{
									finalAngle += 360;
								}

								while (finalAngle > 180)
								{
									finalAngle -= 360;
								}

								if (!precalculatedRotations.Contains(finalAngle))
								{
									precalculatedRotations.Add(finalAngle);
								}
							}

							// Generate the images up to required size - The subsequent section of code increments the size until the bounding box is large enough as well
							var renderInfo = callbacks.RenderRotatedNeedles(needle.Value.Item3.Needle, folderName, precalculatedRotations, minWidth, minHeight, rotationPoint, needle.Key, rotationCount);
							offsetsString = renderInfo.OffsetsString;
							// The ImageLink object is shared with the entry returned in needles,
							// so the returned link carries this maximum rendered size.
							allNeedleNames[needle.Key].Item1.MaximumSize = new Size(renderInfo.MaxWidth, renderInfo.MaxHeight);
						}

						// The offsets text from the renderer becomes the text content of the
						// needle element.
						writer.WriteString(offsetsString);
						writer.WriteEndElement();
					}

					writer.WriteEndElement();
				}

				// Build and return output of Needle names to size to store into the final .sc2 file
				needles = new Dictionary<string, ImageLink>(allNeedleNames.Count);
				foreach (var line in allNeedleNames)
				{
					needles.Add(line.Key, line.Value.Item1);
				}
			}

			/// <summary>
			/// When backgroundImage is given, it replaces the element's own background and the
			/// position and size attributes are left out. Passing writeEndElement as false leaves
			/// static_image open so the caller can add child elements.
			/// </summary>
			public static void StaticImageProperties(XmlWriter writer, ISceneElement element, string? backgroundImage, bool writeEndElement, ISaveCallbacks callbacks)
			{
				writer.WriteStartElement("static_image");
				writer.WriteAttributeString("name", element.SaveName);
				if (string.IsNullOrEmpty(backgroundImage))
				{
					writer.WriteAttributeString("_screen_pos", $"({(int)element.Location.X},{(int)element.Location.Y})");
					// Falls back to OriginalSize when either current dimension is zero, provided
					// OriginalSize is set.
					Size size = element.OriginalSize is not null && (element.Size.Width == 0 || element.Size.Height == 0) ? new Size(element.OriginalSize.Value.Width, element.OriginalSize.Value.Height) : new Size(element.Size.Width, element.Size.Height);
					writer.WriteAttributeString("_size", $"({(int)size.Width},{(int)size.Height})");
				}

				writer.WriteAttributeString("background", string.IsNullOrEmpty(backgroundImage) ? element.BackgroundImage : backgroundImage);
				callbacks.WriteGroupAttribute(writer, element);

				if (element.ElementType == ElementType.Image)
				{
					writer.WriteStartElement("image");
					writer.WriteAttributeString("maintainaspectratio", element.MaintainAspectRatio.ToString());
					writer.WriteEndElement();
				}

				if (element is IShapeElement shape)
				{
					writer.WriteStartElement("simple_shape");
					writer.WriteAttributeString("shape", shape.Shape.ToString());
					writer.WriteAttributeString("colour", Colour(shape.Colour));
					writer.WriteAttributeString("rotation", shape.AngleOfRotation.ToString());
					writer.WriteAttributeString("thickness", shape.LineThickness.ToString());
					writer.WriteAttributeString("direction", shape.LineDirection.ToString());
					writer.WriteAttributeString("isFilled", shape.IsFilled.ToString());
					writer.WriteAttributeString("cornerradius", shape.CornerRadius.ToString());
					writer.WriteEndElement();
				}

				if (writeEndElement)
				{
					writer.WriteEndElement();
				}
			}

			/// <summary>
			/// Writes the targets section when no CAN signals are given.
			/// </summary>
			/// <param name="writer">The xml writer to write to.</param>
			/// <param name="elementOrGroupCanSignals"> The can signals used by the element or group perhaps. Null means no specific targetting required.</param>
			/// <param name="product">The product (HD1 or HD2) we are writing counts for.</param>
			/// <exception cref="ArgumentException">Thrown for an unhandled product type.</exception>
			public static void Targets(XmlWriter writer, List<CanSignal>? elementOrGroupCanSignals, ProductType product)
			{
				// A non-null list writes nothing at all. GetUnitType, and the exception it can
				// throw, is reached only on this null path.
				if (elementOrGroupCanSignals is null)
				{
					writer.WriteStartElement("targets");
					writer.WriteStartElement("target");
					writer.WriteAttributeString("unit_type", GetUnitType());
					writer.WriteAttributeString("unit_subtype", "ANY");
					writer.WriteAttributeString("filefmt", FileFormat.ToString(2));
					writer.WriteEndElement();
					writer.WriteEndElement();
				}

				return;

				// Local function
				string GetUnitType() =>
					product switch
					{
						ProductType.HD2 => "VVBHD2",
						ProductType.HD1 => "HD1",
						_ => throw new ArgumentException($"Unhandled product type : {product}", nameof(product)),
					};
			}

			/// <summary>
			/// Builds a C-style conversion in which the width counts the sign, the integer digits
			/// and, when there are decimals, one leading digit, the point and the decimals. For
			/// example, 3 integer places with zero padding and AlwaysSigned give "%+04ld" with
			/// int32. With 2 decimals the same settings give width 1+3+2+1 = 7, so "%+07.2lf" with
			/// float64.
			/// </summary>
			public static void GetDefaultFormatString(ITextFormatOptions textFormat, bool allowSign, bool allowDecimals, out string formatFunction, out StringBuilder formatString, string requiredformatFunction = "")
			{
				const int PrecedingPlaces = 1;
				int extraCharacters = 0;
				formatString = new StringBuilder("%");

				if (allowSign && textFormat.AlwaysSigned)
				{
					formatString.Append("+");
					extraCharacters++;
				}

				// A space pad character becomes the printf space flag, for example "% 3lu".
				formatString.Append(textFormat.PadCharacter == PadCharacterType.Zero ? "0" : " ");
				extraCharacters += textFormat.IntegerPlaces;

				// If no decimal places we're done
				if (!allowDecimals || textFormat.DecimalPlaces == 0)
				{
					if (string.IsNullOrEmpty(requiredformatFunction))
					{
						formatFunction = allowSign ? "int32" : "uint32";
					}
					else
					{
						formatFunction = requiredformatFunction;
					}

					// Names starting with "u" get an unsigned conversion. Names containing "32"
					// get the "l" modifier, so "uint32" gives "lu" and "int32" gives "ld".
					var intFormat = formatFunction.StartsWith("u") ? "u" : "d";
					var lengthModifier = formatFunction.Contains("32") ? "l" : "";
					formatString.Append((extraCharacters).ToString() + lengthModifier + intFormat);
					return;
				}

				// We have decimal places
				if (string.IsNullOrEmpty(requiredformatFunction))
				{
					formatFunction = "float64";
				}
				else
				{
					formatFunction = requiredformatFunction;
				}

				extraCharacters += textFormat.DecimalPlaces + PrecedingPlaces;
				// Only the exact name "float64" gets "lf". A required name such as "valid_float64"
				// ends in plain "f".
				formatString.Append((extraCharacters).ToString() + "." + textFormat.DecimalPlaces.ToString() + (string.Equals(formatFunction, "float64") ? "l" : "") + "f");
			}

			/// <summary>
			/// Always signed and decimals allowed. Signals set to log raw CAN throw instead of
			/// producing a format.
			/// </summary>
			public static void GetCanFormatString(ITextFormatOptions textFormat, CanSignal? canSignal, out string formatFunction, out StringBuilder formatString)
			{
				if (canSignal is not null && canSignal.LogRawCan)
				{
					throw new NotImplementedException("GetCanFormatString - formatString for rawcan not done.");
				}

				GetDefaultFormatString(textFormat, true, true, out formatFunction, out formatString);
			}

			/// <summary>
			/// A format type not listed leaves an empty function name and an empty format string.
			/// </summary>
			public static void GetTimeFormat(TimeFormatType timeFormat, out string formatFunction, out StringBuilder formatString)
			{
				formatString = new StringBuilder();
				formatFunction = "";

				switch (timeFormat)
				{
					case TimeFormatType.HoursMinutesSeconds:
						formatFunction = "time_hms";
						formatString.Append("%02u:%02u:%05.2f");
						break;
					case TimeFormatType.HoursMinutes:
						formatFunction = "time_hm";
						formatString.Append("%02u:%02u");
						break;
					case TimeFormatType.MinutesSeconds:
						formatFunction = "time_ms";
						formatString.Append("%02u:%05.2f");
						break;
					case TimeFormatType.Seconds:
						formatFunction = "time_s";
						formatString.Append("%07.2f");
						break;
				}
			}

			public static void GetLatLongFormat(LatLongFormatType latLongFormat, GpsParameterSourceType parameter, out string formatFunction, out StringBuilder formatString)
			{
				// Sets "lat" or "lng" first. Only the hemisphere variants append it to their name,
				// and the others overwrite it. A format not listed leaves this value with an empty
				// format string.
				formatFunction = parameter is GpsParameterSourceType.Longitude ? "lng" : "lat";
				formatString = new StringBuilder();

				switch (latLongFormat)
				{
					case LatLongFormatType.Deg:
						formatFunction = "loc_d";
						formatString.Append("%+013.7f°");
						break;
					case LatLongFormatType.DegHem:
						formatFunction = "loc_dh_" + formatFunction;
						formatString.Append("%012.7f° %c");
						break;
					case LatLongFormatType.DegMin:
						formatFunction = "loc_dm";
						formatString.Append("%+04d°%08.5f'");
						break;
					case LatLongFormatType.DegMinHem:
						formatFunction = "loc_dmh_" + formatFunction;
						formatString.Append("%03d°%08.5f' %c");
						break;
					case LatLongFormatType.DegMinSec:
						formatFunction = "loc_dms";
						formatString.Append("%+04d°%02u'%07.4f\"");
						break;
					case LatLongFormatType.DegMinSecHem:
						formatFunction = "loc_dmsh_" + formatFunction;
						formatString.Append("%03d°%02u'%07.4f\" %c");
						break;
					case LatLongFormatType.Min:
						formatFunction = "loc_m";
						formatString.Append("%+012.5f'");
						break;
					case LatLongFormatType.MinHem:
						formatFunction = "loc_mh_" + formatFunction;
						formatString.Append("%011.5f' %c");
						break;
					case LatLongFormatType.MinSec:
						formatFunction = "loc_ms";
						formatString.Append("%+05d'%07.4f\"");
						break;
					case LatLongFormatType.MinSecHem:
						formatFunction = "loc_msh_" + formatFunction;
						formatString.Append("%04d'%07.4f\" %c");
						break;
				}
			}

			/// <summary>
			/// Only the two velocity displays are handled. They give unsigned values with decimals
			/// and "valid_float64", for example "% 6.2f" for 3 integer and 2 decimal places with
			/// space padding.
			/// </summary>
			public static void GetPerformanceTestAlternateDisplayFormatString(ITextFormatOptions textFormat, PerformanceTestDisplayType displayType, out string formatFunction, out StringBuilder formatString)
			{
				switch (displayType)
				{
					case PerformanceTestDisplayType.VelocityMax:
					case PerformanceTestDisplayType.VelocityEnd:
						GetDefaultFormatString(textFormat, false, true, out formatFunction, out formatString, "valid_float64");
						break;
					default:
						throw new ArgumentException($"GetPerformanceTestAlternateDisplayFormatString - Unhandled PerformanceTestAlternateDisplayType");
				}
			}

			public static void GetPerformanceTestFormatString(ITextFormatOptions textFormat, PerformanceTestDisplayType performanceTestDisplay, out string formatFunction, out StringBuilder formatString)
			{
				formatString = new StringBuilder();
				formatFunction = "";

				// The empty values set above are replaced in every branch. Only PeakAcceleration
				// falls through to a signed format here.
				switch (performanceTestDisplay)
				{
					case PerformanceTestDisplayType.TimeTaken:
					case PerformanceTestDisplayType.BestTimeTaken:
						GetDefaultFormatString(textFormat, false, true, out formatFunction, out formatString, "valid_time_s");
						break;
					case PerformanceTestDisplayType.Distance:
						GetDefaultFormatString(textFormat, false, true, out formatFunction, out formatString, "valid_float64");
						break;
					default:
						GetDefaultFormatString(textFormat, performanceTestDisplay is PerformanceTestDisplayType.PeakAcceleration, true, out formatFunction, out formatString, "valid_float64");
						break;
				}
			}

			public static void GetLapTimingFormatString(ITextFormatOptions textFormat, LapTimingParameterSourceType lapTimingParameterSource, bool isAlternateDisplay, out string formatFunction, out StringBuilder formatString)
			{
				switch (lapTimingParameterSource)
				{
					case LapTimingParameterSourceType.BestLapTime:
					case LapTimingParameterSourceType.BestLapTimeMediaReset:
					case LapTimingParameterSourceType.CurrentLapTime:
					case LapTimingParameterSourceType.CurrentSplitTime:
					case LapTimingParameterSourceType.LastLapTime:
					case LapTimingParameterSourceType.CurrentSplitLastSplitTime:
					case LapTimingParameterSourceType.CurrentSplitBestSplitTime:
					case LapTimingParameterSourceType.LastSplitLastSplitTime:
					case LapTimingParameterSourceType.LastSplitBestSplitTime:
					case LapTimingParameterSourceType.BravarexCurrentLapFromStartFinishLine:
					case LapTimingParameterSourceType.BravarexCurrentLapFromSplitLine:
						GetTimeFormat(textFormat.TimeFormat, out formatFunction, out formatString);
						// Prefixes the time function name, so "time_ms" becomes "valid_time_ms".
						// The format string itself does not change.
						formatFunction = "valid_" + formatFunction;
						break;
					case LapTimingParameterSourceType.LastSplitMinimumSpeed:
					case LapTimingParameterSourceType.LastSplitMaximumSpeed:
					case LapTimingParameterSourceType.LastSplitAverageSpeed:
					case LapTimingParameterSourceType.CurrentLapDistance:
					case LapTimingParameterSourceType.CurrentSplitDistance:
						GetDefaultFormatString(textFormat, false, true, out formatFunction, out formatString);
						break;
					default:
						// Other sources are treated as short counts. For example, zero padding
						// with 3 integer places gives "%03hd".
						formatFunction = "valid_int16";
						formatString = new StringBuilder("%");
						formatString.Append(textFormat.PadCharacter == PadCharacterType.Zero ? "0" : " ");
						formatString.Append(textFormat.IntegerPlaces.ToString());
						formatString.Append("hd");
						break;
				}
			}

			public static void GetStaticInfoFormatString(StaticInformationParameterSourceType staticInfoParameter, out string formatFunction, out StringBuilder formatString)
			{
				// These defaults are kept unchanged only for UnitSerialNumber, whose case does
				// nothing.
				formatString = new StringBuilder("%7d");
				formatFunction = "uint32";

				switch (staticInfoParameter)
				{
					case StaticInformationParameterSourceType.CurrentSceneName:
					case StaticInformationParameterSourceType.CurrentTrackName:
					case StaticInformationParameterSourceType.FirmwareDateTime:
					case StaticInformationParameterSourceType.FirmwareVersion:
					case StaticInformationParameterSourceType.FpgaFirmware:
					case StaticInformationParameterSourceType.FpgaHardware:
					case StaticInformationParameterSourceType.GnssFirmware:
					case StaticInformationParameterSourceType.GnssHardware:
					case StaticInformationParameterSourceType.MainPcb:
					case StaticInformationParameterSourceType.TrackmapDatabaseDateTime:
					case StaticInformationParameterSourceType.TrackmapDatabaseVersion:
						formatString = new StringBuilder("%s");
						formatFunction = "string";
						break;
					case StaticInformationParameterSourceType.SubType:
					case StaticInformationParameterSourceType.UnitType:
						// Unit type and subtype are written as at least two uppercase hex digits.
						formatString = new StringBuilder("%02X");
						formatFunction = "uint32";
						break;
					case StaticInformationParameterSourceType.UnitSerialNumber:
						break;
					case StaticInformationParameterSourceType.GpsToUtcOffset:
						formatString = new StringBuilder("%+03ld");
						formatFunction = "int32";
						break;
					default:
						throw new ArgumentException($"GetStaticInfoFormatString - Unhandled StaticInformation data source: {staticInfoParameter}");
				}
			}
		}
	}
}
