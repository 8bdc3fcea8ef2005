using System.Windows;
using System.Windows.Controls;
using Racelogic.Core.Win;
using Racelogic.Utilities;

namespace ZenveTec;

/// <summary>
/// Interaction logic for LapTimingMenuItem.xaml
/// </summary>
public partial class LapTimingMenuItem : MenuItem
{
    public LapTimingMenuItem()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Opens the lap timing view: the scene canvas selects the track element, and
    /// LapTimingProperties shows the track when the scene has none yet.
    /// </summary>
    private void root_Click(object sender, RoutedEventArgs e)
    {
        ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView = ViewType.LapTiming;
    }
}
