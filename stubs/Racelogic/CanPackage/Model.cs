// Stand-in for the outside library's Racelogic.CanPackage.Model (not served by any registry).
using System.Collections.Generic;

namespace Racelogic.CanPackage
{
    /// <summary>
    /// A vehicle model in the CAN database: its bus speed, how to connect to it and its signals.
    /// </summary>
    public class Model
    {
        public string Name { get; set; }

        public BaudRate BaudRate { get; set; } = BaudRate._500K;

        /// <summary>Free text telling where to connect to the vehicle's bus.</summary>
        public string ConnectionDetails { get; set; }

        /// <summary>Image file names, relative to the "Images" folder of the package location.</summary>
        public List<string> Images { get; } = new List<string>();

        /// <summary>Links that go with Images, index for index; null where an image has none.</summary>
        public List<string> ImageURLs { get; } = new List<string>();

        public List<Signal> Signals { get; } = new List<Signal>();
    }
}
