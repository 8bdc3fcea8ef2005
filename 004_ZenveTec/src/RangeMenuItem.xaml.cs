using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for RangeMenuItem.xaml
    /// </summary>
    public partial class RangeMenuItem : MenuItem
    {
        /// <summary>
        /// Builds the element tree declared in RangeMenuItem.xaml; the markup adds no children.
        /// </summary>
        public RangeMenuItem()
        {
            InitializeComponent();
        }
    }
}
