// Stand-in for the outside library's Racelogic.DataSource.CanFd.IdFormatType (not served by any registry).
// The identifier format of a CAN frame: 11-bit (standard) or 29-bit (extended).
namespace Racelogic.DataSource.CanFd
{
    public enum IdFormatType
    {
        Standard,
        Extended,
    }
}
