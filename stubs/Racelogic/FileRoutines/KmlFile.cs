// Stand-in for the outside library's Racelogic.FileRoutines.KmlFile (not served by any registry).
// Reads the placemarks of a KML file (points, paths and polygon outlines) into KmlData.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Racelogic.DataSource;

namespace Racelogic.FileRoutines
{
    public static class KmlFile
    {
        /// <summary>The placemarks read from a KML file (null when it could not be read).</summary>
        public class LoadCompleteEventArgs : EventArgs
        {
            public LoadCompleteEventArgs(List<KmlData> data, string fileName)
            {
                Data = data;
                FileName = fileName;
            }

            public List<KmlData> Data { get; }

            public string FileName { get; }
        }

        /// <summary>
        /// Reads every Placemark of the file (in any KML namespace) that holds coordinates. KML gives
        /// "longitude,latitude[,altitude]" in degrees; they become latitude and longitude in minutes
        /// (degrees x 60). KML carries no radius, so the distance of each point is 0 (the altitude is ignored).
        /// A polygon's closing point, which repeats the first, is dropped. A file that is not readable
        /// KML gives null.
        /// </summary>
        public static List<KmlData> LoadSynchronously(string fileName)
        {
            XDocument document;
            try
            {
                document = XDocument.Load(fileName);
            }
            catch (Exception ex) when (ex is IOException || ex is XmlException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                return null;
            }

            var result = new List<KmlData>();
            foreach (XElement placemark in document.Descendants().Where(e => e.Name.LocalName == "Placemark"))
            {
                // For a polygon only its outer boundary counts; paths and points have a single coordinates element.
                XElement coordinates = placemark.Descendants().FirstOrDefault(e => e.Name.LocalName == "outerBoundaryIs")?
                    .Descendants().FirstOrDefault(e => e.Name.LocalName == "coordinates")
                    ?? placemark.Descendants().FirstOrDefault(e => e.Name.LocalName == "coordinates");
                if (coordinates == null)
                {
                    continue;
                }

                List<Tuple<LatitudeMinutes, LongitudeMinutes, DistanceMetres>> points = ParseCoordinates(coordinates.Value);
                if (points.Count == 0)
                {
                    continue;
                }

                // A placemark without a name gets an empty one; callers choose their own.
                string name = placemark.Elements().FirstOrDefault(e => e.Name.LocalName == "name")?.Value.Trim() ?? string.Empty;
                result.Add(new KmlData(name, points));
            }

            return result;
        }

        private static List<Tuple<LatitudeMinutes, LongitudeMinutes, DistanceMetres>> ParseCoordinates(string text)
        {
            var points = new List<Tuple<LatitudeMinutes, LongitudeMinutes, DistanceMetres>>();
            var degrees = new List<(double Latitude, double Longitude)>();

            // Tuples are separated by white space; the numbers inside a tuple by commas.
            foreach (string tuple in text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = tuple.Split(',');
                if (parts.Length < 2
                    || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude)
                    || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude)
                    || Math.Abs(latitude) > 90.0 || Math.Abs(longitude) > 180.0)
                {
                    continue;
                }

                degrees.Add((latitude, longitude));
            }

            if (degrees.Count > 2 && degrees[0] == degrees[degrees.Count - 1])
            {
                degrees.RemoveAt(degrees.Count - 1);
            }

            foreach ((double latitude, double longitude) in degrees)
            {
                points.Add(new Tuple<LatitudeMinutes, LongitudeMinutes, DistanceMetres>((LatitudeMinutes)(latitude * 60.0), (LongitudeMinutes)(longitude * 60.0), (DistanceMetres)0.0));
            }

            return points;
        }
    }
}
