using System.Windows.Controls;

namespace ZenveTec
{
  /// <summary>
  /// Interaction logic for PerformanceTestProperties.xaml
  /// </summary>
  public partial class PerformanceTestProperties : UserControl
  {
    /// <summary>
    /// Builds the control from its XAML; it holds no logic of its own.
    /// </summary>
    public PerformanceTestProperties()
    {
      InitializeComponent();
    }
  }
}
