/*
 * Lets the user pick a product by clicking one of two cards and exposes the choice as a bindable
 * nullable property. On confirmation it saves the choice to the user settings and switches the
 * application to its default main-window content.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using ZenveTec.Settings;


namespace ZenveTec
{
  /// <summary>
  /// Interaction logic for  ProductSelectionControl.xaml
  /// </summary>
  public partial class ProductSelectionControl : UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// Null means nothing has been picked yet, and confirming is ignored while it stays null.
    /// </summary>
    private ProductType? selectedProduct;

    #region INotifyPropertyChanged interface
    public event PropertyChangedEventHandler PropertyChanged;

    private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

    public ProductSelectionControl()
    {
      this.InitializeComponent();
    }

    private void Hd2Card_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      this.SelectedProduct = ProductType.HD2;
    }

    private void Hd1Card_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      this.SelectedProduct = ProductType.HD1;
    }

    /// <summary>
    /// The selected product from this <see cref="ProductSelectionControl"/>
    /// </summary>
    public ProductType? SelectedProduct
    {
      get
      {
        return this.selectedProduct;
      }
      set
      {
        this.selectedProduct = value;
        this.RaisePropertyChanged();
      }
    }

    private async void productSelectedButton_Click(object sender, RoutedEventArgs e)
    {
      if (!this.selectedProduct.HasValue) return;

      var app = (Application.Current as App);
      // IsChecked is a bool?, so a null state falls through ?? to true. Checked gives false,
      // unchecked gives true, and both null and unchecked keep the selection screen on startup.
      app.ShowProductSelectionOnStartup = (!this.rememberSelectionCheckBox.IsChecked) ?? true;
      app.ControlToShow = MainWindowControl.None;

      UserSettings.SelectedProduct = this.SelectedProduct.Value;

      // Setting None first means ControlToShow really changes here, even if it was already
      // Default.
      app.ControlToShow = MainWindowControl.Default;

      // Clears the pick so the control starts with nothing selected if it is shown again.
      this.SelectedProduct = null;
    }
  }
}
