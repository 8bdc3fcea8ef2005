using System.Windows;

namespace ZenveTec;
/// <summary>
/// Interaction logic for HelpSubMenuItem.xaml
/// </summary>
public partial class HelpSubMenuItem
{
    /// <summary>
    /// MainMenu creates a new instance each time Help becomes the active button.
    /// </summary>
    public HelpSubMenuItem()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Shows the About box, as the system menu's About item does; showing it clears the active
    /// button, so the sub-menu closes.
    /// </summary>
    private void aboutMenuItem_Click(object sender, RoutedEventArgs e)
    {
        ((About)Application.Current.Resources["About"]).IsVisible = true;
    }
}
