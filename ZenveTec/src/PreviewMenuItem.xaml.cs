using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZenveTec;

/// <summary>
/// Interaction logic for PreviewMenuItem.xaml
/// </summary>
public partial class PreviewMenuItem : MenuItem
{
    public PreviewMenuItem()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Makes Preview the active button, so the main menu shows its sub-menu; a second click
    /// clears it.
    /// </summary>
    private void root_Click(object sender, RoutedEventArgs e)
    {
        ((ViewProperties)Application.Current.Resources["ViewProperties"]).ToggleActiveButton(ActiveButtonType.Preview);
    }
}
