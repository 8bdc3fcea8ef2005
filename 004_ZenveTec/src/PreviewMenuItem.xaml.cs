using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZenveTec;

/// <summary>
/// Interaction logic for PreviewMenuItem.xaml
/// </summary>
public partial class PreviewMenuItem : MenuItem
{
    /// <summary>
    /// Builds the element tree declared in PreviewMenuItem.xaml; the markup adds no children.
    /// </summary>
    public PreviewMenuItem()
    {
        InitializeComponent();
    }
}
