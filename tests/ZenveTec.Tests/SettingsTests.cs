/*
 * Round-trips settings sections through the FileRoutines.Save writers and FileRoutines.Load
 * readers, and feeds the readers hand-made XML to check that they skip or report what they cannot
 * read. Write turns one writer call into the XElement the matching reader takes. Settings objects
 * learn the product through RequestProductMessage, which each test instance answers from its
 * product field until Dispose unregisters it. Culture-sensitive tests switch to de-DE and restore
 * the previous culture in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.DataSource;
using Racelogic.FileRoutines;
using Xunit;
using ZenveTec.Settings;

namespace ZenveTec.Tests
{
    // Each settings section goes from the program's settings object through its writer into
    // VBOXHD.XML and back through its reader. The whole-file Save.VBoxHdXml and Load.LoadUnitConfig
    // take ISceneSettings, whose CanvasSize is a WPF type that cannot load here, so each test calls
    // the section's own writer and reader (reached through InternalsVisibleTo).
    [Collection("product answer")]
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// The handler reads this field at each request, so a test must set it before building
        /// settings objects. It stays HD2 unless a test changes it.
        /// </summary>
        private ProductType product = ProductType.HD2;

        // The settings objects ask the rest of the program for the product; App answers that.
        public SettingsTests()
        {
            // The handler answers with r.product, the recipient's field as it is when the request
            // is made.
            WeakReferenceMessenger.Default.Register<SettingsTests, RequestProductMessage>(this, (r, m) => m.Reply(r.product));
        }

        /// <summary>
        /// The default messenger is shared, so an earlier test's instance left registered could
        /// still answer requests made during a later test.
        /// </summary>
        public void Dispose() => WeakReferenceMessenger.Default.UnregisterAll(this);

        /// <summary>
        /// The writer must be disposed before the text is read, which flushes what it buffered.
        /// Fragment conformance lets it write a lone element with no XML declaration, and
        /// XElement.Parse then needs exactly one top-level element.
        /// </summary>
        private static XElement Write(Action<XmlWriter> write)
        {
            var text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
            {
                write(writer);
            }

            return XElement.Parse(text.ToString());
        }

        /// <summary>
        /// Builds one geofence point from minutes of latitude and longitude, with a height of 0.
        /// </summary>
        private static Tuple<LatitudeMinutes, LongitudeMinutes, DistanceMetres> Point(double latitude, double longitude)
            => new((LatitudeMinutes)latitude, (LongitudeMinutes)longitude, (DistanceMetres)0.0);

        [Fact]
        public void GeofencingRegionsComeBackWithEveryPoint()
        {
            var saved = new VBoxSettings(true, false, false);
            saved.GeoFencing.SatelliteTimeout = 3000;
            saved.GeoFencing.Regions.Add(new KmlData("pits", new() { Point(3120.5, -60.25), Point(3121, -60), Point(3120, -59.5) }));

            var loaded = new VBoxSettings(true, false, false);
            FileRoutines.Load.LoadGeoFencing(Write(w => FileRoutines.Save.SaveGeoFencing(w, saved)), loaded);

            KmlData region = Assert.Single(loaded.GeoFencing.Regions);
            Assert.Equal("pits", region.Name);
            // Data is compared point by point, so the fractional minutes and negative longitudes
            // of all three points must come back exactly.
            Assert.Equal(saved.GeoFencing.Regions[0].Data, region.Data);
            // The satellite timeout reads back as an unsigned value, hence 3000u.
            Assert.Equal(3000u, loaded.GeoFencing.SatelliteTimeout);

            // The file is read the same on a machine whose decimal mark is a comma.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // The region text separates values with commas, as the next test's XML shows.
                // Under this culture, writer and reader must therefore still agree on the decimal
                // mark for the points to survive.
                CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
                loaded = new VBoxSettings(true, false, false);
                FileRoutines.Load.LoadGeoFencing(Write(w => FileRoutines.Save.SaveGeoFencing(w, saved)), loaded);
                Assert.Equal(saved.GeoFencing.Regions[0].Data, Assert.Single(loaded.GeoFencing.Regions).Data);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AGeofencingRegionWithoutAUsableNameIsSkippedAndTheOthersLoad()
        {
            // The first region has no name attribute and is dropped whole. The second keeps its
            // name, but its middle point has x for a longitude, so only the points with latitudes
            // 1 and 5 load.
            var element = XElement.Parse("<geofencing><region>(1,2,0),(3,4,0),(5,6,0)</region><region name=\"a\">(1,2,0),(3,x,0),(5,6,0)</region></geofencing>");
            var loaded = new VBoxSettings(true, false, false);

            FileRoutines.Load.LoadGeoFencing(element, loaded);

            KmlData region = Assert.Single(loaded.GeoFencing.Regions);
            Assert.Equal(new[] { 1.0, 5.0 }, region.Data.Select(p => (double)p.Item1));
        }

        [Fact]
        public void LapTimingSettingsComeBack()
        {
            var saved = new LapTimingSettings { UseSplitAsSecondStartLine = true, IgnoreStartLineCount = 2, IgnoreFinishLineCount = 3 };

            var loaded = new LapTimingSettings();
            var warnings = new List<string>();
            // Reader problems go into warnings instead of exceptions, and a clean round trip adds
            // none.
            FileRoutines.Load.LoadLapTiming(Write(w => FileRoutines.Save.SaveLapTiming(w, saved)), loaded, warnings);

            Assert.True(loaded.UseSplitAsSecondStartLine);
            Assert.Equal((2, 3), (loaded.IgnoreStartLineCount, loaded.IgnoreFinishLineCount));
            Assert.Empty(warnings);
        }

        [Fact]
        public void AnUnknownLapTimingElementIsReportedNotThrown()
        {
            var warnings = new List<string>();

            // Beacons and sectors are elements the reader does not know, so two warnings are
            // expected and the call must not throw.
            FileRoutines.Load.LoadLapTiming(XElement.Parse("<laptiming><beacons /><settings><sectors /></settings></laptiming>"), new LapTimingSettings(), warnings);

            Assert.Equal(2, warnings.Count);
        }

        [Fact]
        public void AnHd2AudioChannelComesBack()
        {
            var saved = new AudioSettings(true);
            saved.Right.AlcSensitivity = AlcSensitivityType.off;
            saved.Right.AlcGain = AlcGainType.MinusNinedB;

            var loaded = new AudioSettings(true);
            // Only the right channel is written, under the name r. LineLevel comes back true even
            // though the test never set it on the saved channel.
            FileRoutines.Load.LoadAudioChannel(Write(w => FileRoutines.Save.SaveAudioChannel(w, saved.Right, true, "r")), loaded);

            Assert.Equal((AlcSensitivityType.off, AlcGainType.MinusNinedB, (bool?)true),
                (loaded.Right.AlcSensitivity, loaded.Right.AlcGain, loaded.Right.LineLevel));
        }

        [Fact]
        public void Hd1AudioSettingsAreWrittenAndComeBack()
        {
            // The product is switched before the settings objects are built, so any product
            // request during construction or loading is answered with HD1.
            product = ProductType.HD1;
            var saved = new GeneralSettings(false, true, product: ProductType.HD1);
            saved.Audio.BitRateKb = 96;
            saved.Audio.SampleRateKb = 32;
            saved.Audio.Internal.AlcSensitivity = AlcSensitivityType.off;
            saved.Audio.Internal.AlcGain = AlcGainType.MinusNinedB;
            saved.Audio.External.AlcSensitivity = AlcSensitivityType.low;

            var loaded = new GeneralSettings(false, true, product: ProductType.HD1);
            FileRoutines.Load.LoadHd1AudioSettings(Write(w => FileRoutines.Save.SaveHd1AudioSettings(w, saved)), loaded);

            // Bit rate and sample rate read back as doubles, 96 and 32.
            Assert.Equal((96.0, 32.0), (loaded.Audio.BitRateKb, loaded.Audio.SampleRateKb));
            Assert.Equal((AlcSensitivityType.off, AlcGainType.MinusNinedB), (loaded.Audio.Internal.AlcSensitivity, loaded.Audio.Internal.AlcGain));
            Assert.Equal(AlcSensitivityType.low, loaded.Audio.External.AlcSensitivity);
        }

        [Theory]
        [InlineData("false")]
        [InlineData("off")]
        public void HdmiAudioTurnedOffIsReadForBothProducts(string audio)
        {
            // Mode starts as full so the test can check that reading the element changes only
            // IsAudioEnabled. Both spellings, false and off, must turn audio off.
            var settings = new GeneralSettings(false, true, product: ProductType.HD2);
            settings.Hdmi.Mode = HdmiMode.full;

            FileRoutines.Load.LoadHdmiSettings(XElement.Parse($"<hdmi mode=\"full\" audio=\"{audio}\" />"), settings);

            Assert.Equal(HdmiMode.full, settings.Hdmi.Mode);
            Assert.False(settings.Hdmi.IsAudioEnabled);
        }

        [Fact]
        public void LoggedObdSignalsComeBackWithTheirUnits()
        {
            var saved = new ObdSettings();
            // Pid 0x0A is the signal whose pressure units the next test checks. Here it is logged
            // in psi with priority 2.
            ObdSignal manifold = saved.AvailableSignals.First(s => s.Pid == 0x0A);
            manifold.Units = manifold.AvailableUnits.First(u => u.Item1 == ObdUnitTypes.PressurePsi);
            manifold.Priority = 2;
            saved.Signals.Add(manifold);
            var bluetooth = new BluetoothSettings();
            // The Bluetooth settings get the logged-signal count through a callback, so the count
            // follows saved.Signals.
            bluetooth.SetObdSignalSource(() => saved.Signals.Count);

            XElement bluetoothElement = Write(w => FileRoutines.Save.Bluetooth(w, bluetooth, saved, ProductType.HD2));
            // The datalogger channel the logger reads the OBD value from, with its scale as the
            // program writes it.
            var dataLogger = new XElement("datalogger", new XElement("vbo", new XElement("channel",
                new XAttribute("format", "FLOAT64: %8.2f"), new XAttribute("datasource", FileRoutines.Save.GetObdSource(saved.Signals.ToList(), manifold)))));
            // The loader joins the slot written in the Bluetooth element with the datalogger
            // channel. The FLOAT64 format %8.2f is where the expected two decimal places come
            // from, and psi must come back even though it is not the signal's default unit.
            List<ObdSignal> loaded = FileRoutines.Load.GetLoggedObdChannels(bluetoothElement, dataLogger, new ObdSettings());

            ObdSignal signal = Assert.Single(loaded);
            Assert.Equal((0x0A, (byte)2, ObdUnitTypes.PressurePsi, 2u), (signal.Pid, signal.Priority, signal.Units.Item1, signal.DecimalPlaces));
        }

        [Fact]
        public void ObdPressureUnitsConvertFromKilopascals()
        {
            ObdSignal manifold = new ObdSettings().AvailableSignals.First(s => s.Pid == 0x0A);
            double Factor(ObdUnitTypes unit) => manifold.AvailableUnits.First(u => u.Item1 == unit).Item2;

            // Each factor converts kilopascals to its unit: 100 kPa times about 0.145038 gives
            // 14.5038 psi to four places, times 0.01 gives 1 bar, and times 1 keeps 100 kPa.
            Assert.Equal(14.5038, 100 * Factor(ObdUnitTypes.PressurePsi), 4);
            Assert.Equal(1.0, 100 * Factor(ObdUnitTypes.PressureBar), 6);
            Assert.Equal(100.0, 100 * Factor(ObdUnitTypes.PressureKiloPascal), 6);
        }

        [Fact]
        public void ObdChannelsWithoutADataloggerKeepTheirDefaultUnits()
        {
            var bluetooth = XElement.Parse("<bluetooth><obd enable=\"true\"><channel slot=\"0\" pid=\"0x0D\" priority=\"1\" /><channel slot=\"1\" pid=\"zz\" /></obd></bluetooth>");

            // Slot 1 has pid zz, which cannot be read, so only slot 0 loads. With a null
            // datalogger element, its units stay at the default the test expects, Speed.
            ObdSignal signal = Assert.Single(FileRoutines.Load.GetLoggedObdChannels(bluetooth, null, new ObdSettings()));

            Assert.Equal(ObdUnitTypes.Speed, signal.Units.Item1);
        }

        [Fact]
        public void AdvancedLoggingConditionsComeBackWhateverTheMachineCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
                // The condition is formatted and parsed under de-DE, where current-culture
                // formatting would print 2.5 as 2,5. The bounds must still come back exactly.
                string evalfn = AdvancedLoggingComputed.FormatEvalFunction(LogCondition.between, 2.5, 10.25, LogAction.Stop, LogAction.Start);

                Assert.True(AdvancedLoggingComputed.ParseEvalFunction(evalfn, "log_start", out LogCondition condition, out double minimum, out double maximum, out LogAction trueAction, out LogAction falseAction));
                Assert.Equal((LogCondition.between, 2.5, 10.25, LogAction.Stop, LogAction.Start), (condition, minimum, maximum, trueAction, falseAction));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData("above(30)", "syslog")]
        [InlineData("above", "log_start")]
        [InlineData("sideways(30)", "log_start")]
        public void AnAdvancedLoggingConditionThatCannotBeReadIsRefused(string evalfn, string chngfn)
        {
            // Each case must be refused: an unexpected change function (syslog), a condition with
            // no bracketed value, and a condition name that is not a LogCondition.
            Assert.False(AdvancedLoggingComputed.ParseEvalFunction(evalfn, chngfn, out _, out _, out _, out _, out _));
        }
    }
}
