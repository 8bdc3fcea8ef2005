// Stand-in for the outside library's Racelogic.CanGateway.Modules (not served by any registry).
// The CAN modules found on the unit's bus. This stand-in has no connection to a unit, so it finds none.
using System.Collections.Generic;

namespace Racelogic.CanGateway
{
    public static class Modules
    {
        public static List<Module> List { get; } = new List<Module>();

        public class Module
        {
            public Module(int unitType)
            {
                UnitType = unitType;
            }

            /// <summary>The kind of module, as the unit reports it (for example 40 for a mini input module).</summary>
            public int UnitType { get; }
        }
    }
}
