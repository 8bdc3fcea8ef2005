// Stand-in for the outside library's Racelogic.CanPackage.CANPackage (not served by any registry).
// Loads the vehicle CAN database, a plain XML file kept in PackageLocation (layout below).
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Racelogic.DataSource;
using Racelogic.DataSource.CanFd;

namespace Racelogic.CanPackage
{
    /// <summary>
    /// Loads the vehicle CAN database. The file looks like this:
    /// <code>
    /// &lt;CanDatabase version="12" formatVersion="4"&gt;
    ///   &lt;Manufacturer name="Maker"&gt;
    ///     &lt;Model name="Model" baudRate="500"&gt;
    ///       &lt;ConnectionDetails&gt;OBD socket, pins 6 and 14&lt;/ConnectionDetails&gt;
    ///       &lt;Image file="model.jpg" url="https://example.org/model.jpg" /&gt;
    ///       &lt;Signal type="Engine speed" id="0x0C9" extended="false" startBit="24" length="16"
    ///               byteOrder="MSB" dataFormat="Unsigned" scale="0.25" offset="0"
    ///               minimum="0" maximum="16383" units="rpm" dlc="8" fd="false"
    ///               multiplexorType="None" multiplexor="" encryptedData="" notes="" /&gt;
    ///     &lt;/Model&gt;
    ///   &lt;/Manufacturer&gt;
    /// &lt;/CanDatabase&gt;
    /// </code>
    /// baudRate is in kbit/s; id and multiplexor are decimal or hex with a 0x prefix;
    /// encryptedData is base64; enum values are their names. Only "type" is required on a signal.
    /// The real package also looks for a newer database over the network; this stand-in never
    /// does and only reads what is already in PackageLocation.
    /// </summary>
    public static class CANPackage
    {
        /// <summary>File name of the database when no file name is given.</summary>
        private const string DefaultFileName = "VehicleDatabase.xml";

        /// <summary>
        /// Folder holding the database file and its "Images" folder.
        /// </summary>
        public static string PackageLocation { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CanPackage");

        /// <summary>
        /// Loads the database. With an empty file name the default file in PackageLocation is
        /// used: "VehicleDatabase.v{databaseFormat}.xml" when a format is asked for and that file
        /// exists, else "VehicleDatabase.xml"; a relative file name is taken from PackageLocation.
        /// Returns null when there is no such file, or when the file is written in a newer format
        /// than the one asked for. Throws InvalidDataException for a file that cannot be read.
        /// </summary>
        public static PackageData CheckForUpdatesAndLoad(string fileName, int? databaseFormat)
        {
            return Load(fileName, databaseFormat, true);
        }

        /// <summary>
        /// Same as CheckForUpdatesAndLoad, on a worker thread.
        /// </summary>
        public static Task<PackageData> CheckForUpdatesAndLoadAsync(string fileName, int? databaseFormat)
        {
            return Task.Run(() => Load(fileName, databaseFormat, true));
        }

        /// <summary>
        /// Same as CheckForUpdatesAndLoadAsync, but leaves out the signals sent in CAN FD frames.
        /// </summary>
        public static Task<PackageData> CheckForUpdatesAndLoadWithoutCanFDAsync(string fileName, int? databaseFormat)
        {
            return Task.Run(() => Load(fileName, databaseFormat, false));
        }

        private static PackageData Load(string fileName, int? databaseFormat, bool includeCanFd)
        {
            string path = ResolvePath(fileName, databaseFormat);
            if (!File.Exists(path))
            {
                return null;
            }

            XDocument document;
            try
            {
                document = XDocument.Load(path);
            }
            catch (XmlException e)
            {
                throw new InvalidDataException($"The CAN database '{path}' is not well-formed XML: {e.Message}", e);
            }

            try
            {
                PackageData data = ReadPackage(document.Root, includeCanFd);
                if (databaseFormat.HasValue && data.FileFormatVersion > databaseFormat.Value)
                {
                    return null;
                }

                return data;
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            {
                throw new InvalidDataException($"The CAN database '{path}' has a bad value: {e.Message}", e);
            }
        }

        private static string ResolvePath(string fileName, int? databaseFormat)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                return Path.IsPathRooted(fileName) ? fileName : Path.Combine(PackageLocation, fileName);
            }

            if (databaseFormat.HasValue)
            {
                string formatFile = Path.Combine(PackageLocation,
                    Path.GetFileNameWithoutExtension(DefaultFileName) + ".v" + databaseFormat.Value.ToString(CultureInfo.InvariantCulture) + Path.GetExtension(DefaultFileName));
                if (File.Exists(formatFile))
                {
                    return formatFile;
                }
            }

            return Path.Combine(PackageLocation, DefaultFileName);
        }

