using System.Windows;

namespace ZenveTec;

/// <summary>
/// The Settings button's sub-menu (its constructor is in SettingsMenuItem.cs). Opening a view
/// changes ViewProperties.ActiveView, which builds the view for the main window and clears the
/// active button, so the sub-menu closes.
/// </summary>
public partial class SettingsSubMenuItem
{
    private static ViewProperties ViewProperties => (ViewProperties)Application.Current.Resources["ViewProperties"];

    private void generalMenuItem_Click(object sender, RoutedEventArgs e)
    {
        ViewProperties.ActiveView = ViewType.General;
    }

    /// <summary>
    /// The channel screens open on the CAN section, as ViewProperties.Reset leaves them;
    /// ChannelSettingsControl lists the other sections.
    /// </summary>
    private void channelsMenuItem_Click(object sender, RoutedEventArgs e)
    {
        ViewProperties.SelectedChannelSection = ChannelSettingsSection.Can;
    }

    private void performanceTestsMenuItem_Click(object sender, RoutedEventArgs e)
    {
        ViewProperties.SelectedChannelSection = ChannelSettingsSection.PerformanceTests;
    }
}
