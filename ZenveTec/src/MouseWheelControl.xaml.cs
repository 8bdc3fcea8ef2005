using System.Windows.Controls;

namespace ZenveTec
{
  /// <summary>
  /// Interaction logic for MouseWheelControl.xaml
  /// </summary>
  public partial class MouseWheelControl : UserControl
  {
    /// <summary>
    /// Builds the control from its XAML; it holds no logic of its own.
    /// </summary>
    public MouseWheelControl()
    {
      this.InitializeComponent();
    }
  }
}
