using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Linq;
using Xunit;
using ZenveTec.Settings;

namespace ZenveTec.Tests
{
    [Collection("scene files")]
    public class ScenePackagingTests : IDisposable
    {
        private readonly string root = Directory.CreateTempSubdirectory("scenepackaging").FullName;

        public void Dispose() => Directory.Delete(root, true);

        [Fact]
        public void APackagedSceneIsUnpackagedWithAllItsFiles()
        {
            string sceneFile = SceneReaderTests.MakeSceneFile(root);
            string unpacked = Path.Combine(root, "unpacked");

            Assert.Equal(unpacked, FileRoutines.Load.UnpackageSceneFile(sceneFile, ProductType.HD2, unpacked));

            Assert.Equal("VBOXHD", XElement.Load(Path.Combine(unpacked, "VBOXHD.XML")).Name.LocalName);
            Assert.Equal("gauge", XElement.Load(Path.Combine(unpacked, "SCENE.XML")).Element("Element").Attribute("Name").Value);
            Assert.Equal(SceneReaderTests.Image, File.ReadAllBytes(Path.Combine(unpacked, "IMAGE001.PNG")));
            Assert.False(File.Exists(Path.Combine(unpacked, "VBOXHD.TAR")));
        }

        [Fact]
        public void AnHd1SceneIsEncryptedForHd1AndAnHd1ElementForHd2()
        {
            string hd1Scene = SceneReaderTests.MakeSceneFile(root, "test.HD1SN", ProductType.HD1);
            Assert.ThrowsAny<CryptographicException>(() => FileRoutines.Load.UnpackageSceneFile(hd1Scene, ProductType.HD2, Path.Combine(root, "asHd2")));
            FileRoutines.Load.UnpackageSceneFile(hd1Scene, ProductType.HD1, Path.Combine(root, "asHd1"));
            Assert.True(File.Exists(Path.Combine(root, "asHd1", "SCENE.XML")));

            Directory.Delete(Path.Combine(root, "scene"), true);
            string hd1Element = SceneReaderTests.MakeSceneFile(root, "test.EL2", ProductType.HD1);
            FileRoutines.Load.UnpackageSceneFile(hd1Element, ProductType.HD2, Path.Combine(root, "element"));
            Assert.True(File.Exists(Path.Combine(root, "element", "SCENE.XML")));
        }

        [Fact]
        public void ASecondPackageLeavesTheFirstSceneFileAsItWas()
        {
            string first = SceneReaderTests.MakeSceneFile(root, "first.VVHSN");
            byte[] firstBytes = File.ReadAllBytes(first);
            File.WriteAllText(Path.Combine(root, "scene", "SCENE.XML"), "<SCENE />");

            Assert.True(FileRoutines.PackageSceneFile(Path.Combine(root, "scene"), Path.Combine(root, "second.VVHSN"), ProductType.HD2));

            Assert.Equal(firstBytes, File.ReadAllBytes(first));
        }
    }
}
