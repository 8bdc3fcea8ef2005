using System.Windows.Controls;

namespace ZenveTec
{
  /// <summary>
  /// Interaction logic for PerformanceTestSetupControl.xaml
  /// </summary>
  public partial class PerformanceTestSetupControl : UserControl
  {
    /// <summary>
    /// Builds the control from its XAML; it holds no logic of its own.
    /// </summary>
    public PerformanceTestSetupControl()
    {
      InitializeComponent();
    }
  }
}