        private static PackageData ReadPackage(XElement root, bool includeCanFd)
        {
            if (root == null || root.Name.LocalName != "CanDatabase")
            {
                throw new FormatException("the root element must be CanDatabase");
            }

            var data = new PackageData
            {
                Version = ReadInt(root, "version", 0),
                FileFormatVersion = ReadInt(root, "formatVersion", 1),
            };

            foreach (XElement manufacturerElement in root.Elements("Manufacturer"))
            {
                var manufacturer = new Manufacturer { Name = (string)manufacturerElement.Attribute("name") ?? string.Empty };
                foreach (XElement modelElement in manufacturerElement.Elements("Model"))
                {
                    manufacturer.Models.Add(ReadModel(modelElement, includeCanFd));
                }

                data.Manufacturers.Add(manufacturer);
            }

            return data;
        }

        private static Model ReadModel(XElement element, bool includeCanFd)
        {
            var model = new Model
            {
                Name = (string)element.Attribute("name") ?? string.Empty,
                ConnectionDetails = (string)element.Element("ConnectionDetails"),
            };

            string baudRate = (string)element.Attribute("baudRate");
            if (baudRate != null)
            {
                int kbits = int.Parse(baudRate, NumberStyles.Integer, CultureInfo.InvariantCulture);
                if (!Enum.IsDefined(typeof(BaudRate), kbits))
                {
                    throw new FormatException($"model '{model.Name}' has an unknown baudRate {baudRate}");
                }

                model.BaudRate = (BaudRate)kbits;
            }

            foreach (XElement image in element.Elements("Image"))
            {
                model.Images.Add((string)image.Attribute("file") ?? string.Empty);
                model.ImageURLs.Add((string)image.Attribute("url"));
            }

            foreach (XElement signalElement in element.Elements("Signal"))
            {
                Signal signal = ReadSignal(signalElement);
                if (includeCanFd || !signal.DataFrame.IsFlexibleDataRate)
                {
                    model.Signals.Add(signal);
                }
            }

            return model;
        }

        private static Signal ReadSignal(XElement element)
        {
            string type = (string)element.Attribute("type");
            if (string.IsNullOrEmpty(type))
            {
                throw new FormatException("a Signal has no type");
            }

            var signal = new Signal
            {
                Type = type,
                Name = type,
                Notes = (string)element.Attribute("notes") ?? string.Empty,
                Units = (string)element.Attribute("units") ?? string.Empty,
                Identifier = ReadUInt(element, "id", 0),
                IsExtended = ReadBool(element, "extended", false),
                StartBit = ReadUInt(element, "startBit", 0),
                Length = ReadUInt(element, "length", 8),
                Scale = ReadDouble(element, "scale", 1),
                Offset = ReadDouble(element, "offset", 0),
                Minimum = ReadDouble(element, "minimum", 0),
                Maximum = ReadDouble(element, "maximum", 0),
                DataLengthCode = ReadUInt(element, "dlc", 8),
            };

            signal.IdFormat = signal.IsExtended ? IdFormatType.Extended : IdFormatType.Standard;
            signal.DataFrame.IsFlexibleDataRate = ReadBool(element, "fd", false);

            string text = (string)element.Attribute("byteOrder");
            if (!string.IsNullOrEmpty(text))
            {
                signal.ByteOrder = Enum.Parse<ByteOrder>(text, true);
            }

            text = (string)element.Attribute("dataFormat");
            if (!string.IsNullOrEmpty(text))
            {
                signal.DataFormat = Enum.Parse<DataFormat>(text, true);
            }

            text = (string)element.Attribute("multiplexorType");
            if (!string.IsNullOrEmpty(text))
            {
                signal.MultiplexorType = Enum.Parse<MultiplexorType>(text, true);
            }

            text = (string)element.Attribute("multiplexor");
            if (!string.IsNullOrEmpty(text))
            {
                signal.Multiplexor = ParseUInt(text);
            }

            text = (string)element.Attribute("encryptedData");
            if (!string.IsNullOrEmpty(text))
            {
                signal.EncryptedData = Convert.FromBase64String(text);
            }

            return signal;
        }

        private static int ReadInt(XElement element, string name, int fallback)
        {
            string text = (string)element.Attribute(name);
            return string.IsNullOrEmpty(text) ? fallback : int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static uint ReadUInt(XElement element, string name, uint fallback)
        {
            string text = (string)element.Attribute(name);
            return string.IsNullOrEmpty(text) ? fallback : ParseUInt(text);
        }

        /// <summary>Decimal, or hexadecimal with a 0x prefix ("0x7E0").</summary>
        private static uint ParseUInt(string text)
        {
            text = text.Trim();
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? uint.Parse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture)
                : uint.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static double ReadDouble(XElement element, string name, double fallback)
        {
            string text = (string)element.Attribute(name);
            return string.IsNullOrEmpty(text) ? fallback : double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static bool ReadBool(XElement element, string name, bool fallback)
        {
            string text = (string)element.Attribute(name);
            return string.IsNullOrEmpty(text) ? fallback : bool.Parse(text.Trim());
        }
    }
}
