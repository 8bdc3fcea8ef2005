using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ImageMenuItem.xaml
    /// </summary>
    public partial class ImageMenuItem : MenuItem
    {
        /// <summary>
        /// Builds the element tree declared in ImageMenuItem.xaml; the markup adds no children.
        /// </summary>
        public ImageMenuItem()
        {
            InitializeComponent();
        }
    }
}
