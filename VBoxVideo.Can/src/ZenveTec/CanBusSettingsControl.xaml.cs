using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for CanBusSettingsControl.xaml
    /// </summary>
    public partial class CanBusSettingsControl : UserControl
    {
        /// <summary>
        /// Code-behind for the CAN bus settings control, which only loads its markup.
        /// </summary>
        public CanBusSettingsControl()
        {
            InitializeComponent();
        }
    }
}
