/*
 * Checks that packaging a second scene from the same folder, after SCENE.XML is rewritten, leaves
 * every byte of the earlier scene file unchanged.
 */
using System;
using System.IO;
using Xunit;
using ZenveTec.Settings;

namespace ZenveTec.Tests
{
    /// <summary>
    /// This shares its collection name with SceneReaderTests, so xUnit never runs the two classes
    /// in parallel.
    /// </summary>
    [Collection("scene files")]
    public class ScenePackagingTests : IDisposable
    {
        private readonly string root = Directory.CreateTempSubdirectory("scenepackaging").FullName;

        public void Dispose() => Directory.Delete(root, true);

        [Fact]
        public void ASecondPackageLeavesTheFirstSceneFileAsItWas()
        {
            string first = SceneReaderTests.MakeSceneFile(root, "first.VVHSN");
            byte[] firstBytes = File.ReadAllBytes(first);
            // This overwrites the scene folder that MakeSceneFile built, so the second package
            // differs in content from the first.
            File.WriteAllText(Path.Combine(root, "scene", "SCENE.XML"), "<SCENE />");

            Assert.True(FileRoutines.PackageSceneFile(Path.Combine(root, "scene"), Path.Combine(root, "second.VVHSN"), ProductType.HD2));

            Assert.Equal(firstBytes, File.ReadAllBytes(first));
        }
    }
}
