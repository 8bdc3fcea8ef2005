using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for PiPMenuItem.xaml
    /// </summary>
    public partial class PiPMenuItem : MenuItem
    {
        public PiPMenuItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the picture-in-picture view; the scene canvas selects the first camera element.
        /// </summary>
        private void root_Click(object sender, RoutedEventArgs e)
        {
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView = ViewType.PictureInPicture;
        }
    }
}
