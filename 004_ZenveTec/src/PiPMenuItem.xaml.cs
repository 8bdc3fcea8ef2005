using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for PiPMenuItem.xaml
    /// </summary>
    public partial class PiPMenuItem : MenuItem
    {
        /// <summary>
        /// Builds the element tree declared in PiPMenuItem.xaml; the markup adds no children.
        /// </summary>
        public PiPMenuItem()
        {
            InitializeComponent();
        }
    }
}
