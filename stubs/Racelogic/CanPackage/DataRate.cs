// Stand-in for the outside library's Racelogic.CanPackage.DataRate (not served by any registry).
// Data-phase bit rate of a CAN FD bus; each value is the rate in kbit/s (FactoryBaud: the unit's own default).
namespace Racelogic.CanPackage
{
    /// <summary>
    /// Data-phase bit rate of a CAN FD bus. The callers use two spellings for each rate, so the
    /// second spelling is an alias of the same value.
    /// </summary>
    public enum DataRate
    {
        /// <summary>The rate the unit was set to in the factory.</summary>
        FactoryBaud = 0,

        Baud500K = 500,
        BaudRate500Kbps = Baud500K,

        Baud1000K = 1000,
        BaudRate1Mpbs = Baud1000K,

        Baud2000K = 2000,
        BaudRate2Mbps = Baud2000K,

        Baud4000K = 4000,
        BaudRate4Mbps = Baud4000K,
        FourMb = Baud4000K,

        Baud5000K = 5000,
        BaudRate5Mbps = Baud5000K,

        Baud8000K = 8000,
        BaudRate8Mbps = Baud8000K,

        Baud10000K = 10000,
        BaudRate10Mbps = Baud10000K,
    }
}
