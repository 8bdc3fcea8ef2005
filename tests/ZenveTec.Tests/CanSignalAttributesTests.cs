/*
 * Round-trip test of the CAN FD signal attribute text. Helper writes a signal's attributes for an
 * HD2 product as one string, and FileRoutines.Load parses that string back into a fresh signal;
 * every field written must come back unchanged.
 */
using Racelogic.DataSource;
using Racelogic.DataSource.CanFd;
using Xunit;
using ZenveTec.Settings;

namespace ZenveTec.Tests
{
    public class CanSignalAttributesTests
    {
        // The attributes written for a multiplexor signal into VBOXHD.XML are read back by the
        // loader as the same signal, for each data format and both byte orders.
        [Theory]
        [InlineData(DataFormat.Signed, ByteOrder.Intel)]
        [InlineData(DataFormat.OnesComplement, ByteOrder.LSB)]
        [InlineData(DataFormat.Unsigned, ByteOrder.LSB)]
        [InlineData(DataFormat.Double, ByteOrder.Intel)]
        public void WrittenAttributesAreReadBackAsTheSameSignal(DataFormat format, ByteOrder byteOrder)
        {
            // Every field checked below is set here except the identifier, which the loader takes
            // from the VciBin rather than from the attribute text.
            var written = new CanFdFullSignal { DataFormat = format, ByteOrder = byteOrder, Length = 12, StartBit = 12, Scale = 0.5, Offset = -3, Minimum = -10, Maximum = 100, DataLengthCode = 8 };
            string attributes = Helper.GetSignalAttributesAsString(written, ProductType.HD2);

            var read = new CanFdFullSignal();
            // The loader reports success through its return value and fills read through the ref
            // argument. The VciBin's second argument is 0x123 with the top bit set, which the last
            // assertion reads back as extended identifier 0x123.
            Assert.True(FileRoutines.Load.LoadSignalAttributesFromString(attributes, new VciBin(0, unchecked((int)0x80000123), 8, "bus"), ref read, ProductType.HD2));

            Assert.Equal((format, byteOrder, 12u, 12u, 0.5, -3d), (read.DataFormat, read.ByteOrder, read.Length, read.StartBit, read.Scale, read.Offset));
            Assert.Equal((-10d, 100d), (read.Minimum, read.Maximum));
            Assert.Equal((true, 0x123u), (read.IsExtended, read.Identifier));
        }
    }
}
