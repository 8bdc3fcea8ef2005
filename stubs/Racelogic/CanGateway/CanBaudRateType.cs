// Stand-in for the outside library's Racelogic.CanGateway.CanBaudRateType (not served by any registry).
// Classic CAN bus speeds; each value is the speed in kbit/s, which is what a scene file stores as "rate".
namespace Racelogic.CanGateway
{
    /// <summary>
    /// Bus speed of a classic (non-FD) CAN bus. The callers spell the same speed in several ways,
    /// so each speed has one main name and the other spellings as aliases of the same value.
    /// </summary>
    public enum CanBaudRateType
    {
        /// <summary>The unit finds the bus speed by itself.</summary>
        Auto = 0,

        /// <summary>125 kbit/s.</summary>
        Low125 = 125,
        _125k = Low125,

        /// <summary>250 kbit/s.</summary>
        Medium250 = 250,
        _250k = Medium250,

        /// <summary>500 kbit/s.</summary>
        e500K = 500,
        High500 = e500K,
        Baud500k = e500K,
        _500k = e500K,

        /// <summary>1 Mbit/s.</summary>
        High1000 = 1000,
        Baud1M = High1000,
        BAUD_1M = High1000,
        NOMINAL_1000 = High1000,
        _1M = High1000,
        _1Mb = High1000,
    }
}
