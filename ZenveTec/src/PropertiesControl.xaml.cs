/*
 * Provides a user control with a Header dependency property. Static GetHeader and SetHeader read
 * and write that same property on any dependency object. A mouse press inside the control resets
 * the shared active button to None.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenveTec
{
  /// <summary>
  /// Interaction logic for PropertiesControl.xaml
  /// </summary>
  public partial class PropertiesControl : UserControl
  {
    public PropertiesControl()
    {
      this.InitializeComponent();
    }

    #region Data Bindings

    /// <summary>
    /// Dependency property to get/set the Header property
    /// </summary>
    public object Header
    {
      get => GetValue(HeaderProperty);
      set => SetValue(HeaderProperty, value);
    }

    /// <summary>
    /// The property is registered with type string and a null default, and the static accessors
    /// cast to and from string.
    /// </summary>
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(string), typeof(PropertiesControl), new UIPropertyMetadata(null));

    public static string GetHeader(DependencyObject obj)
    {
      return (string)obj.GetValue(HeaderProperty);
    }

    public static void SetHeader(DependencyObject obj, string value)
    {
      obj.SetValue(HeaderProperty, value);
    }
    #endregion

    /// <summary>
    /// As a preview handler, this runs before child controls see the press.
    /// </summary>
    private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      ((ViewProperties)(Application.Current.Resources["ViewProperties"])).ActiveButton = ActiveButtonType.None;
    }
  }
}
