// Stand-in for the outside library's Racelogic.CanGateway configuration classes (not served by any
// registry): the settings of the two buses of a CAN gateway (the logger's bus and the vehicle's bus),
// written as an encrypted configuration file for the gateway.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Racelogic.Core;

namespace Racelogic.CanGateway
{
    /// <summary>The logger's bus: its speed.</summary>
    public class DefaultRacelogicBusSettings
    {
        public DefaultRacelogicBusSettings(CanBaudRateType baudRate)
        {
            BaudRate = baudRate;
        }

        public CanBaudRateType BaudRate { get; }
    }

    /// <summary>The vehicle's bus: its speed, whether the gateway acknowledges frames, whether it terminates
    /// the bus, and the frame identifiers it passes on (null for all).</summary>
    public class VehicleBusSettings
    {
        public VehicleBusSettings(CanBaudRateType baudRate, bool sendAcknowledge, bool isTerminated, IList<uint> passedIdentifiers)
        {
            BaudRate = baudRate;
            SendAcknowledge = sendAcknowledge;
            IsTerminated = isTerminated;
            PassedIdentifiers = passedIdentifiers;
        }

        public CanBaudRateType BaudRate { get; }

        public bool SendAcknowledge { get; }

        public bool IsTerminated { get; }

        public IList<uint> PassedIdentifiers { get; }
    }

    /// <summary>The configuration lines of the logger's bus.</summary>
    public class DefaultRacelogicCanBusContentProvider
    {
        private readonly DefaultRacelogicBusSettings settings;

        public DefaultRacelogicCanBusContentProvider(DefaultRacelogicBusSettings settings)
        {
            this.settings = settings;
        }

        internal IEnumerable<string> GetLines()
        {
            yield return "[LoggerBus]";
            yield return "BaudRate=" + ((int)settings.BaudRate).ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The configuration lines of the vehicle's bus.</summary>
    public class VehicleCanBusContentProvider
    {
        private readonly VehicleBusSettings settings;

        public VehicleCanBusContentProvider(VehicleBusSettings settings)
        {
            this.settings = settings;
        }

        internal IEnumerable<string> GetLines()
        {
            yield return "[VehicleBus]";
            yield return "BaudRate=" + ((int)settings.BaudRate).ToString(CultureInfo.InvariantCulture);
            yield return "Acknowledge=" + (settings.SendAcknowledge ? "1" : "0");
            yield return "Terminated=" + (settings.IsTerminated ? "1" : "0");
            yield return "PassedIdentifiers=" + (settings.PassedIdentifiers == null ? "all" : string.Join(",", settings.PassedIdentifiers.Select(id => id.ToString("X", CultureInfo.InvariantCulture))));
        }
    }

    /// <summary>The whole gateway configuration: the logger's bus, then the vehicle's bus.</summary>
    public class CanGateWaySettings
    {
        private readonly DefaultRacelogicCanBusContentProvider loggerBus;
        private readonly VehicleCanBusContentProvider vehicleBus;

        public CanGateWaySettings(DefaultRacelogicCanBusContentProvider loggerBus, VehicleCanBusContentProvider vehicleBus)
        {
            this.loggerBus = loggerBus;
            this.vehicleBus = vehicleBus;
        }

        internal string GetText()
        {
            return string.Join("\r\n", loggerBus.GetLines().Concat(vehicleBus.GetLines())) + "\r\n";
        }
    }

    /// <summary>Writes a gateway configuration as a TripleDES-encrypted file.</summary>
    public class TripleDesEncryptedWriter
    {
        private const string FileName = "CanGateway.cfg";

        /// <summary>Writes the configuration into <paramref name="folder"/> (replacing an older one) and returns
        /// the full name of the file.</summary>
        public string Save(string folder, CanGateWaySettings settings)
        {
            string fileName = Path.Combine(folder, FileName);
            using var text = new MemoryStream(Encoding.ASCII.GetBytes(settings.GetText()));
            new TripleDESEncryption().Encrypt(text, fileName);
            return fileName;
        }
    }
}
