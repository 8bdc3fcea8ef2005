// Stand-in for the outside library's Racelogic.DataSource.DataFormat (not served by any registry).
// How a CAN signal's raw bits are read. FloatingPoint is another name for Float (32-bit IEEE).
namespace Racelogic.DataSource
{
    public enum DataFormat
    {
        Unsigned,
        Signed,
        OnesComplement,
        Float,
        Double,
        FloatingPoint = Float,
    }
}
