/*
 * Hosts the general settings view; any mouse press inside it is caught in the preview phase and
 * clears ViewProperties.ActiveButton.
 */
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls;

namespace ZenveTec;

public partial class GeneralSettingsControl
{
    public GeneralSettingsControl()
    {
        InitializeComponent();
    }

    private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveButton = ActiveButtonType.None;
    }
}
