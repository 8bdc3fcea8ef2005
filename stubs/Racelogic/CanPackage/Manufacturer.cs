// Stand-in for the outside library's Racelogic.CanPackage.Manufacturer (not served by any registry).
using System.Collections.Generic;

namespace Racelogic.CanPackage
{
    /// <summary>
    /// A vehicle maker in the CAN database, with its models.
    /// </summary>
    public class Manufacturer
    {
        public string Name { get; set; }

        public List<Model> Models { get; } = new List<Model>();
    }
}
