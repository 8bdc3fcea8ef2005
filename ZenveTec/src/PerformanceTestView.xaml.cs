/*
 * Hosts the performance test view and clears the shared active-button state whenever the user
 * presses a mouse button inside it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenveTec
{
  /// <summary>
  /// Interaction logic for PerformanceTestView.xaml
  /// </summary>
  public partial class PerformanceTestView : UserControl
  {
    public PerformanceTestView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// As a preview mouse-down handler, this runs before child controls handle the press.
    /// </summary>
    private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      ((ViewProperties)(Application.Current.Resources["ViewProperties"])).ActiveButton = ActiveButtonType.None;
    }
  }
}
