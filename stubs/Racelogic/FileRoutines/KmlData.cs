// Stand-in for the outside library's Racelogic.FileRoutines.KmlData (not served by any registry).
// One named KML placemark: its points as (latitude, longitude, distance) triples.
using System;
using System.Collections.Generic;
using Racelogic.DataSource;

namespace Racelogic.FileRoutines
{
    public class KmlData
    {
        public KmlData(string name, List<Tuple<LatitudeMinutes, LongitudeMinutes, DistanceMetres>> data)
        {
            Name = name;
            Data = data ?? new List<Tuple<LatitudeMinutes, LongitudeMinutes, DistanceMetres>>();
        }

        public string Name { get; }

        public List<Tuple<LatitudeMinutes, LongitudeMinutes, DistanceMetres>> Data { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
