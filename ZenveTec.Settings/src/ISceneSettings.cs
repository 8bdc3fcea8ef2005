/*
 * Describes, as properties, what a scene carries: canvas size, CAN, OBD, lap-timing, general,
 * performance-test and picture-in-picture settings, flags for required heart-rate and combo data,
 * maths channels, and the elements, signals and channels loaded from scene XML.
 */
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;

namespace ZenveTec.Settings
{
	public interface ISceneSettings
	{
		/// <summary>
		/// Static default shared by all implementers; the picture-in-picture elements are built
		/// against this 1920x1080 size.
		/// </summary>
		public static readonly Size DefaultCanvasSize = new (1920, 1080);
		Size CanvasSize { get; }
		bool ComboGRequired { get; }
		CanSettings CanSettings { get; }
		CanSettings CanSettings2 { get; }
		GeneralSettings GeneralSettings { get; }
		bool HrmBpmRequired { get; }
		bool HrmFlagsRequired { get; }
		bool HrmJoulesRequired { get; }
		LapTimingSettings LapTimingSettings { get; }
		List<IMathsChannel> MathsChannels { get; }
		IList<IMathsChannel> LoadedMathsChannels { get; }
		List<XElement> DataLoggerExtraChannels { get; }
		IList<CanSignal> LoadedCanSignals { get; }
		IList<CanSignal> LoadedCanSignals2 { get; }
		ObdSettings ObdSettings { get; }
		IPerformanceTestSettings PerformanceTestSettings { get; }
		PictureInPictureProperties PictureInPictureSettings { get; }
		SceneElementSections LoadedSceneElements { get; }
		XElement LoadedLapTimingElement { get; set; }
		IReadOnlyList<ISceneElement> AvailableElements { get; }
	}
}
