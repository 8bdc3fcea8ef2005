// Stand-in for the outside library's Racelogic.FileRoutines.SplitFile (not served by any registry).
// Reads and writes a split file: the lap-timing gates as XML, in the shape the circuit database uses
// (<splitinfo> holding one element per gate, named after its SplitType, with name, lat, long, oldlat and
// oldlong attributes in minutes).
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
    public static class SplitFile
    {
        /// <summary>The gates read from a split file, and its name.</summary>
        public class LoadCompleteEventArgs : EventArgs
        {
            public LoadCompleteEventArgs(List<SplitPoint> splitPoints, string fileName)
            {
                SplitPoints = splitPoints;
                FileName = fileName;
            }

            public List<SplitPoint> SplitPoints { get; }

            public string FileName { get; }
        }

        /// <summary>
        /// Reads the gates of the file, in file order. Elements that name no SplitType (ignoring case) are
        /// skipped; a missing coordinate is 0. A file that is not a readable split file gives null.
        /// </summary>
        public static List<SplitPoint> LoadSynchronously(string fileName)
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

            XElement splitInfo = document.Root?.Name.LocalName == "splitinfo" ? document.Root : document.Descendants("splitinfo").FirstOrDefault();
            if (splitInfo == null)
            {
                return null;
            }

            var splits = new List<SplitPoint>();
            foreach (XElement gate in splitInfo.Elements())
            {
                if (!Enum.TryParse(gate.Name.LocalName, true, out SplitType type) || !Enum.IsDefined(typeof(SplitType), type))
                {
                    continue;
                }

                splits.Add(new SplitPoint(
                    type,
                    (string)gate.Attribute("name") ?? string.Empty,
                    (LongitudeMinutes)Number(gate, "long"),
                    (LatitudeMinutes)Number(gate, "lat"),
                    (LongitudeMinutes)Number(gate, "oldlong"),
                    (LatitudeMinutes)Number(gate, "oldlat")));
            }

            return splits;
        }

        /// <summary>Writes the gates to the file, replacing it.</summary>
        public static void Save(IList<SplitPoint> splits, string fileName)
        {
            var splitInfo = new XElement("splitinfo");
            foreach (SplitPoint split in splits)
            {
                splitInfo.Add(new XElement(
                    split.Type.ToString().ToLowerInvariant(),
                    new XAttribute("name", split.Name ?? string.Empty),
                    new XAttribute("lat", Text((double)split.LatitudeMinutes)),
                    new XAttribute("long", Text((double)split.LongitudeMinutes)),
                    new XAttribute("oldlat", Text((double)split.LatitudeMinutesMinus10)),
                    new XAttribute("oldlong", Text((double)split.LongitudeMinutesMinus10))));
            }

            new XDocument(splitInfo).Save(fileName);
        }

        private static double Number(XElement gate, string attribute)
        {
            return double.TryParse((string)gate.Attribute(attribute), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0.0;
        }

        private static string Text(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
