/*
 * Shows the product selection control in a window that is kept from closing until the control's
 * confirm button is clicked. The close button is hidden once the window has loaded, and the
 * Closing handler cancels any close until that click sets the flag.
 */
using System.Windows;
using System.Windows.Media;
using ActiproSoftware.Windows.Themes;


namespace ZenveTec
{
  /// <summary>
  /// Interaction logic for ProductSelectionWindow.xaml
  /// </summary>
  public partial class ProductSelectionWindow : Window
  {
    private bool CanClose;

    public ProductSelectionWindow()
    {
      this.InitializeComponent();

      WindowChrome.SetChrome(this, new WindowChrome());

      this.productControl.productSelectedButton.Click += this.ProductSelectedButton_Click;
      this.productControl.mainBorder.BorderBrush = Brushes.Transparent;
      this.Loaded += this.ProductSelectionWindow_Loaded;
    }

    private void ProductSelectionWindow_Loaded(object sender, RoutedEventArgs e)
    {
      // Unsubscribes first so the chrome is adjusted only on the first load.
      this.Loaded -= this.ProductSelectionWindow_Loaded;

      var chrome = WindowChrome.GetChrome(this);
      if (chrome != null) { chrome.HasCloseButton = false; }
    }

    private void ProductSelectedButton_Click(object sender, RoutedEventArgs e)
    {
      this.CanClose = true;
      this.Close();
    }

    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // The flag starts false, so closes are cancelled until ProductSelectedButton_Click sets it.
      e.Cancel = !this.CanClose;
    }
  }
}
