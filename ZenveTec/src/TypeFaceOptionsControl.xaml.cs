using System.Windows.Controls;

namespace ZenveTec;

/// <summary>
/// Interaction logic for TypeFaceOptionsControl.xaml
/// </summary>
public partial class TypeFaceOptionsControl : UserControl
{
  /// <summary>
  /// Loads the XAML-defined colour text block.
  /// </summary>
  public TypeFaceOptionsControl()
  {
    this.InitializeComponent();
  }
}
