using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using ZenveTec.Settings;

namespace ZenveTec
{
	/// <summary>
	/// Application class. 
	/// </summary>
	internal static partial class VVBHD
	{
		#region Folders and notices

		/// <summary>
		/// The extension element files had before the product extensions; the library renames such
		/// files when it opens an element folder.
		/// </summary>
		internal const string OldElementFileExtension = ".vbo";

		/// <summary>
		/// Where a save writes its XML and images before they are packaged and moved to the library.
		/// </summary>
		private static string TempSaveFolder => Path.Combine(App.TempFolder, "Save");

		/// <summary>
		/// Where a scene file is unpacked when it is loaded.
		/// </summary>
		private static string TempSceneFolder => Path.Combine(App.TempFolder, "Scene");

		/// <summary>
		/// Where element files are unpacked, each load in its own numbered subfolder.
		/// </summary>
		private static string TempElementFolder => Path.Combine(App.TempFolder, "Element");

		/// <summary>
		/// Scale of the scene images made for the online scene creator: half the canvas size.
		/// </summary>
		private const double OnlineSceneImageScaleFactor = 0.5;

		/// <summary>
		/// Notices collected during one load and shown to the user when it has finished.
		/// </summary>
		private static readonly List<string> CrossProductNotices = [];
		private static readonly List<string> MathsChannelRenameNotices = [];
		private static readonly List<string> UnresolvedObdNotices = [];

		#endregion

		#region Scene XML

