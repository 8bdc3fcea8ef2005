// Stand-in for the outside library's Racelogic.DataSource.CanFd.IdFormatType (not served by any registry).
// The identifier format of a CAN frame: 11-bit (standard) or 29-bit (extended), the OBD-II and J1939 uses of
// them, either size (flexible), and the CAN FD frames with an 11-bit or 29-bit identifier.
namespace Racelogic.DataSource.CanFd
{
    public enum IdFormatType
    {
        Standard,
        Extended,
        OBD2,
        J1939,
        Flexible,
        StandardFd,
        ExtendedFd,
    }
}
