using System.Windows.Controls;

namespace ZenveTec
{
  /// <summary>
  /// Interaction logic for ScenePropertiesControl.xaml
  /// </summary>
  public partial class ScenePropertiesControl : UserControl
  {
    /// <summary>
    /// Builds the control from its XAML; it holds no logic of its own.
    /// </summary>
    public ScenePropertiesControl()
    {
      this.InitializeComponent();
    }
  }
}
