/*
 * These tests check the scene extractor. MakeSceneFile builds a scene folder with a unit config, a
 * scene XML and an image, then packages it. Each test then extracts a file through Program.Main or
 * SceneExtractor and checks which files come out, or what a non-scene input prints.
 */
using System;
using System.IO;
using System.Xml.Linq;
using SceneReaderFramework;
using ZenveTec.Settings;
using Xunit;

namespace ZenveTec.Tests
{
    // Packaging raises the process-wide Tar.OnComplete event, so scene-file tests run one at a time.
    [Collection("scene files")]
    public class SceneReaderTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, so each test gets a fresh temporary folder, which
        /// Dispose removes with all its contents.
        /// </summary>
        private readonly string root = Directory.CreateTempSubdirectory("scenereader").FullName;

        public void Dispose() => Directory.Delete(root, true);

        // A scene folder as the editor writes one, packaged by the editor's own routine.
        internal static string MakeSceneFile(string root, string name = "test.VVHSN", ProductType product = ProductType.HD2)
        {
            // This is always root/scene, so a second call with the same root writes into the same
            // folder.
            string scene = Directory.CreateDirectory(Path.Combine(root, "scene")).FullName;
            new XElement("VBOXHD").Save(Path.Combine(scene, "VBOXHD.XML"));
            new XElement("SCENE", new XElement("Element", new XAttribute("Name", "gauge"))).Save(Path.Combine(scene, "SCENE.XML"));
            File.WriteAllBytes(Path.Combine(scene, "IMAGE001.PNG"), Image);
            string sceneFile = Path.Combine(root, name);
            Assert.True(FileRoutines.PackageSceneFile(scene, sceneFile, product));
            return sceneFile;
        }

        /// <summary>
        /// These bytes are compared byte for byte after extraction, so any change to image content
        /// during packaging or extraction fails the test.
        /// </summary>
        internal static readonly byte[] Image = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };

        [Fact]
        public void ExtractsSceneAndImageButNotTheUnitConfig()
        {
            string sceneFile = MakeSceneFile(root);
            string output = Directory.CreateDirectory(Path.Combine(root, "out")).FullName;

            Program.Main(new[] { sceneFile, output });

            Assert.Equal("gauge", XElement.Load(Path.Combine(output, "SCENE.XML")).Element("Element").Attribute("Name").Value);
            Assert.Equal(Image, File.ReadAllBytes(Path.Combine(output, "IMAGE001.PNG")));
            // VBOXHD.XML is packaged but must not come out, and its temporary VBOXHD.TEMP must not
            // be left behind either.
            Assert.False(File.Exists(Path.Combine(output, "VBOXHD.XML")));
            Assert.False(File.Exists(Path.Combine(output, "VBOXHD.TEMP")));
        }

        [Fact]
        public void AnInputThatIsNoSceneFileIsReportedNotThrown()
        {
            string notAScene = Path.Combine(root, "plain.txt");
            File.WriteAllText(notAScene, "not a scene file");
            string output = Directory.CreateDirectory(Path.Combine(root, "out")).FullName;
            // This leftover file lets the test show that a failed extraction still leaves no
            // VBOXHD.XML in the output.
            File.WriteAllText(Path.Combine(output, "VBOXHD.XML"), "left over");
            var printed = new StringWriter();
            // Console output is restored in finally, so a throwing call cannot leave later tests
            // writing into this StringWriter.
            TextWriter console = Console.Out;
            Console.SetOut(printed);
            try
            {
                new SceneExtractor().SceneFileExtractor(notAScene, output);
            }
            finally
            {
                Console.SetOut(console);
            }

            // The failure must appear only as printed text containing Exception, with no success
            // message.
            Assert.Contains("Exception", printed.ToString());
            Assert.DoesNotContain("File has been extracted", printed.ToString());
            Assert.False(File.Exists(Path.Combine(output, "VBOXHD.TEMP")));
            Assert.False(File.Exists(Path.Combine(output, "VBOXHD.XML")));
        }
    }
}
