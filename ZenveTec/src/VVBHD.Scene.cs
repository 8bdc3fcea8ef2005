/*
 * Picks which canvas elements belong to each combination of scene-creator feature flags and
 * renders one thumbnail image per combination. It also swaps the canvas preview source and
 * restores element adorners, copies folder trees without overwriting, and turns element parameters
 * into datasource strings for the scene XML. Thumbnail generation first splits the GPS speed
 * elements into km/h and mph lists, then walks the flag values and asks GetRequiredElements for
 * the surviving elements before each render. On save, the XmlWriter overload of SaveDataSource
 * calls the string overload, which switches on the parameter's source type and hands off to the
 * Get...Source helpers below. The SceneCanvas, ObdSettings and GeneralSettings application
 * resources are read as shared state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using ZenveTec.Settings;
using Racelogic.Core;
using Racelogic.DataSource;
using System.Xml;
using Racelogic.FileRoutines;
using System.Threading;
using System.Windows.Input;
using System.Runtime.ExceptionServices;
using System.Windows.Controls;
using Racelogic.WPF.Utilities;
using System.Windows.Threading;
using Racelogic.FileRoutines.Win;

namespace ZenveTec
{
	internal static partial class VVBHD
	{
		/// <summary>
		/// Returns the canvas elements that should appear for the given flag combination. It queues
		/// every element tied to a feature whose flag is clear, then removes the queued ones from a
		/// copy. With Speed set but SpeedKmh clear, the km/h elements are dropped and the mph ones
		/// stay; with Speed clear, both lists are dropped. Steering, engine speed, gear, brake and
		/// throttle elements are matched by signal name only when their source is Can, so CanBus2
		/// elements are never removed by those flags.
		/// </summary>
		private static List<Element> GetRequiredElements(SceneCreatorOptions options, List<Element> kmh, List<Element> mph)
		{
			// Copying the list means the removals below leave the canvas's own AvailableElements
			// untouched.
			List<Element> allElements = new List<Element>(((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements);
			List<Element> elementsToRemove = new List<Element>();

			// If generate kmh.mph set both kmh and mph elements removed
			if ((options & SceneCreatorOptions.Speed) == SceneCreatorOptions.Speed)
			{
				// SpeedKmh only matters when Speed is set; it keeps km/h and drops the mph
				// elements, otherwise mph is the unit kept.
				if ((options & SceneCreatorOptions.SpeedKmh) == SceneCreatorOptions.SpeedKmh)
				{
					foreach (var element in mph)
					{
						elementsToRemove.Add(element);
					}
				}
				else
				{
					foreach (var element in kmh)
					{
						elementsToRemove.Add(element);
					}
				}
			}
			else
			{
				foreach (var element in kmh)
				{
					elementsToRemove.Add(element);
				}
				foreach (var element in mph)
				{
					elementsToRemove.Add(element);
				}
			}

			if ((options & SceneCreatorOptions.SteeringAngle) != SceneCreatorOptions.SteeringAngle)
			{
				// The && short-circuits, so the cast to a CAN signal is only attempted on elements
				// whose source is Can.
				foreach (var element in allElements.Where(e => e.Parameter.ParameterSource == ParameterSourceType.Can && string.Equals(((Settings.CanSignal)e.Parameter.Parameter).Name, "Steering Angle")))
				{
					elementsToRemove.Add(element);
				}
			}
			if ((options & SceneCreatorOptions.EngineSpeed) != SceneCreatorOptions.EngineSpeed)
			{
				foreach (var element in allElements.Where(e => e.Parameter.ParameterSource == ParameterSourceType.Can && string.Equals(((Settings.CanSignal)e.Parameter.Parameter).Name, "Engine Speed")))
				{
					elementsToRemove.Add(element);
				}
			}
			if ((options & SceneCreatorOptions.Gear) != SceneCreatorOptions.Gear)
			{
				foreach (var element in allElements.Where(e => e.Parameter.ParameterSource == ParameterSourceType.Can && string.Equals(((Settings.CanSignal)e.Parameter.Parameter).Name, "Gear")))
				{
					elementsToRemove.Add(element);
				}
			}
			if ((options & SceneCreatorOptions.Brake) != SceneCreatorOptions.Brake)
			{
				// Brake position and brake pressure signals are both governed by the single Brake
				// flag.
				foreach (var element in allElements.Where(e => e.Parameter.ParameterSource == ParameterSourceType.Can && (string.Equals(((Settings.CanSignal)e.Parameter.Parameter).Name, "Brake Position") || string.Equals(((Settings.CanSignal)e.Parameter.Parameter).Name, "Brake Pressure"))))
				{
					elementsToRemove.Add(element);
				}
			}
			if ((options & SceneCreatorOptions.Throttle) != SceneCreatorOptions.Throttle)
			{
				foreach (var element in allElements.Where(e => e.Parameter.ParameterSource == ParameterSourceType.Can && string.Equals(((Settings.CanSignal)e.Parameter.Parameter).Name, "Throttle Position")))
				{
					elementsToRemove.Add(element);
				}
			}
			if ((options & SceneCreatorOptions.LapTiming) != SceneCreatorOptions.LapTiming)
			{
				// Lap timing covers every element sourced from lap timing, plus the text element
				// saved as "LapTiming".
				foreach (var element in allElements.Where(e => e.Parameter.ParameterSource == ParameterSourceType.LapTiming || (e.ElementType == ElementType.Text && string.Equals(e.SaveName, "LapTiming"))))
				{
					elementsToRemove.Add(element);
				}
			}
			if ((options & SceneCreatorOptions.Logo) != SceneCreatorOptions.Logo)
			{
				// The logo is found purely by its save name "logo", with no check of element type.
				foreach (var element in allElements.Where(e => string.Equals(e.SaveName, "logo")))
				{
					elementsToRemove.Add(element);
				}
			}
			if ((options & SceneCreatorOptions.GForce) != SceneCreatorOptions.GForce)
			{
				foreach (var element in allElements)
				{
					// Without the G-force option, only UTC time, a G-ball using both lateral and
					// longitudinal acceleration, and the "GPS ComboG" text are removed; other GPS
					// elements stay.
					if (element.Parameter.ParameterSource == ParameterSourceType.Gnss && (GpsParameterSourceType)element.Parameter.Parameter == GpsParameterSourceType.UtcTime ||
						element.ElementType == ElementType.GBall && (GpsParameterSourceType)((GBallElement)element).XAxis.Parameter.Parameter == GpsParameterSourceType.LateralAcceleration &&
						(GpsParameterSourceType)((GBallElement)element).YAxis.Parameter.Parameter == GpsParameterSourceType.LongitudinalAcceleration ||
						element.ElementType == ElementType.Text && string.Equals(element.SaveName, "GPS ComboG"))
					{
						elementsToRemove.Add(element);
					}
				}
			}

			// The Where queries above enumerate allElements lazily, so elements are collected
			// first and removed only here. Removing inside those loops would throw because the
			// collection was modified during enumeration. An element queued twice is harmless,
			// since List.Remove just returns false once the element is gone.
			foreach (var element in elementsToRemove)
			{
				allElements.Remove(element);
			}

			return allElements;
		}

		#region Generate Online Scene Thumbnail Images
		/// <summary>
		/// Renders the given elements to a PNG in rootDir, scaled by OnlineSceneImageScaleFactor.
		/// The file name is newName, then the combined flag value in hexadecimal, then ".PNG". When
		/// Speed is set and separate km/h images were requested, the method calls itself once more
		/// with SpeedKmh added. In that call SpeedKmh is already set, so the recursion stops after
		/// one level. Each speed combination therefore yields an mph image and a km/h image under
		/// two different hex names.
		/// </summary>
		private static void GenerateOnlineSceneCreatorThumbnailImage(string newName, string rootDir, SceneCreatorOptions options, List<Element> elements, List<Element> kmh, List<Element> mph, bool isKmhRequired)
		{
			RenderSceneThumbnailOnUi(Path.Combine(rootDir, newName + "." + options.ToString("X") + ".PNG"),
				elements, OnlineSceneImageScaleFactor);

			if ((options & SceneCreatorOptions.Speed) == SceneCreatorOptions.Speed)
			{
				if (isKmhRequired && (options & SceneCreatorOptions.SpeedKmh) != SceneCreatorOptions.SpeedKmh)
				{
					// options is reassigned only after the first file name was built, so only the
					// recursive call sees the km/h value.
					options = options | SceneCreatorOptions.SpeedKmh;
					GenerateOnlineSceneCreatorThumbnailImage(newName, rootDir, options, GetRequiredElements(options | SceneCreatorOptions.SpeedKmh, kmh, mph), kmh, mph, isKmhRequired);
				}
			}
		}

		/// <summary>
		/// Renders one thumbnail for each flag combination into rootDir, starting with no flags at
		/// all. None and SpeedKmh are taken out of the flag list, so SpeedKmh does not count
		/// towards the loop bound. km/h variants come only from the recursion in the single-image
		/// method. Enum.GetValues returns values sorted by magnitude, so after the removals
		/// options[0] is the smallest remaining flag and the loop starts there.
		/// </summary>
		private static void GenerateOnlineSceneCreatorThumbnailImages(string newName, string rootDir)
		{
			List<SceneCreatorOptions> options = new List<SceneCreatorOptions>(Enum.GetValues(typeof(SceneCreatorOptions)).Cast<SceneCreatorOptions>());
			options.Remove(SceneCreatorOptions.None);
			options.Remove(SceneCreatorOptions.SpeedKmh);

			SceneCreatorOptions next = options[0];

			// kmh and mph are built once and reused by every GetRequiredElements call below.
			List<Element> kmh = new List<Element>();
			List<Element> mph = new List<Element>();
			// Only GPS speed elements are split by unit.
			List<Element> speed = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements.Where(e => e.Parameter.ParameterSource == ParameterSourceType.Gnss && (GpsParameterSourceType)e.Parameter.Parameter == GpsParameterSourceType.Speed).ToList();
			foreach (var element in speed)
			{
				// Any unit other than km/h goes into the mph list.
				if (element.Parameter.SpeedUnits == Racelogic.DataSource.SpeedUnit.Kmh)
				{
					kmh.Add(element);
				}
				else
				{
					mph.Add(element);
				}
			}

			// The sum of all the flags is the combination with every feature on, and it bounds the
			// loop. With single-bit flags 1, 2, 4 and 8 it is 15, so values 1 to 15 are rendered.
			int maxValue = 0;
			foreach (SceneCreatorOptions option in options)
			{
				maxValue += (int)option;
			}
			bool isKmhRequired = false;
			// The answer is asked once and applies to every combination rendered below.
			if (MessageBox.Show("Generate separate km/h and mph images?", "Query", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				isKmhRequired = true;
			}

			// The view properties are fetched once so the loop can post progress text to its busy
			// indicator.
			ViewProperties vp = (ViewProperties)Application.Current.Resources["ViewProperties"];
			// The no-flags image is rendered separately because the loop starts at the smallest
			// flag rather than at zero.
			GenerateOnlineSceneCreatorThumbnailImage(newName, rootDir, SceneCreatorOptions.None, GetRequiredElements(SceneCreatorOptions.None, kmh, mph), kmh, mph, isKmhRequired);

			// Incrementing the enum walks every integer in the range, which covers each subset of
			// the flags. Because the test is less-than-or-equal, the all-flags value itself is also
			// rendered.
			for (SceneCreatorOptions option = next; (int)option <= maxValue; option++)
			{
				// Progress text is updated every 32nd value, such as 32, 64 and 96. It is posted
				// with BeginInvoke so the loop does not wait for the UI thread.
				if (((int)option % 32) == 0)
				{
					Application.Current.Dispatcher.BeginInvoke((Action)(() => { vp.Busy.BusyText = $"Saving {(int)option} / {maxValue}"; }));
				}

				GenerateOnlineSceneCreatorThumbnailImage(newName, rootDir, option, GetRequiredElements(option, kmh, mph), kmh, mph, isKmhRequired);
			}
		}
		#endregion

		#region Run Fix/work around for WPF bug
		/// <summary>
		/// Gets rid of rogue rubber band rectangle when changing scenes.
		/// </summary>
		/// <param name="isSceneLoad"></param>
		internal static void RunFixForAdornerLayerBug(bool isSceneLoad)
		{
			SceneCanvas sc = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
			// Each step runs on the UI thread through Invoke, with the 100 ms pauses taken on the
			// calling thread. The empty bitmap and the cleared state each get a chance to be
			// rendered only when the caller is a background thread. When called from the UI thread
			// itself, Invoke runs inline and the sleeps block rendering.
			Application.Current.Dispatcher.Invoke(new Action(() => { sc.ScenePreviewSource = new BitmapImage(); }));
			Thread.Sleep(100);
			Application.Current.Dispatcher.Invoke(new Action(() => { sc.ScenePreviewSource = null; }));
			Thread.Sleep(100);
			Application.Current.Dispatcher.Invoke(new Action(() => {
				// Only a scene load clears the canvas's changed state and puts the dynamic layer
				// adorner back on every available element, after the preview has been cleared.
				if (isSceneLoad)
				{
					sc.ClearHasChanged();
					foreach (var element in sc.AvailableElements)
					{
						element.AddDynamicLayerAdorner();
					}
				}
			}));
		}
		#endregion

		#region Copy Folders
		/// <summary>
		/// Copies the folder tree depth first. Each subdirectory is created under target and filled
		/// recursively, then the files at this level are copied. CreateSubdirectory returns an
		/// existing directory as it is. Files already present in the target are skipped, so
		/// existing files are left as they are and a second run copies only what is new.
		/// </summary>
		private static void CopyFolders(DirectoryInfo source, DirectoryInfo target)
		{
			foreach (DirectoryInfo dir in source.GetDirectories())
			{
				CopyFolders(dir, target.CreateSubdirectory(dir.Name));
			}

			foreach (FileInfo file in source.GetFiles())
			{
				if (!File.Exists(Path.Combine(Path.Combine(target.FullName, file.Name))))
				{
					file.CopyTo(Path.Combine(target.FullName, file.Name));
				}
			}
		}
		#endregion

		internal static bool CloseApplicationOnSave { get; set; }
		private static bool CloseOnSave { get; set; }
		private static string NewEncryptedFileName { get; set; }

		#region Save Helpers
		/// <summary>
		/// Writes a colour block element through the shared save routine. A blank save name is
		/// first replaced by "HeatBlock_" plus the next value of the shared counter: with Count at
		/// 2, the name becomes HeatBlock_3 and Count becomes 3. Passing images as null means
		/// min/max settings are ignored and an empty background key is passed. Otherwise the
		/// block's background image must be in the dictionary, or NotImplementedException is
		/// thrown.
		/// </summary>
		private static void SaveColourBlock(XmlWriter writer, ColourBlockElement colourBlock, int colourBlockCount, Dictionary<string, ImageLink> images, List<VciBin> vciBins)
		{
			if (String.IsNullOrWhiteSpace(colourBlock.SaveName))
			{
				colourBlock.SaveName = $"HeatBlock_{++(ColourBlockElement.Count)}";
			}

			bool ignoreMinMaxSettings = images == null;
			string bgImageLinkKey = "";
			if (!ignoreMinMaxSettings)
			{
				KeyValuePair<string, ImageLink> bgImageLink = new KeyValuePair<string, ImageLink>();
				if (!Settings.FileRoutines.Save.GetBackgroundImage(images, colourBlock, ref bgImageLink))
				{
					throw new NotImplementedException("VVBHD.SaveColourBlock - background image is not present in image dictionary");
				}

				bgImageLinkKey = bgImageLink.Key;
			}

            Settings.FileRoutines.Save.ColourBlock(writer, colourBlock, bgImageLinkKey, vciBins, ignoreMinMaxSettings, new VVBHD.WpfSaveCallbacks());
		}
		#endregion

		internal static PerformanceTestSetup PerformanceTests { get; set; }

		#region Data Source
		/// <summary>
		/// Builds the datasource attribute text for one element parameter by switching on its
		/// source type. A null parameter, or a source type with no case here, gives "none". For CAN
		/// on products other than HD1, the channel is tied to the VCI bin that carries it: Can
		/// looks in bus 0 and CanBus2 in bus 1, and a bin at index 2 yields
		/// "can.bin[2].channel(...)" with the signal name inside. A missing bin throws unless
		/// isSnapShot is true, in which case "none" is kept. For those products, null vciBins
		/// throws. param is read only by the alternate-display case.
		/// </summary>
		internal static string SaveDataSource(ParameterProperties elementParameter, List<VciBin> vciBins, bool isSnapShot = false, params object[] param)
		{
			string attributeValue = "none";

			if (elementParameter.Parameter == null)
			{
				return attributeValue;
			}
		
			switch (elementParameter.ParameterSource)
			{
				case (ParameterSourceType.Can):
				case (ParameterSourceType.CanBus2):
				{
					// HD1 addresses CAN channels by name only. Other products need
					// the channel's index among the VCI bins.
					if (UserSettings.SelectedProduct == ProductType.HD1)
					{
						CanSignal canSignal = (CanSignal)elementParameter.Parameter;
						if (canSignal != null)
						{
							attributeValue = $"can.channel({((Racelogic.DataSource.CanSignal)canSignal.Signal).Name})";
						}
					}
					else if (vciBins != null)
					{
						CanSignal canSignal = (CanSignal)elementParameter.Parameter;
						if (canSignal != null)
						{
							Settings.VciBin bin = Settings.Helper.GetVciBin(elementParameter.ParameterSource == ParameterSourceType.Can ? 0 : 1, canSignal, vciBins, UserSettings.SelectedProduct);

							if (bin != null)
							{
								attributeValue = ($"can.bin[{vciBins.IndexOf(bin)}].channel({((Racelogic.DataSource.CanSignal)canSignal.Signal).Name})");
							}
							else if (!isSnapShot)
							{
								throw new ArgumentException("SaveDataSource - Can signal Identifier not present in VCI bins");
							}
						}
						else
						{
							attributeValue = "can.bin[-1].channel()";
						}
					}
					else
					{
						throw new ArgumentException("SaveDataSource - VCI bins cannot be null");
					}
					break;
				}
				
				case (ParameterSourceType.Gnss):
				{
					attributeValue = GetVBoxSource(elementParameter);
					break;
				}
				case (ParameterSourceType.HdLite):
				{
					attributeValue = $"{elementParameter.Parameter}";
					break;
				}
				case (ParameterSourceType.HeartRateMonitor):
				{
					attributeValue = Settings.FileRoutines.Save.GetHeartRateMonitorSource(((HeartRateMonitorParameterSourceType)elementParameter.Parameter));
					break;
				}
				case (ParameterSourceType.LapTiming):
				{
					attributeValue = GetLapTimingSource(elementParameter);
					break;
				}
				case (ParameterSourceType.MathsChannel):
				{
                    attributeValue = GetMathsChannnelSource((MathsChannelEquation)elementParameter.Parameter, vciBins);
					break;
				}
				case (ParameterSourceType.Obd):
				{
					// OBD sources are resolved against the signal list held in the ObdSettings
					// resource.
					attributeValue = Settings.Helper.GetObdSource(((ObdSettings)Application.Current.Resources["ObdSettings"]).Signals, (Racelogic.DataSource.ObdSignal)elementParameter.Parameter);
					break;
				}
				case (ParameterSourceType.PerformanceTest):
				{
					attributeValue = GetPerformanceTestSource((PerformanceTest)elementParameter.Parameter, elementParameter.PerformanceTestDisplay);
					break;
				}
				case (ParameterSourceType.StaticTarget):
				{
					attributeValue = GetStaticTargetSource(elementParameter);
					break;
				}
				case (ParameterSourceType.SystemInformation):
				{
					attributeValue = GetSystemInfoSource(((SystemInformationParameterSourceType)elementParameter.Parameter));
					break;
				}
				case (ParameterSourceType.StaticInformation):
				{
					attributeValue = GetStaticInfoSource((StaticInformationParameterSourceType)elementParameter.Parameter);
					break;
				}
				case (ParameterSourceType.Oled):
				{
					attributeValue = GetOledInfoSource(elementParameter);
					break;
				}
				case (ParameterSourceType.GeoFencing):
				{
					attributeValue = GetGeoFencingSource((string)elementParameter.Parameter);
					break;
				}
				case (ParameterSourceType.PerformanceTestAlternateDisplayType):
				{
					// This case needs exactly one int in param, which is passed on as the index to
					// GetPerformanceTestAlternateDisplaySource; anything else throws.
					if (param != null && param.Length == 1 && param[0] is int)
					{
						attributeValue = GetPerformanceTestAlternateDisplaySource(elementParameter, (int)param[0]);
					}
					else
					{
						throw new ArgumentException("SaveDataSource - PerformanceTestAlternateDisplayType need param[] to be Settings.IPerformanceTest");
					}
					break;
				}
			}

			return attributeValue;
		}

		/// <summary>
		/// Writes the datasource attribute under attributeName, which defaults to "datasource". For
		/// an OBD parameter that is an ObdSignal, a second attribute named by ObdPidAttributeName
		/// holds the PID as two uppercase hex digits, so PID 12 becomes "0x0C". The string overload
		/// runs first, so if it throws, no attribute is written.
		/// </summary>
		private static void SaveDataSource(XmlWriter writer, ParameterProperties elementParameter, List<VciBin> vciBins, bool isSnapShot, string attributeName = "datasource", params object[] param)
		{
			writer.WriteAttributeString(attributeName, SaveDataSource(elementParameter, vciBins, isSnapShot, param));

			if (elementParameter.ParameterSource == ParameterSourceType.Obd)
			{
				Racelogic.DataSource.ObdSignal obdSource = elementParameter.Parameter as Racelogic.DataSource.ObdSignal;
				if (obdSource != null)
				{
					writer.WriteAttributeString(ObdPidAttributeName(attributeName), $"0x{obdSource.Pid:X2}");
				}
			}
		}

		/// <summary>
		/// Maps a geofencing parameter string to a source path; blank input gives "". The localised
		/// Timestamp text maps directly. Any other value is read as a region name before the first
		/// ':' followed by further text. Once the name is replaced with "{0}", the result must
		/// equal the localised string of Status or Period. The region's position in the settings
		/// list supplies the index, so the second region with Status gives
		/// "geofencing.region[1].state". No matching region or type leaves "", and a value without
		/// ':' makes Substring throw.
		/// </summary>
		private static string GetGeoFencingSource(string geoFenceParam)
		{
			string attributeValue = "";

			if (!String.IsNullOrWhiteSpace(geoFenceParam))
			{
				if (String.Equals(geoFenceParam, GeoFencingSourceType.Timestamp.LocalisedString()))
				{
					attributeValue = "geofencing.timestamp";
				}
				else
				{
					string regionName = geoFenceParam.Substring(0, geoFenceParam.IndexOf(':'));
					// Replace swaps every occurrence of the region name, not only the leading one,
					// before the text is compared with the localised strings.
					geoFenceParam = geoFenceParam.Replace(regionName, "{0}");
					GeneralSettings settings = (GeneralSettings)Application.Current.Resources["GeneralSettings"];

					// If several regions share the name, each is visited in turn and the last
					// one's index wins.
					foreach (var region in settings.VBox.GeoFencing.Regions.Where(r => String.Equals(r.Name, regionName)))
					{
						foreach (var gs in Enum.GetValues(typeof(GeoFencingSourceType)).Cast<GeoFencingSourceType>().Where(g => String.Equals(geoFenceParam, g.LocalisedString())))
						{
							switch (gs)
							{
								case (GeoFencingSourceType.Status):
								{
									attributeValue = $"geofencing.region[{settings.VBox.GeoFencing.Regions.IndexOf(region)}].state";
									break;
								}

								case (GeoFencingSourceType.Period):
								{
									attributeValue = $"geofencing.region[{settings.VBox.GeoFencing.Regions.IndexOf(region)}].period_ms";
									break;
								}
							}
						}
					}
				}
			}

			return attributeValue;
		}

		/// <summary>
		/// Maps a lap-timing parameter to its source path; values without a case return an empty
		/// string. Best, previous and split results come from lapresults paths, while the live lap
		/// and split counters come from laptiming. Speed and distance values get a " scaling="
		/// suffix whose factor comes from the element's chosen units.
		/// </summary>
		private static string GetLapTimingSource(ParameterProperties parameterProperties)
		{
			string attributeValue = string.Empty;
			switch ((LapTimingParameterSourceType)parameterProperties.Parameter)
			{
				case (LapTimingParameterSourceType.BestLap):
				{
					attributeValue = "lapresults.lap.best.lap_number";
					break;
				}
				case (LapTimingParameterSourceType.BestLapMediaReset):
				{
					attributeValue = "lapresults.lap.session_best.lap_number";
					break;
				}
				case (LapTimingParameterSourceType.CurrentLap):
				{
					attributeValue = "laptiming.lap_number";
					break;
				}
				case (LapTimingParameterSourceType.CurrentLapMediaReset):
				{
					attributeValue = "laptiming.session_lap_number";
					break;
				}
				case (LapTimingParameterSourceType.CurrentLapTime):
				// The second start line values are current lap times too; Save.SaveText adds their
				// own name as "_datasource" and their alternate displays.
				case (LapTimingParameterSourceType.BravarexCurrentLapFromStartFinishLine):
				case (LapTimingParameterSourceType.BravarexCurrentLapFromSplitLine):
				{
					attributeValue = "laptiming.lap_time_ms";
					break;
				}
				case (LapTimingParameterSourceType.CompletedLaps):
				{
					attributeValue = "lapresults.lap.previous.lap_number";
					break;
				}
				case (LapTimingParameterSourceType.LastLapTime):
				{
					attributeValue = "lapresults.lap.previous.lap_time_ms";
					break;
				}
				case (LapTimingParameterSourceType.BestLapTime):
				{
					attributeValue = "lapresults.lap.best.lap_time_ms";
					break;
				}
				case (LapTimingParameterSourceType.BestLapTimeMediaReset):
				{
					attributeValue = "lapresults.lap.session_best.lap_time_ms";
					break;
				}
				case (LapTimingParameterSourceType.CurrentSplit):
				{
					attributeValue = "laptiming.split_number";
					break;
				}
				case (LapTimingParameterSourceType.CurrentSplitTime):
				{
					attributeValue = "laptiming.split_time_ms";
					break;
				}
				case (LapTimingParameterSourceType.CurrentSplitLastSplitTime):
				{
					attributeValue = "lapresults.splits.current_previous_time_ms";
					break;
				}
				case (LapTimingParameterSourceType.CurrentSplitBestSplitTime):
				{
					attributeValue = "lapresults.splits.current_best_time_ms";
					break;
				}
				case (LapTimingParameterSourceType.LastSplitLastSplitTime):
				{
					attributeValue = "lapresults.splits.previous_previous_time_ms";
					break;
				}
				case (LapTimingParameterSourceType.LastSplitBestSplitTime):
				{
					attributeValue = "lapresults.splits.previous_best_time_ms";
					break;
				}
				case (LapTimingParameterSourceType.LastSplitMinimumSpeed):
				{
					attributeValue = "lapresults.splits.previous_min_speed_mps scaling=" + Settings.Helper.GetSpeedScaling(parameterProperties.SpeedUnits);
					break;
				}
				case (LapTimingParameterSourceType.LastSplitMaximumSpeed):
				{
					attributeValue = "lapresults.splits.previous_max_speed_mps scaling=" + Settings.Helper.GetSpeedScaling(parameterProperties.SpeedUnits);
					break;
				}
				case (LapTimingParameterSourceType.LastSplitAverageSpeed):
				{
					attributeValue = "lapresults.splits.previous_avg_speed_mps scaling=" + Settings.Helper.GetSpeedScaling(parameterProperties.SpeedUnits);
					break;
				}
				case (LapTimingParameterSourceType.CurrentLapDistance):
				{
					attributeValue = "laptiming.lap_distance_m  scaling=" + Settings.Helper.GetDistanceScaling(parameterProperties.DistanceUnits, 1);
					break;
				}
				case (LapTimingParameterSourceType.CurrentSplitDistance):
				{
					attributeValue = "laptiming.split_distance_m  scaling=" + Settings.Helper.GetDistanceScaling(parameterProperties.DistanceUnits, 1);
					break;
				}
			}
			return attributeValue;
		}

		/// <summary>
		/// Maps an OLED parameter to its path. Unlike the other mappers here, an unhandled value
		/// throws ArgumentException instead of returning an empty string.
		/// </summary>
		private static string GetOledInfoSource(ParameterProperties parameterProperties)
		{
			string attributeValue = string.Empty;
			switch ((OledParameterSourceType)parameterProperties.Parameter)
			{
				case (OledParameterSourceType.LapDistance):
				{
					attributeValue = "oled.plt_lap_dist_m scaling=" + Settings.Helper.GetDistanceScaling(parameterProperties.DistanceUnits, 1);
					break;
				}
				case (OledParameterSourceType.ReferenceLapTime):
				{
					attributeValue = "oled.plt_ref_ms";
					break;
				}
				case (OledParameterSourceType.DeltaT):
				{
					// The fixed 0.001 factor turns the millisecond value into seconds, so 1500
					// becomes 1.5.
					attributeValue = "oled.plt_delta_t_ms scaling=0.001";
					break;
				}
				case (OledParameterSourceType.CurrentLapTime):
				{
					attributeValue = "oled.plt_lap_ms";
					break;
				}
				case (OledParameterSourceType.DeltaV):
				{
					attributeValue = "oled.plt_delta_v_mps scaling=" + Settings.Helper.GetSpeedScaling(parameterProperties.SpeedUnits);
					break;
				}
				default:
				{
					throw new ArgumentException("SaveDataSource -> GetOledInfoSource() OLED source not handled");
				}
			}
			return attributeValue;
		}

		/// <summary>
		/// Hands off to the shared save routine, passing the canvas as scene settings, the VCI bins
		/// and the selected product.
		/// </summary>
		private static string GetMathsChannnelSource(MathsChannelEquation mathsChannel, List<Settings.VciBin> vciBins)
		{
			return Settings.FileRoutines.Save.GetMathsChannnelSource((ISceneSettings)Application.Current.Resources["SceneCanvas"], mathsChannel, vciBins, UserSettings.SelectedProduct);
		}

		/// <summary>
		/// Maps a static-information parameter to its path. An unhandled value shows a notification
		/// through the SaveUserNotification resource and returns an empty string, so saving carries
		/// on.
		/// </summary>
		private static string GetStaticInfoSource(StaticInformationParameterSourceType staticInfoParameter)
		{
			string attributeValue = string.Empty;
			switch (staticInfoParameter)
			{
				case StaticInformationParameterSourceType.UnitSerialNumber:
					attributeValue = "staticinfo.unit.id.serial";
					break;
				case StaticInformationParameterSourceType.CurrentTrackName:
					attributeValue = "staticinfo.tracks.current_str";
					break;
				case StaticInformationParameterSourceType.CurrentSceneName:
					attributeValue = "staticinfo.misc.scene_str";
					break;
				case StaticInformationParameterSourceType.UnitType:
					attributeValue = "staticinfo.unit.id.type";
					break;
				case StaticInformationParameterSourceType.SubType:
					{
						attributeValue = "staticinfo.unit.id.subtype";
						break;
					}
				case StaticInformationParameterSourceType.TrackmapDatabaseVersion:
					attributeValue = "staticinfo.tracks.db.vers_str";
					break;
				case StaticInformationParameterSourceType.TrackmapDatabaseDateTime:
					attributeValue = "staticinfo.tracks.db.date_str";
					break;
				case StaticInformationParameterSourceType.GpsToUtcOffset:
					attributeValue = "staticinfo.gnss.utc_offset";
					break;
				case StaticInformationParameterSourceType.FirmwareVersion:
				{
						attributeValue = "staticinfo.unit.fw.vers_str";
						break;
					}
				case StaticInformationParameterSourceType.FpgaFirmware:
					attributeValue = "staticinfo.fpga.fw_str";
					break;
				case StaticInformationParameterSourceType.FpgaHardware:
					attributeValue = "staticinfo.fpga.hw_str";
					break;
				case StaticInformationParameterSourceType.FirmwareDateTime:
					attributeValue = "staticinfo.unit.fw.date_str";
					break;
				case StaticInformationParameterSourceType.MainPcb:
					attributeValue = "staticinfo.unit.hw.pcb_str";
					break;
				case StaticInformationParameterSourceType.GnssFirmware:
					attributeValue = "staticinfo.gnss.fw_str";
					break;
				case StaticInformationParameterSourceType.GnssHardware:
					attributeValue = "staticinfo.gnss.hw_str";
					break;
				default:
					((ISaveUserNotification)Application.Current.Resources["SaveUserNotification"]).Show("Unhandled StaticInformation data source in GetStaticInfoSource()");
					break;
			}
			return attributeValue;
		}

		/// <summary>
		/// Only target index 0 is referenced. Range gets a distance scaling from the element's
		/// units, and an unhandled value returns an empty string.
		/// </summary>
		private static string GetStaticTargetSource(ParameterProperties parameterProperties)
		{
			string attributeValue = String.Empty;
			switch ((StaticTargetSourceType)parameterProperties.Parameter)
			{
				case StaticTargetSourceType.BearingToTarget:
				{
					attributeValue = "static_targets.target[0].bearing_deg";
					break;
				}
				case StaticTargetSourceType.RangeToTarget:
				{
					attributeValue = "static_targets.target[0].range_m scaling=" + Settings.Helper.GetDistanceScaling(parameterProperties.DistanceUnits, 1);
					break;
				}
			}
			return attributeValue;
		}

		/// <summary>
		/// Unhandled system-information values return an empty string rather than throwing.
		/// </summary>
		private static string GetSystemInfoSource(SystemInformationParameterSourceType systemInfoParameter)
		{
			string attributeValue = string.Empty;
			switch (systemInfoParameter)
			{
				case SystemInformationParameterSourceType.CapacityBytes:
					attributeValue = $"system.active_capacity_bytes";
					break;
				case SystemInformationParameterSourceType.FreeSpaceBytes:
					attributeValue = $"system.active_free_space_bytes";
					break;
				case(SystemInformationParameterSourceType.FreeSpacePercent):
					attributeValue = $"system.active_free_space_pc";
					break;
				case SystemInformationParameterSourceType.LoggingActiveFlag:
					attributeValue = $"system.status_logging";
					break;
				case SystemInformationParameterSourceType.MediaAvailableFlag:
					attributeValue = $"system.status_media_ok";
					break;
				case SystemInformationParameterSourceType.VboFileName:
					attributeValue = $"media.filename.datalogger";
					break;
				case SystemInformationParameterSourceType.VideoFileName:
					attributeValue = $"media.filename.recorder";
					break;
				case SystemInformationParameterSourceType.CanFileName:
					attributeValue = $"media.filename.can";
					break;
			}
			return attributeValue;
		}

		/// <summary>
		/// Casts the parameter to a GPS source type and passes the acceleration, distance and speed
		/// units to the shared save routine.
		/// </summary>
		private static string GetVBoxSource(ParameterProperties parameterProperties)
		{
			return Settings.FileRoutines.Save.GetVBoxSource((GpsParameterSourceType)parameterProperties.Parameter, parameterProperties.AccelerationUnits, parameterProperties.DistanceUnits, parameterProperties.SpeedUnits);
		}
		#endregion
	}
}
