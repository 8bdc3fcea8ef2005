using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for GroupMenuItem.xaml
    /// </summary>
    public partial class GroupMenuItem : MenuItem
    {
        /// <summary>
        /// Builds the element tree declared in GroupMenuItem.xaml; the markup only names the item
        /// and adds no children.
        /// </summary>
        public GroupMenuItem()
        {
            InitializeComponent();
        }
    }
}
