// Stand-in for the outside library's Racelogic.DataSource.RacelogicDataFile (not served by any registry).
// Reads the text data files (logged runs and circuit outlines): sections headed "[name]", the channel names
// under "[column names]" and one line of space-separated values per sample under "[data]".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Racelogic.DataSource
{
    public static class RacelogicDataFile
    {
        /// <summary>The channels to read. Positions are stored in minutes, so Latitude and LatitudeMinutes
        /// (and Longitude and LongitudeMinutes) select the same channel.</summary>
        [Flags]
        public enum RequiredChannel
        {
            None = 0,
            Satellites = 1,
            Latitude = 2,
            LatitudeMinutes = Latitude,
            Longitude = 4,
            LongitudeMinutes = Longitude,
        }

        /// <summary>The channels to compute from the read ones (none is offered here).</summary>
        public enum RequiredCalculatedChannel
        {
            None,
        }

        /// <summary>One section of a file: its heading (as written, with the brackets) and its lines.</summary>
        public class Section
        {
            public Section(string name, List<string> lines)
            {
                Name = name;
                Lines = lines;
            }

            public string Name { get; }

            public List<string> Lines { get; }
        }

        public static class File
        {
            /// <summary>The channels read from a file, one entry per sample; a channel not asked for (or not in
            /// the file) is null.</summary>
            public class Data
            {
                public List<LatitudeMinutes> LatitudeMinutes { get; set; }

                public List<LongitudeMinutes> LongitudeMinutes { get; set; }

                public List<double> Satellites { get; set; }
            }
        }

        public class ParsedData
        {
            public File.Data Data { get; set; }
        }

        /// <summary>
        /// The sections of the file headed <paramref name="sectionName"/> (compared ignoring case), each with its
        /// non-empty lines, trimmed. A file that cannot be read has none.
        /// </summary>
        public static List<Section> ReadFileSection(string fileName, string sectionName)
        {
            var sections = new List<Section>();
            string[] lines;
            try
            {
                lines = System.IO.File.ReadAllLines(fileName);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                return sections;
            }

            Section current = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                {
                    current = string.Equals(line, sectionName, StringComparison.OrdinalIgnoreCase) ? new Section(line, new List<string>()) : null;
                    if (current != null)
                    {
                        sections.Add(current);
                    }
                }
                else if (current != null && line.Length != 0)
                {
                    current.Lines.Add(line);
                }
            }

            return sections;
        }

        /// <summary>
        /// Reads the required channels of every sample. The channel names come from "[column names]" (sats, lat,
        /// long), or, when the file has none, from the "[header]" lines in order (satellites, latitude,
        /// longitude). Lines with too few or unreadable values are skipped. A file without a "[data]" section, or
        /// that cannot be read, gives null.
        /// </summary>
        public static ParsedData LoadSynchronously(RequiredChannel channels, RequiredCalculatedChannel calculatedChannels, string fileName)
        {
            List<Section> data = ReadFileSection(fileName, "[data]");
            if (data.Count == 0)
            {
                return null;
            }

            List<string> names = ReadFileSection(fileName, "[column names]").FirstOrDefault()?.Lines
                .SelectMany(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).ToList()
                ?? ReadFileSection(fileName, "[header]").FirstOrDefault()?.Lines
                ?? new List<string>();

            int satellitesColumn = ColumnOf(names, "sats", "satellites");
            int latitudeColumn = ColumnOf(names, "lat", "latitude");
            int longitudeColumn = ColumnOf(names, "long", "longitude");

            bool wantSatellites = channels.HasFlag(RequiredChannel.Satellites) && satellitesColumn >= 0;
            bool wantLatitude = channels.HasFlag(RequiredChannel.Latitude) && latitudeColumn >= 0;
            bool wantLongitude = channels.HasFlag(RequiredChannel.Longitude) && longitudeColumn >= 0;
            var result = new File.Data
            {
                Satellites = wantSatellites ? new List<double>() : null,
                LatitudeMinutes = wantLatitude ? new List<LatitudeMinutes>() : null,
                LongitudeMinutes = wantLongitude ? new List<LongitudeMinutes>() : null,
            };

            int needed = Math.Max(wantSatellites ? satellitesColumn : -1, Math.Max(wantLatitude ? latitudeColumn : -1, wantLongitude ? longitudeColumn : -1)) + 1;
            foreach (string line in data.SelectMany(s => s.Lines))
            {
                string[] values = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (values.Length < needed)
                {
                    continue;
                }

                double satellites = 0.0, latitude = 0.0, longitude = 0.0;
                if ((wantSatellites && !TryNumber(values[satellitesColumn], out satellites))
                    || (wantLatitude && !TryNumber(values[latitudeColumn], out latitude))
                    || (wantLongitude && !TryNumber(values[longitudeColumn], out longitude)))
                {
                    continue;
                }

                result.Satellites?.Add(satellites);
                result.LatitudeMinutes?.Add((LatitudeMinutes)latitude);
                result.LongitudeMinutes?.Add((LongitudeMinutes)longitude);
            }

            return new ParsedData { Data = result };
        }

        private static int ColumnOf(List<string> names, string shortName, string longName)
        {
            return names.FindIndex(n => string.Equals(n, shortName, StringComparison.OrdinalIgnoreCase) || string.Equals(n, longName, StringComparison.OrdinalIgnoreCase));
        }

        private static bool TryNumber(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
