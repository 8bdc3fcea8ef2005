using System.Windows;
using System.Windows.Controls;

namespace ZenveTec;

/// <summary>
/// Interaction logic for HelpMenuItem.xaml
/// </summary>
public partial class HelpMenuItem : MenuItem
{
    /// <summary>
    /// Builds the element tree declared in HelpMenuItem.xaml; the markup adds no children.
    /// </summary>
    public HelpMenuItem()
    {
        InitializeComponent();
    }
}
