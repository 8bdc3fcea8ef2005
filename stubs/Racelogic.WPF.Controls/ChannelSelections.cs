// Stand-in for the outside library's Racelogic.WPF.Controls.ChannelSelections (not served by any registry).
// The list of channels offered to an expression builder.
using System.Collections.ObjectModel;

namespace Racelogic.WPF.Controls
{
    public class ChannelSelections : ObservableCollection<ChannelSelection>
    {
    }
}
