// Stand-in for the outside library's Racelogic.DataSource.PictureInPictureType (not served by any registry).
// The picture-in-picture cameras embedded in a scene; each value is the camera's index (1 or 2).
namespace Racelogic.DataSource
{
    public enum PictureInPictureType
    {
        /// <summary>The main camera, index 1.</summary>
        MasterEmbedded = 1,

        /// <summary>The second camera, index 2.</summary>
        SlaveEmbedded = 2,
    }
}
