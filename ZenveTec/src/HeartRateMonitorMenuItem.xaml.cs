using System.Windows;
using System.Windows.Controls;

namespace ZenveTec;

/// <summary>
/// Interaction logic for HeartRateMonitorMenuItem.xaml
/// </summary>
public partial class HeartRateMonitorMenuItem : MenuItem
{
    /// <summary>
    /// Builds the element tree declared in HeartRateMonitorMenuItem.xaml; the markup adds no
    /// children.
    /// </summary>
    public HeartRateMonitorMenuItem()
    {
        InitializeComponent();
    }
}
