using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ImageMenuItem.xaml
    /// </summary>
    public partial class ImageMenuItem : MenuItem
    {
        public ImageMenuItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Makes Image the active button, so the main menu shows its sub-menu; a second click
        /// clears it.
        /// </summary>
        private void root_Click(object sender, RoutedEventArgs e)
        {
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).ToggleActiveButton(ActiveButtonType.Image);
        }
    }
}
