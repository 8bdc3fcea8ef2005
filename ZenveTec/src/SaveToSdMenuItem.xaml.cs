using System.Windows;
using System.Windows.Controls;

namespace ZenveTec;

/// <summary>
/// Interaction logic for SaveToSdMenuItem.xaml
/// </summary>
public partial class SaveToSdMenuItem : MenuItem
{
    /// <summary>
    /// Builds the element tree declared in SaveToSdMenuItem.xaml; the markup adds no children.
    /// </summary>
    public SaveToSdMenuItem()
    {
        InitializeComponent();
    }
}
