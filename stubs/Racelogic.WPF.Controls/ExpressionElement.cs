// Stand-in for the outside library's Racelogic.WPF.Controls.ExpressionElement (not served by any registry).
// One data source used in a maths expression: the channel it names and the identifier the expression holds.
namespace Racelogic.WPF.Controls
{
    public class ExpressionElement
    {
        /// <summary>
        /// A data source element. <paramref name="description"/> is extra text for display (a tool tip) that
        /// no member gives back.
        /// </summary>
        public ExpressionElement(string channelName, string display, string description, ExpressionElementType type)
        {
            ChannelName = channelName ?? string.Empty;
            Display = display ?? string.Empty;
            Type = type;
        }

        /// <summary>The name of the channel (or signal) this element reads.</summary>
        public string ChannelName { get; }

        /// <summary>The text shown for the element.</summary>
        public string Display { get; }

        public ExpressionElementType Type { get; }

        /// <summary>How the channel is sampled; Instant unless set.</summary>
        public ElementMode Mode { get; set; } = ElementMode.Instant;

        /// <summary>
        /// The identifier the element puts into an expression: the prefix of its type ("std_", "add_" or
        /// "col_") and the channel name with spaces as underscores, e.g. "std_Lateral_acceleration".
        /// </summary>
        public string InsertText => Prefix(Type) + ChannelName.Replace(' ', '_');

        public override string ToString()
        {
            return Display;
        }

        private static string Prefix(ExpressionElementType type)
        {
            switch (type)
            {
                case ExpressionElementType.CanSignalStandard:
                    return "std_";
                case ExpressionElementType.CanSignalAdditional:
                    return "add_";
                case ExpressionElementType.CanSignalColumn:
                    return "col_";
                default:
                    return string.Empty;
            }
        }
    }
}
