using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for GraphMenuItem.xaml
    /// </summary>
    public partial class GraphMenuItem : MenuItem
    {
        /// <summary>
        /// Builds the element tree declared in GraphMenuItem.xaml; the markup only names the item
        /// and adds no children.
        /// </summary>
        public GraphMenuItem()
        {
            InitializeComponent();
        }
    }
}
