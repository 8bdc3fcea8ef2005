using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ElementContextMenu.xaml
    /// </summary>
    public partial class ElementContextMenu : ContextMenu
    {
        public ElementContextMenu()
        {
            InitializeComponent();
        }
    }
}
