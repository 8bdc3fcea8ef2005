using System.Windows.Controls;

namespace ZenveTec
{
  /// <summary>
  /// Interaction logic for UndoControl.xaml
  /// </summary>
  public partial class UndoControl : UserControl
  {
    /// <summary>
    /// Builds the control from its XAML; it holds no logic of its own.
    /// </summary>
    public UndoControl()
    {
      InitializeComponent();
    }
  }
}
