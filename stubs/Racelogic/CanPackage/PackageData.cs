// Stand-in for the outside library's Racelogic.CanPackage.PackageData (not served by any registry).
// The whole vehicle CAN database as read by CANPackage: its version and the manufacturers in it.
using System.Collections.Generic;

namespace Racelogic.CanPackage
{
    public class PackageData
    {
        /// <summary>Version (release number) of the database content.</summary>
        public int Version { get; set; }

        /// <summary>Version of the file layout the database was written in.</summary>
        public int FileFormatVersion { get; set; }

        public List<Manufacturer> Manufacturers { get; } = new List<Manufacturer>();
    }
}
