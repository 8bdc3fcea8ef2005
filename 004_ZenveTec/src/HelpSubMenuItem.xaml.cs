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
}
