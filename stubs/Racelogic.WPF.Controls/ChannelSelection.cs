// Stand-in for the outside library's Racelogic.WPF.Controls.ChannelSelection (not served by any registry).
// A channel that an expression may use: its name and its units.
using Racelogic.DataSource;

namespace Racelogic.WPF.Controls
{
    public class ChannelSelection
    {
        public ChannelSelection(string name, string units)
        {
            Name = name ?? string.Empty;
            Units = units ?? string.Empty;
        }

        /// <summary>
        /// A standard channel of the logger, under the name an expression uses for it (with '_' for spaces, after
        /// the "std_" prefix, e.g. "std_Longitudinal_acceleration") and its units.
        /// </summary>
        public ChannelSelection(VBoxChannel channel)
            : this(NameOf(channel), UnitsOf(channel))
        {
        }

        public string Name { get; }

        public string Units { get; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Units) ? Name : $"{Name} ({Units})";
        }

        private static string NameOf(VBoxChannel channel)
        {
            switch (channel)
            {
                case VBoxChannel.Timestamp: return "Time";
                case VBoxChannel.Speed_Horizontal: return "Speed";
                case VBoxChannel.Acceleration_Longitudinal: return "Longitudinal acceleration";
                case VBoxChannel.Acceleration_Lateral: return "Lateral acceleration";
                case VBoxChannel.Acceleration_Vertical: return "Vertical acceleration";
                case VBoxChannel.Yaw_Rate: return "Yaw rate";
                case VBoxChannel.Height: return "Height";
                case VBoxChannel.Slip_Angle: return "Slip angle";
                case VBoxChannel.DGPS_Age: return "DGPS age";
                default: return channel.ToString().Replace('_', ' ');
            }
        }

        private static string UnitsOf(VBoxChannel channel)
        {
            switch (channel)
            {
                case VBoxChannel.Timestamp: return "s";
                case VBoxChannel.Speed_Horizontal: return "km/h";
                case VBoxChannel.Acceleration_Longitudinal:
                case VBoxChannel.Acceleration_Lateral:
                case VBoxChannel.Acceleration_Vertical: return "g";
                case VBoxChannel.Yaw_Rate: return "°/s";
                case VBoxChannel.Height: return "m";
                case VBoxChannel.Slip_Angle: return "°";
                case VBoxChannel.DGPS_Age: return "s";
                default: return string.Empty;
            }
        }
    }
}
