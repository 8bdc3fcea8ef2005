// Stand-in for the outside library's Racelogic.DataSource.ByteOrder (not served by any registry).
// How a CAN signal's bytes are laid out. The code reads the scene file's byte-order bit as MSB and writes it
// for Intel, so MSB is another name for Intel; LSB is the other (network) order.
namespace Racelogic.DataSource
{
    public enum ByteOrder
    {
        Intel,
        LSB,
        MSB = Intel,
    }
}