		/// <summary>
		/// Writes the graphics section: each element of the scene, or only the element or the group
		/// members being saved. Null image dictionaries mean a snapshot, where the elements carry
		/// their own positions and image paths.
		/// </summary>
		private static void SaveGraphics(XmlWriter writer, Dictionary<string, ImageLink> images, Dictionary<string, ImageLink> needles, Element element, List<WeakReference> group, List<VciBin> vciBins)
		{
			var isSnapShot = images == null;
			var callbacks = new WpfSaveCallbacks();
			var showTrack = ((LapTimingProperties)Application.Current.Resources["LapTimingProperties"]).ShowTrack;

			var groupsMet = new List<List<WeakReference>>();
			writer.WriteStartElement("graphics");
			foreach (Element element2 in SavedElements(element, group))
			{
				// The "_group" the writers add, none for a single element. Groups are numbered in the
				// order they are met, as loading makes a new group when a higher number comes.
				var savedGroup = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).Groups.FirstOrDefault(g => element2.IsInGroup(g));
				if (savedGroup != null && !groupsMet.Contains(savedGroup)) groupsMet.Add(savedGroup);
				element2.GroupIndex = element == null && savedGroup != null ? groupsMet.IndexOf(savedGroup) : null;

				switch (element2)
				{
					case GaugeElement gauge:
						SaveGauge(writer, gauge, GaugeElement.Count, images, needles, vciBins);
						break;
					case GBallElement gBall:
						SaveGBall(writer, gBall, GBallElement.Count, images, vciBins);
						break;
					case RangeElement range:
						SaveDisplayRange(writer, range, RangeElement.Count, images, vciBins);
						break;
					case GraphElement graph:
						SaveGraph(writer, graph, GraphElement.Count, images, vciBins);
						break;
					case ColourBlockElement colourBlock:
						SaveColourBlock(writer, colourBlock, ColourBlockElement.Count, images, vciBins);
						break;
					case BarElement bar:
						Settings.FileRoutines.Save.MultiBarProperties(writer, bar, isSnapShot ? string.Empty : GetImageKey(images, bar, "VVBHD.SaveGraphics - bar background image is not present in image dictionary"),
							vciBins, isSnapShot, bar.Bars.IndexOf(bar.SelectedBar), callbacks);
						break;
					case HeartRateElement heartRate:
						Settings.FileRoutines.Save.HeartRate(writer, heartRate, isSnapShot ? string.Empty : GetImageKey(images, heartRate, "VVBHD.SaveGraphics - heart rate image is not present in image dictionary", "HeartRateBackground_"),
							vciBins, isSnapShot, callbacks);
						break;
					case TextElement text:
						Settings.FileRoutines.Save.SaveText(writer, text, string.IsNullOrWhiteSpace(text.SaveName) ? ++TextElement.Count : TextElement.Count,
							isSnapShot ? null : new Func<string, bool>(images.ContainsKey), vciBins, callbacks);
						break;
					case ShapeElement shape:
						// Save.SceneImages stores a shape's image under the shape's own name.
						Settings.FileRoutines.Save.StaticImageProperties(writer, shape, isSnapShot ? string.Empty : shape.SaveName, true, callbacks);
						break;
					case ImageElement image:
						Settings.FileRoutines.Save.StaticImageProperties(writer, image, isSnapShot ? string.Empty : GetImageKey(images, image, "VVBHD.SaveGraphics - image is not present in image dictionary"), true, callbacks);
						break;
					case TrackElement track:
						// A hidden track has no images (Save.SceneImages skips it), so it is not written.
						if (!showTrack)
						{
							break;
						}

						var laptiming = (LapTimingProperties)Application.Current.Resources["LapTimingProperties"];
						var trackImage = string.Empty;
						var markerImage = string.Empty;
						if (!isSnapShot)
						{
							trackImage = GetImageKey(images, track, "VVBHD.SaveGraphics - track image is not present in image dictionary");
							KeyValuePair<string, ImageLink> marker = default;
							if (!GetMarkerImage(track.PositionIndicatorSaveName, track.PositionIndicatorImageSize, images, ref marker))
							{
								throw new NotImplementedException("VVBHD.SaveGraphics - track marker image is not present in image dictionary");
							}
							markerImage = marker.Key;
						}
						Settings.FileRoutines.Save.Track(writer, track, trackImage, markerImage, laptiming.IgnoreStartLineCount, laptiming.IgnoreFinishLineCount);
						break;
					// Cameras are written by the video mappings.
				}
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// The key of the element's background in the images written by Save.SceneImages. A shared
		/// built-in image (prefix) is found by prefix and size, as GetMarkerImage does for markers.
		/// </summary>
		private static string GetImageKey(Dictionary<string, ImageLink> images, Element element, string error, string sharedPrefix = null)
		{
			KeyValuePair<string, ImageLink> background = default;
			if (Settings.FileRoutines.Save.GetBackgroundImage(images, element, ref background))
			{
				return background.Key;
			}

			if (sharedPrefix != null)
			{
				foreach (var image in images.Where(i => i.Key.StartsWith(sharedPrefix) && i.Value.Size == element.Size))
				{
					return image.Key;
				}
			}

			throw new NotImplementedException(error);
		}

		/// <summary>
		/// The live members of the group being saved; null when no group is saved.
		/// </summary>
		private static List<Element> GroupMembers(List<WeakReference> group)
		{
			return group?.Select(w => w.Target as Element).Where(e => e != null).ToList();
		}

		/// <summary>
		/// The scene's elements a save writes: all of them, the one element, or the group's members.
		/// </summary>
		private static IEnumerable<Element> SavedElements(Element element, List<WeakReference> group)
		{
			var members = GroupMembers(group);
			return ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements.ToList()
				.Where(e => (members == null || members.Contains(e)) && (element == null || e == element));
		}

		/// <summary>
		/// Writes the layout section: where each saved element is placed.
		/// </summary>
		private static void SaveLayout(XmlWriter writer, Element element, List<WeakReference> group, Dictionary<string, ImageLink> images)
		{
			Settings.FileRoutines.Save.SceneLayout(writer, (SceneCanvas)Application.Current.Resources["SceneCanvas"], element, GroupMembers(group)?.Cast<ISceneElement>().ToList(), images);
		}

		/// <summary>
		/// The fonts the unit needs to draw live text: one per font name, with the full character
		/// set when a text shows static information (names, versions, hex values).
		/// </summary>
		private static List<Tuple<string, bool, Settings.TypeFaceOptions>> RequiredFonts(Element element, List<WeakReference> group)
		{
			var fonts = new List<Tuple<string, bool, Settings.TypeFaceOptions>>();
			foreach (TextElement text in SavedElements(element, group).OfType<TextElement>())
			{
				// Static labels are saved as images and need no font.
				if (text.Parameter.ParameterSource == ParameterSourceType.None)
				{
					continue;
				}

				var name = Settings.Helper.GetFontName(text.TypeFaceOptions);
				var fullCharacterSet = text.Parameter.ParameterSource == ParameterSourceType.StaticInformation;
				var index = fonts.FindIndex(f => string.Equals(f.Item1, name));
				if (index < 0)
				{
					fonts.Add(Tuple.Create(name, fullCharacterSet, (Settings.TypeFaceOptions)text.TypeFaceOptions));
				}
				else if (fullCharacterSet && !fonts[index].Item2)
				{
					fonts[index] = Tuple.Create(name, true, fonts[index].Item3);
				}
			}

			return fonts;
		}

		#endregion

		#region Rendering

		/// <summary>
		/// The cropped image of a needle at one angle, and its rotation point within that image.
		/// </summary>
		private sealed class RenderRotatedNeedleOnUIResults
		{
			internal RenderRotatedNeedleOnUIResults(System.Drawing.Bitmap image, Point rotationPoint)
			{
				Image = image;
				RotationPoint = rotationPoint;
			}

			internal System.Drawing.Bitmap Image { get; }

			internal Point RotationPoint { get; }
		}

		/// <summary>
		/// Renders a text in the given font and colour to a PNG just large enough to hold it.
		/// </summary>
		private static void SaveTextImageOnUi(string text, Settings.TypeFaceOptions typeFaceOptions, string fileName, Color colour)
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				var formattedText = Settings.Helper.GetFormattedText(text, typeFaceOptions, out var width, out var height);
				formattedText.SetForegroundBrush(new SolidColorBrush(colour));
				var visual = new DrawingVisual();
				using (var ctx = visual.RenderOpen())
				{
					ctx.DrawText(formattedText, new Point(0, 0));
				}
				SaveVisualAsPng(visual, width, height, fileName);
			});
		}

		/// <summary>
		/// Renders an element as it is drawn in thumbnails, optionally with its live layer (needle,
		/// bars...) and scaled, to a PNG.
		/// </summary>
		private static void RenderImageOnUI(Element element, string fileName, bool addDynamicLayer, double? scale)
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				var factor = scale ?? 1.0;
				double width;
				double height;
				var visual = new DrawingVisual();
				using (var ctx = visual.RenderOpen())
				{
					ctx.PushTransform(new ScaleTransform(factor, factor));
					element.GetThumbnailImage(ctx, addDynamicLayer, out width, out height);
					ctx.Pop();
				}
				SaveVisualAsPng(visual, width * factor, height * factor, fileName);
			});
		}

		/// <summary>
		/// Renders the given elements where they sit on the canvas, at the canvas size times the
		/// scale (1 when none is given).
		/// </summary>
		private static void RenderSceneThumbnailOnUi(string fileName, IEnumerable<Element> elements, double? scale)
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				var factor = scale ?? 1.0;
				var canvasSize = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).CanvasSize;
				var visual = new DrawingVisual();
				using (var ctx = visual.RenderOpen())
				{
					ctx.PushTransform(new ScaleTransform(factor, factor));
					foreach (var element in elements.Where(e => e.Visibility == Visibility.Visible).ToList())
					{
						element.GetThumbnailImage(ctx, true, out _, out _, element.Location);
					}
					ctx.Pop();
				}
				SaveVisualAsPng(visual, canvasSize.Width * factor, canvasSize.Height * factor, fileName);
			});
		}

		/// <summary>
		/// Renders the members of a group relative to the group's top left corner, in a PNG the size
		/// of the group.
		/// </summary>
		private static void RenderGroupThumbnailOnUi(List<WeakReference> group, string fileName)
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				var members = GroupMembers(group);
				if (members.Count == 0)
				{
					return;
				}

				var left = members.Min(e => e.Location.X);
				var top = members.Min(e => e.Location.Y);
				var right = members.Max(e => e.Location.X + e.Size.Width);
				var bottom = members.Max(e => e.Location.Y + e.Size.Height);
				var visual = new DrawingVisual();
				using (var ctx = visual.RenderOpen())
				{
					foreach (var element in members)
					{
						element.GetThumbnailImage(ctx, true, out _, out _, new Point(element.Location.X - left, element.Location.Y - top));
					}
				}
				SaveVisualAsPng(visual, right - left, bottom - top, fileName);
			});
		}

		private static void SaveVisualAsPng(Visual visual, double width, double height, string fileName)
		{
			// 96 DPI makes one device-independent unit one pixel.
			var bitmap = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(width)), Math.Max(1, (int)Math.Ceiling(height)), 96.0, 96.0, PixelFormats.Pbgra32);
			bitmap.Render(visual);
			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(bitmap));
			using (var stream = File.Create(fileName))
			{
				encoder.Save(stream);
			}
		}

		#endregion

		#region Callbacks

		/// <summary>
		/// The WPF side of the shared load routines: builds the scene's elements from the graphics,
		/// resolves data sources, and checks that the scene's customer may be loaded here.
		/// </summary>
		private sealed class WpfLoadCallbacks : DefaultLoadCallbacks
		{
			private readonly bool isUndo;

			/// <summary>
			/// The shared routines add their warnings to the caller's list themselves.
			/// </summary>
			internal WpfLoadCallbacks(bool isUndo, List<string> warnings)
			{
				this.isUndo = isUndo;
			}

			internal List<VciBin> VciBins { get; set; }

			/// <summary>
			/// The save names of the elements the graphics held; null when no graphics were loaded.
			/// </summary>
			internal List<string> ElementsInScene { get; private set; }

			internal bool NoPermissionForScene { get; private set; }

			public override void OnSceneGraphics(XElement sceneElement)
			{
				LoadGraphicsScene(sceneElement, VciBins, isUndo, out var elementsInScene);
				ElementsInScene = elementsInScene ?? ElementsInScene;
			}

			/// <summary>
			/// Older unit configurations hold the scene inside their graphics section.
			/// </summary>
			public override void OnGraphicsElement(XElement graphicsElement, List<VciBin> vciBins)
			{
				foreach (var scene in graphicsElement.Elements().Where(e => string.Equals(e.Name.LocalName, "scene")))
				{
					LoadGraphicsScene(scene, vciBins, isUndo, out var elementsInScene);
					ElementsInScene = elementsInScene ?? ElementsInScene;
				}
			}

			/// <summary>
			/// LoadGraphicsScene loads the video mappings after the camera elements exist.
			/// </summary>
			public override void OnSceneVideoMappings(XElement videoMappingsElement, ISceneSettings sceneSettings, List<string> warnings)
			{
			}

			/// <summary>
			/// A secured scene loads only for the customer this installation supports.
			/// </summary>
			public override bool CheckSceneCfgPermission(XElement securecfgElement)
			{
				if (!string.Equals(securecfgElement.Attribute("user")?.Value, ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).SupportedCustomer.ConfigFileValue()))
				{
					NoPermissionForScene = true;
					return false;
				}

				return true;
			}

			/// <summary>
			/// An element or group file holds the maths channels its elements use where a scene has
			/// its data logger; they are staged as a scene's logged ones are, for
			/// PopulateMathsChannelEquations to add, so LoadMathsSource finds them.
			/// </summary>
			public override void OnDataLoggerMissing(XElement unitConfigElement)
			{
				var loadedMathsChannels = ((ISceneSettings)Application.Current.Resources["SceneCanvas"]).LoadedMathsChannels;
				foreach (var channel in unitConfigElement.Elements("mathsChannels").Elements("channel"))
				{
					var source = (string)channel.Attribute("datasource");
					if (source != null && source.StartsWith("maths.eqn{"))
					{
						loadedMathsChannels.Add(new Settings.Maths.MathsChannelEquationBase((string)channel.Attribute("header"), Settings.Helper.GetMathsEquation(source.Remove(0, 6)))
						{
							Units = (string)channel.Attribute("units"),
							ElementsUsed = Settings.Helper.ParseMathsDataSources(source.Remove(0, 6)).ToList().AsReadOnly()
						});
					}
				}
			}

			public override void OnUnrecognizedElement(string elementName)
			{
				((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show("unitcfg element not recognised - " + elementName);
			}

			/// <summary>
			/// The program's own signal type, which the CAN screens show.
			/// </summary>
			public override Settings.CanSignal CreateCanSignal(CanOrBluetoothSourceType source, string sourceFile, Racelogic.DataSource.CanFd.CanFdFullSignal signal)
			{
				return new CanSignal(source, sourceFile, signal, null);
			}

			public override IParameterProperties LoadDataSource(string source, ElementType elementType, List<VciBin> vciBins)
			{
				return VVBHD.LoadDataSource(source, elementType, vciBins);
			}
		}

		/// <summary>
		/// The WPF side of the shared save routines: data sources, alternate displays and the images
		/// rendered from the elements.
		/// </summary>
		internal sealed class WpfSaveCallbacks : DefaultSaveCallbacks
		{
			public override void WriteDataSource(XmlWriter writer, IParameterProperties parameter, List<VciBin> vciBins, bool isSnapshot, string attributeName = "datasource", params object[] extraParam)
			{
				SaveDataSource(writer, (ParameterProperties)parameter, vciBins, isSnapshot, attributeName, extraParam);
			}

			/// <summary>
			/// Writes the alternate display of a lap timing text: what it shows instead, on which
			/// event and for how long (the period is stored in milliseconds).
			/// </summary>
			public override void WriteNormalAlternateDisplay(XmlWriter writer, ITextElement text, List<VciBin> vciBins, bool isSnapshot)
			{
				var alternateDisplay = text.AlternateDisplay;
				var source = new ParameterProperties(ElementType.Text);
				source.ParameterSource = alternateDisplay.Source is LapTimingParameterSourceType ? ParameterSourceType.LapTiming : ParameterSourceType.Gnss;
				source.Parameter = alternateDisplay.Source;
				source.SpeedUnits = ((ParameterProperties)text.Parameter).SpeedUnits;

				writer.WriteStartElement("altdisplay");
				writer.WriteAttributeString("event", "laptiming." + alternateDisplay.Trigger);
				writer.WriteAttributeString("period", ((int)Math.Round(alternateDisplay.Period * 1000)).ToString());
				writer.WriteAttributeString("offset", $"(0,0,{(int)(text.Size.Width + 0.5)},{(int)(text.Size.Height + 0.5)})");
				writer.WriteAttributeString("justification", text.FormatOptions.TextAlignment == TextAlignmentType.Left ? "middle_left" : "middle_right");
				writer.WriteAttributeString("font", Settings.Helper.GetFontName(text.TypeFaceOptions));
				WriteDataSource(writer, source, vciBins, isSnapshot);
				Settings.FileRoutines.Save.SaveFormatFunction(writer, source, text.FormatOptions, "", true);
				writer.WriteEndElement();
			}

			public override void RenderElementImage(ISceneElement element, string fileName, Size? size, bool isThumbnail)
			{
				// A marker without an image of its own is a coloured dot.
				if (element is MarkerElement marker && !marker.UserImage)
				{
					DispatchToUiThread(() => Settings.FileRoutines.Save.MarkerImage(size ?? marker.Size, marker.Colour, fileName));
					return;
				}

				double? scale = null;
				if (size != null && element.Size.Width > 0 && element.Size.Height > 0)
				{
					scale = Math.Min(size.Value.Width / element.Size.Width, size.Value.Height / element.Size.Height);
				}
				RenderImageOnUI((Element)element, fileName, false, scale);
			}

			public override void RenderShapeImage(IShapeElement shape, string fileName)
			{
				RenderImageOnUI((Element)shape, fileName, false, null);
			}

			public override void RenderGraphImage(ISceneElement graph, string fileName)
			{
				RenderImageOnUI((Element)graph, fileName, false, null);
			}

			public override void RenderTextAsImage(ITextElement text, string fileName)
			{
				RenderImageOnUI((Element)text, fileName, false, null);
			}

			public override void DispatchToUiThread(Action action)
			{
				Application.Current.Dispatcher.Invoke(action);
			}

			/// <summary>
			/// The track's position marker: its own image, or a dot in its position colour.
			/// </summary>
			public override ISceneElement CreateTrackMarker(ITrackElement track)
			{
				var marker = new MarkerElement((TrackElement)track, track.UserDefinedPositionImage ? track.PositionIndicatorImage : null);
				if (!track.UserDefinedPositionImage)
				{
					marker.Colour = track.PositionColour;
				}
				marker.Size = track.PositionIndicatorImageSize;
				// The marker is in no window, so it is laid out here to get its size.
				marker.Measure(track.PositionIndicatorImageSize);
				marker.Arrange(new Rect(track.PositionIndicatorImageSize));
				return marker;
			}

			public override void SaveRangeChildImages(XmlWriter writer, IRangeElement range, string imageFolder, Dictionary<string, ImageLink> images)
			{
				SaveDisplayRangeRangeImages(writer, (RangeElement)range, imageFolder, RangeElement.Count, ref images);
			}

			/// <summary>
			/// Writes the needle rotated to each required angle as "angle.png", cropped to the
			/// needle, and returns "(angle,x,y)" entries giving the rotation point within each image.
			/// </summary>
			public override NeedleRenderInfo RenderRotatedNeedles(INeedleElement needle, string needleFolder, IReadOnlyList<int> requiredAngles, int width, int height, Point rotationPoint, string needleKey, int totalAngleCount)
			{
				var info = new NeedleRenderInfo();
				var offsets = new StringBuilder();
				DispatchToUiThread(() =>
				{
					var needleElement = (NeedleElement)needle;
					var image = new System.Windows.Controls.Image
					{
						Source = needleElement.BackgroundImageSource,
						Stretch = Stretch.Fill,
						Width = needle.Size.Width,
						Height = needle.Size.Height
					};
					image.Measure(needle.Size);

					int startX = int.MaxValue, startY = 0, finishX = 0, finishY = 0;
					int? previousAngle = null;
					foreach (var angle in requiredAngles)
					{
						// The previous bounds narrow the crop search only for the next degree.
						if (previousAngle == null || Math.Abs(angle - previousAngle.Value) != 1)
						{
							startX = int.MaxValue;
						}
						previousAngle = angle;

						var result = RenderRotatedNeedleOnUI(ref image, needleElement, angle, width, height, rotationPoint, ref startX, ref startY, ref finishX, ref finishY);
						using (result.Image)
						{
							result.Image.Save(Path.Combine(needleFolder, angle + ".png"), System.Drawing.Imaging.ImageFormat.Png);
							info.MaxWidth = Math.Max(info.MaxWidth, result.Image.Width);
							info.MaxHeight = Math.Max(info.MaxHeight, result.Image.Height);
						}

						if (offsets.Length > 0)
						{
							offsets.Append(',');
						}
						offsets.Append($"({angle},{(int)Math.Round(result.RotationPoint.X)},{(int)Math.Round(result.RotationPoint.Y)})");
					}
				});
				info.OffsetsString = offsets.ToString();
				return info;
			}
		}

		#endregion
	}
}
