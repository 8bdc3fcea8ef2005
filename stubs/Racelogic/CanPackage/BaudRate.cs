// Stand-in for the outside library's Racelogic.CanPackage.BaudRate (not served by any registry).
// Bus speed of a vehicle model in the CAN database; each value is the speed in kbit/s.
namespace Racelogic.CanPackage
{
    /// <summary>
    /// Bus speed that a vehicle model's CAN signals are sent at. The callers use two spellings,
    /// so the second is an alias of the same value.
    /// </summary>
    public enum BaudRate
    {
        _125K = 125,
        LowSpeed125k = _125K,

        _250K = 250,
        Medium250k = _250K,

        _500K = 500,

        _1M = 1000,
        HighSpeed1M = _1M,
    }
}
