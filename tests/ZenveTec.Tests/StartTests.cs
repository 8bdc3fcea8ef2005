using Xunit;
using ZenveTec.Settings;

namespace ZenveTec.Tests
{
    /// <summary>
    /// The start's rule for a scene file given on the command line: App opens it for the product
    /// its extension names, and ignores any other file.
    /// </summary>
    public class StartTests
    {
        [Theory]
        [InlineData("Track day.VVHSN", ProductType.HD2)]
        [InlineData("track day.vvhsn", ProductType.HD2)]
        [InlineData("Karting.HD1SN", ProductType.HD1)]
        [InlineData("karting.Hd1Sn", ProductType.HD1)]
        [InlineData("gauge.EL2", ProductType.None)]
        [InlineData("notes.txt", ProductType.None)]
        [InlineData("VVHSN", ProductType.None)]
        public void ACommandLineSceneFileGivesTheProductOfItsExtension(string file, ProductType expected)
        {
            Assert.Equal(expected, FileRoutines.GetProductTypeFromSceneName(file));
        }
    }
}
