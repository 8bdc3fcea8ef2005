// Stand-in for the outside library's Racelogic.CanPackage.Signal (not served by any registry).
using Racelogic.DataSource.CanFd;

namespace Racelogic.CanPackage
{
    /// <summary>
    /// A CAN signal of a vehicle model in the CAN database. Type is the signal's name in the
    /// database (for example "Engine speed"); Notes is free text about it.
    /// </summary>
    public class Signal : CanFdFullSignal
    {
        public string Type { get; set; }

        public string Notes { get; set; }
    }
}
