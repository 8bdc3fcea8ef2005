// Stand-in for the outside library's Racelogic.DataSource.Union (not served by any registry).
// A 32-bit value seen as a whole or as its four bytes, least significant first (little-endian machine).
using System.Runtime.InteropServices;

namespace Racelogic.DataSource
{
    [StructLayout(LayoutKind.Explicit)]
    public struct Union
    {
        [FieldOffset(0)]
        public uint utemp;

        [FieldOffset(0)]
        public byte b0_LSB;

        [FieldOffset(1)]
        public byte b1;

        [FieldOffset(2)]
        public byte b2;

        [FieldOffset(3)]
        public byte b3_MSB;
    }
}
