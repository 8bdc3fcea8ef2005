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
    /// <summary>
    /// Builds the element tree declared in LapTimingMenuItem.xaml; the markup adds no children.
    /// </summary>
    public LapTimingMenuItem()
    {
        InitializeComponent();
    }
}
