/*
 * Code-behind for the VBox controller settings view; its constructor only loads the content
 * defined in XAML.
 */
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for VboxControllerSettingsControl.xaml
    /// </summary>
    public partial class VboxControllerSettingsControl : UserControl
    {
        public VboxControllerSettingsControl()
        {
            InitializeComponent();
        }
    }
}
