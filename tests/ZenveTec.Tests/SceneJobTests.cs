/*
 * Tests the scene save and load routines of FileRoutines. They build SCENE.XML with CreateSceneXml
 * and CloseSceneXmlTags, pack a save folder into a scene or element file, unpack it again, and
 * read it with the scene reader's Program.Main. They also check that the text format attributes
 * written by SaveFormatFunction come back through ParseDynamicText. Each test works under its own
 * temporary root, which Dispose removes, and the helpers SceneXml and Text build the XML that the
 * assertions inspect.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Racelogic.Core;
using SceneReaderFramework;
using Xunit;
using ZenveTec.Settings;

namespace ZenveTec.Tests
{
    // The scene jobs of the editor through the save and load code they share with it. The
    // element writers and most readers take types that carry WPF points, sizes and colours, so
    // what runs here is the file around the elements and the parts that need none.
    [Collection("scene files")]
    public class SceneJobTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets a fresh root and the fixed
        /// subfolder names such as "save" never meet another test's files.
        /// </summary>
        private readonly string root = Directory.CreateTempSubdirectory("scenejobs").FullName;

        /// <summary>
        /// The recursive delete also removes the unpacked and read folders that the tests create
        /// under root.
        /// </summary>
        public void Dispose() => Directory.Delete(root, true);

        /// <summary>
        /// A minimal parameter holder, so a test can pick any source and parameter without needing
        /// an editor element.
        /// </summary>
        private sealed class Source : IParameterProperties
        {
            public ParameterSourceType ParameterSource { get; set; }
            public object Parameter { get; set; }
            public PerformanceTestDisplayType PerformanceTestDisplay { get; set; }
        }

        /// <summary>
        /// IntegerPlaces 3 and DecimalPlaces 2 are the defaults, and every other option keeps its
        /// enum default; the first text test expects "% 6.2lf" from exactly these.
        /// </summary>
        private sealed class Format : ITextFormatOptions
        {
            public bool AlwaysSigned { get; set; }
            public int IntegerPlaces { get; set; } = 3;
            public int DecimalPlaces { get; set; } = 2;
            public TextAlignmentType TextAlignment { get; set; }
            public DateFormatType DateFormat { get; set; }
            public LatLongFormatType LatLongFormat { get; set; }
            public PadCharacterType PadCharacter { get; set; }
            public TimeFormatType TimeFormat { get; set; }
            public bool DisplayInvalidDataAsZero { get; set; }
        }

        // SCENE.XML as VVBHD.SaveSceneXml opens and closes it around the scene's content.
        private static XElement SceneXml(object element, string unitCfgSection, string user, ProductType product, string folder = null)
        {
            // MemoryStream.ToArray still works after the writer has closed the stream, so the
            // bytes are read after the using block.
            var stream = new MemoryStream();
            // Both overloads get the same arguments; the folder one writes SCENE.XML into that
            // folder, which is loaded back from disk below.
            XmlWriter writer = folder == null
                ? FileRoutines.CreateSceneXml(stream, "V1.2.3", null, null, false, element, null, unitCfgSection, user, product)
                : FileRoutines.CreateSceneXml(folder, "V1.2.3", null, null, false, element, null, unitCfgSection, user, product);
            using (writer)
            {
                // An empty images element is written as the scene's content, so the tests can find
                // it under graphics/scene.
                writer.WriteStartElement("images");
                writer.WriteEndElement();
                // Closes the elements that CreateSceneXml left open; this runs inside the using
                // block, so it is written before the writer flushes.
                FileRoutines.CloseSceneXmlTags(writer);
            }

            return folder == null ? XElement.Parse(Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF')) : XElement.Load(Path.Combine(folder, "SCENE.XML"));
        }

        private static XElement Text(IParameterProperties source, ITextFormatOptions format)
        {
            // The result is parsed back, so the caller sees the attributes SaveFormatFunction
            // added to the text element, such as fmtfn and fmtstr.
            var xml = new StringBuilder();
            using (var writer = XmlWriter.Create(xml))
            {
                writer.WriteStartElement("text");
                writer.WriteAttributeString("name", "Text_1");
                FileRoutines.Save.SaveFormatFunction(writer, source, format);
                writer.WriteEndElement();
            }

            return XElement.Parse(xml.ToString());
        }

        [Fact]
        public void ASavedSceneIsOpenedAndReadByTheSceneReaderWithItsImages()
        {
            // The save's temporary folder: the unit configuration, the scene and its images.
            string save = Directory.CreateDirectory(Path.Combine(root, "save")).FullName;
            // The layout packed here: VBOXHD.XML, a SCENE.XML with a unitcfg section, and an
            // images folder holding one PNG.
            new XElement("RLCFG").Save(Path.Combine(save, "VBOXHD.XML"));
            SceneXml(null, "unitcfg", null, ProductType.HD2, save);
            Directory.CreateDirectory(Path.Combine(save, "images"));
            File.WriteAllBytes(Path.Combine(save, "images", "Gauge_1.png"), SceneReaderTests.Image);
            string sceneFile = Path.Combine(save, "Track day.VVHSN");

            // PackageSceneFile reports success with true.
            Assert.True(FileRoutines.PackageSceneFile(save, sceneFile, ProductType.HD2));

            // Open and Import unpack it and need the unit configuration and the images folder.
            string opened = FileRoutines.Load.UnpackageSceneFile(sceneFile, ProductType.HD2, Path.Combine(root, "Scene"));
            Assert.True(File.Exists(Path.Combine(opened, "VBOXHD.XML")));
            Assert.Equal(SceneReaderTests.Image, File.ReadAllBytes(Path.Combine(opened, "images", "Gauge_1.png")));
            XElement scene = XElement.Load(Path.Combine(opened, "SCENE.XML"));
            Assert.NotNull(scene.Element("unitcfg").Element("graphics").Element("scene").Element("images"));

            string read = Directory.CreateDirectory(Path.Combine(root, "read")).FullName;
            // The scene reader takes the scene file and an output folder, and must extract the
            // same image bytes that were packed.
            Program.Main(new[] { sceneFile, read });
            Assert.Equal(SceneReaderTests.Image, File.ReadAllBytes(Path.Combine(read, "images", "Gauge_1.png")));
        }

        [Fact]
        public void ALibraryElementOpensUnderEitherProductAndAWrongKeyLeavesNoTar()
        {
            string save = Directory.CreateDirectory(Path.Combine(root, "save")).FullName;
            // A non-null element makes this an element save; the last test shows that such a save
            // gets version 1.5 and no targets.
            SceneXml(new object(), "unitcfg", null, ProductType.HD1, save);
            Directory.CreateDirectory(Path.Combine(save, "images"));
            File.WriteAllBytes(Path.Combine(save, "images", "Multibar_1.png"), SceneReaderTests.Image);
            // The same save folder is packed twice for HD1, once with the element extension and
            // once with the scene extension.
            string elementFile = Path.Combine(root, "Rev bar" + FileRoutines.ElementFileExtension(ProductType.HD1));
            string sceneFile = Path.Combine(root, "Rev bar" + FileRoutines.SceneFileExtension(ProductType.HD1));
            Assert.True(FileRoutines.PackageSceneFile(save, elementFile, ProductType.HD1));
            Assert.True(FileRoutines.PackageSceneFile(save, sceneFile, ProductType.HD1));

            foreach (ProductType product in new[] { ProductType.HD1, ProductType.HD2 })
            {
                // The element file must unpack under HD1 and under HD2 alike, each into its own
                // folder.
                string opened = FileRoutines.Load.UnpackageSceneFile(elementFile, product, Path.Combine(root, "Element", product.ToString()));
                Assert.Equal(SceneReaderTests.Image, File.ReadAllBytes(Path.Combine(opened, "images", "Multibar_1.png")));
            }

            string wrong = Path.Combine(root, "asHd2");
            // A wrong key fails at the padding, or, when the garbage ends in valid padding, at the gzip read.
            Exception error = Record.Exception(() => FileRoutines.Load.UnpackageSceneFile(sceneFile, ProductType.HD2, wrong));
            Assert.True(error is CryptographicException || error is InvalidDataException, error?.ToString());
            // After the failure, no VBOXHD.TAR may be left behind in the output folder.
            Assert.False(File.Exists(Path.Combine(wrong, "VBOXHD.TAR")));
        }

        [Fact]
        public void EachLibraryFolderIsNamedAlikeWhenListedSavedOrDeletedAndMatchesOnlyItsLibrary()
        {
            // SavedLibrary finds an item's library by the start of its folder, LibraryElement names
            // the folder under en-GB, and saving and deleting name it without translation.
            ElementType[] libraries = { ElementType.Carousel, ElementType.Range, ElementType.Gauge, ElementType.GBall, ElementType.Graph, ElementType.Group, ElementType.Image, ElementType.Bar, ElementType.Scene, ElementType.Shape, ElementType.Text, ElementType.Track, ElementType.PiP, ElementType.ColourBlock };
            // The UI culture is changed only inside the try block and restored in finally, so
            // later tests on this thread see the original culture.
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            string[] folders;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-GB");
                folders = libraries.Select(l => l.LocalisedString()).ToArray();
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }

            // The untranslated names must equal the en-GB ones, so saving and deleting use the
            // same folder as listing.
            Assert.Equal(folders, libraries.Select(l => l.LocalisedString(false)));
            foreach (string folder in folders)
            {
                // Path.Combine("Library", f) has no trailing separator, so StartsWith also matches
                // name prefixes; if one library's folder name began with another's, two entries
                // would match and Assert.Single would fail.
                Assert.Single(folders, f => Path.Combine("Library", folder, "User").StartsWith(Path.Combine("Library", f)));
            }
        }

        [Fact]
        public void ATextFormatIsReadBackAsItWasWritten()
        {
            var speed = new Source { ParameterSource = ParameterSourceType.Gnss, Parameter = GpsParameterSourceType.Speed };
            // The two nulls fill ParseDynamicText's remaining parameters, which this parse does
            // not need.
            FileRoutines.Load.LoadTextResult text = FileRoutines.Load.ParseDynamicText(Text(speed, new Format()), null, null);

            Assert.Equal("Text_1", text.Name);
            Assert.Equal("float64", text.FormatFunction);
            Assert.Equal("% 6.2lf", text.FormatString);
            // With the default format the flags read 0x04; with DisplayInvalidDataAsZero set and
            // no decimals they read 0x00.
            Assert.Equal(0x04, text.Flags);

            text = FileRoutines.Load.ParseDynamicText(Text(speed, new Format { DisplayInvalidDataAsZero = true, DecimalPlaces = 0 }), null, null);
            Assert.Equal(0x00, text.Flags);
            // With DecimalPlaces 0, the format string carries no precision point.
            Assert.DoesNotContain(".", text.FormatString);

            var latitude = new Source { ParameterSource = ParameterSourceType.Gnss, Parameter = GpsParameterSourceType.Latitude };
            text = FileRoutines.Load.ParseDynamicText(Text(latitude, new Format { LatLongFormat = LatLongFormatType.DegMin }), null, null);
            // A latitude in degrees and minutes gets loc_dm and a signed four-digit degree field
            // followed by minutes to five decimals.
            Assert.Equal(("loc_dm", "%+04d°%08.5f'"), (text.FormatFunction, text.FormatString));
        }

        [Fact]
        public void ALapTimeFromTheLapTimerLosesItsValidPrefixWhenRead()
        {
            var lapTime = new Source { ParameterSource = ParameterSourceType.Oled, Parameter = OledParameterSourceType.CurrentLapTime };
            XElement written = Text(lapTime, new Format());

            FileRoutines.Load.LoadTextResult text = FileRoutines.Load.ParseDynamicText(written, null, null);

            // For the lap timer's current lap time the written fmtfn carries a valid_ prefix, and
            // the parsed FormatFunction is what follows it.
            Assert.StartsWith("valid_", written.Attribute("fmtfn").Value);
            Assert.Equal(written.Attribute("fmtfn").Value, "valid_" + text.FormatFunction);
            Assert.Equal(written.Attribute("fmtstr").Value, text.FormatString);
        }

        [Fact]
        public void AFormatForASourceWithoutOneIsRefusedBeforeAnythingIsWritten()
        {
            var none = new Source { ParameterSource = ParameterSourceType.None };
            var xml = new StringBuilder();
            using (var writer = XmlWriter.Create(xml))
            {
                writer.WriteStartElement("text");
                // The ArgumentException leaves the open element writable, and the empty attribute
                // list below shows that nothing was written before the throw.
                Assert.Throws<ArgumentException>(() => FileRoutines.Save.SaveFormatFunction(writer, none, new Format()));
                writer.WriteEndElement();
            }

            Assert.Empty(XElement.Parse(xml.ToString()).Attributes());
        }

        [Fact]
        public void TheSceneXmlHoldsTheSceneWhereTheLoaderLooksAndTargetsOnlyForAScene()
        {
            // A scene save for HD2 gives an RLCFG root at version 1.4, with a target whose
            // unit_type is VVBHD2.
            XElement scene = SceneXml(null, "unitcfg", null, ProductType.HD2);
            Assert.Equal("RLCFG", scene.Name.LocalName);
            Assert.Equal("1.4", scene.Attribute("version").Value);
            Assert.Equal("VVBHD2", scene.Element("targets").Element("target").Attribute("unit_type").Value);
            Assert.NotNull(scene.Element("unitcfg").Element("graphics").Element("scene"));

            // An element save under a securecfg section with user "GR" gives version 1.5, no
            // targets, and the user as an attribute of that section.
            XElement element = SceneXml(new object(), "securecfg", "GR", ProductType.HD1);
            Assert.Equal("1.5", element.Attribute("version").Value);
            Assert.Null(element.Element("targets"));
            Assert.Equal("GR", element.Element("securecfg").Attribute("user").Value);
            Assert.NotNull(element.Element("securecfg").Element("graphics").Element("scene"));
        }
    }
}
