// Stand-in for the outside library's Racelogic.FileRoutines.CanDataBase (not served by any registry).
// Reads and writes CAN databases in the DBC text format; a load reports its signals through LoadComplete.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Racelogic.DataSource;

namespace Racelogic.FileRoutines
{
    /// <summary>
    /// A DBC file is read for its messages (BO_), their signals (SG_) and the float/double value
    /// types (SIG_VALTYPE_); other lines are skipped. Each signal takes its message's identifier
    /// (bit 31 marks an extended one), data length and name, the name as its Group.
    /// </summary>
    public static class CanDataBase
    {
        public enum FileType
        {
            CanDbc,
        }

        /// <summary>
        /// Raised when a load ends. CanSignals is null when the file could not be read.
        /// </summary>
        public static event EventHandler<LoadCompleteEventArgs> LoadComplete;

        private static readonly Regex MessageLine = new Regex(@"^BO_\s+(\d+)\s+(\w+)\s*:\s*(\d+)");

        private static readonly Regex SignalLine = new Regex(
            @"^SG_\s+(\w+)\s*(M|m\d+)?\s*:\s*(\d+)\|(\d+)@([01])([+-])\s*\(([^,]+),([^)]+)\)\s*\[([^|]+)\|([^\]]+)\]\s*""([^""]*)""");

        private static readonly Regex ValueTypeLine = new Regex(@"^SIG_VALTYPE_\s+(\d+)\s+(\w+)\s*:\s*([12])");

        /// <summary>
        /// Reads the DBC text in <paramref name="data"/>, named <paramref name="fileName"/> (the
        /// event's TheFile, null when there is no name), and raises LoadComplete with its signals.
        /// </summary>
        public static void Load(string fileName, Stream data)
        {
            Collection<CanFullSignal> signals;
            try
            {
                using var reader = new StreamReader(data, Encoding.UTF8, true, 1024, leaveOpen: true);
                signals = Read(reader);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is IOException)
            {
                signals = null;
            }

            LoadComplete?.Invoke(null, new LoadCompleteEventArgs(signals, string.IsNullOrEmpty(fileName) ? null : new FileInfo(fileName)));
        }

        /// <summary>
        /// Writes the signals as a DBC file, one message for each identifier.
        /// </summary>
        public static void SaveDbc(Collection<CanFullSignal> signals, string fileName)
        {
            File.WriteAllText(fileName, ToDbcText(signals));
        }

        /// <summary>
        /// The signals as DBC text: a message for each identifier, named after its first signal's
        /// Group (or "Message_" and the identifier when that has none).
        /// </summary>
        private static string ToDbcText(IEnumerable<CanFullSignal> signals)
        {
            var text = new StringBuilder();
            text.AppendLine("VERSION \"\"");
            text.AppendLine();
            text.AppendLine("NS_ :");
            text.AppendLine();
            text.AppendLine("BS_:");
            text.AppendLine();
            text.AppendLine("BU_:");
            var valueTypes = new StringBuilder();
            foreach (IGrouping<uint, CanFullSignal> message in signals.GroupBy(RawIdentifier))
            {
                CanFullSignal first = message.First();
                string name = string.IsNullOrEmpty(first.Group) ? "Message_" + message.Key.ToString(CultureInfo.InvariantCulture) : Regex.Replace(first.Group, @"\W", "_");
                text.AppendLine();
                text.AppendLine($"BO_ {message.Key} {name}: {first.DataLengthCode} Vector__XXX");
                foreach (CanFullSignal signal in message)
                {
                    string multiplexing = signal.MultiplexorType == MultiplexorType.Multiplexor ? " M"
                        : signal.MultiplexorType == MultiplexorType.Multiplexed ? " m" + ((uint)(signal.Multiplexor ?? 0)).ToString(CultureInfo.InvariantCulture)
                        : string.Empty;
                    string order = signal.ByteOrder == ByteOrder.Intel ? "1" : "0";
                    string sign = signal.DataFormat == DataFormat.Unsigned ? "+" : "-";
                    text.AppendLine(string.Format(CultureInfo.InvariantCulture,
                        " SG_ {0}{1} : {2}|{3}@{4}{5} ({6},{7}) [{8}|{9}] \"{10}\" Vector__XXX",
                        signal.Name, multiplexing, signal.StartBit, signal.Length, order, sign,
                        signal.Scale, signal.Offset, signal.Minimum, signal.Maximum, signal.Units));
                    if (signal.DataFormat == DataFormat.Float || signal.DataFormat == DataFormat.Double)
                    {
                        valueTypes.AppendLine($"SIG_VALTYPE_ {message.Key} {signal.Name} : {(signal.DataFormat == DataFormat.Float ? 1 : 2)};");
                    }
                }
            }

            if (valueTypes.Length > 0)
            {
                text.AppendLine();
                text.Append(valueTypes);
            }

            return text.ToString();
        }

