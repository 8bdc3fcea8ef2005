using System.Windows.Controls;

namespace ZenveTec;

/// <summary>
/// Interaction logic for LapTimingPropertiesControl.xaml
/// </summary>
public partial class LapTimingPropertiesControl : UserControl
{
  /// <summary>
  /// Loads the XAML-defined layout.
  /// </summary>
  public LapTimingPropertiesControl() => this.InitializeComponent();
}