        private static uint RawIdentifier(CanFullSignal signal)
        {
            return signal.IsExtended ? signal.Identifier | 0x80000000 : signal.Identifier;
        }

        private static Collection<CanFullSignal> Read(TextReader reader)
        {
            var signals = new Collection<CanFullSignal>();
            var byMessage = new Dictionary<(uint, string), CanFullSignal>();
            uint rawId = 0;
            uint dlc = 8;
            string messageName = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                Match match;
                if ((match = MessageLine.Match(line)).Success)
                {
                    rawId = uint.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                    messageName = match.Groups[2].Value;
                    dlc = uint.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
                }
                else if ((match = SignalLine.Match(line)).Success)
                {
                    if (messageName == null)
                    {
                        throw new FormatException("a signal comes before any message: " + line);
                    }

                    var signal = new CanFullSignal
                    {
                        Name = match.Groups[1].Value,
                        Group = messageName,
                        Identifier = rawId & 0x1FFFFFFF,
                        IsExtended = (rawId & 0x80000000) != 0,
                        DataLengthCode = dlc,
                        StartBit = uint.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture),
                        Length = uint.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture),
                        ByteOrder = match.Groups[5].Value == "1" ? ByteOrder.Intel : ByteOrder.LSB,
                        DataFormat = match.Groups[6].Value == "+" ? DataFormat.Unsigned : DataFormat.Signed,
                        Scale = double.Parse(match.Groups[7].Value, CultureInfo.InvariantCulture),
                        Offset = double.Parse(match.Groups[8].Value, CultureInfo.InvariantCulture),
                        Minimum = double.Parse(match.Groups[9].Value, CultureInfo.InvariantCulture),
                        Maximum = double.Parse(match.Groups[10].Value, CultureInfo.InvariantCulture),
                        Units = match.Groups[11].Value,
                    };
                    string multiplexing = match.Groups[2].Value;
                    if (multiplexing == "M")
                    {
                        signal.MultiplexorType = MultiplexorType.Multiplexor;
                    }
                    else if (multiplexing.StartsWith("m", StringComparison.Ordinal))
                    {
                        signal.MultiplexorType = MultiplexorType.Multiplexed;
                        signal.Multiplexor = uint.Parse(multiplexing.Substring(1), CultureInfo.InvariantCulture);
                    }

                    signals.Add(signal);
                    byMessage[(rawId, signal.Name)] = signal;
                }
                else if ((match = ValueTypeLine.Match(line)).Success)
                {
                    uint id = uint.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                    if (byMessage.TryGetValue((id, match.Groups[2].Value), out CanFullSignal signal))
                    {
                        signal.DataFormat = match.Groups[3].Value == "1" ? DataFormat.Float : DataFormat.Double;
                    }
                }
            }

            return signals;
        }

        public class LoadCompleteEventArgs : EventArgs
        {
            public LoadCompleteEventArgs(Collection<CanFullSignal> canSignals, FileInfo theFile)
            {
                CanSignals = canSignals;
                TheFile = theFile;
            }

            /// <summary>The signals read, or null when the file could not be read.</summary>
            public Collection<CanFullSignal> CanSignals { get; }

            /// <summary>The file the signals were read from.</summary>
            public FileInfo TheFile { get; }
        }
    }
}
