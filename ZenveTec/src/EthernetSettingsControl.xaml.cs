using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for EthernetSettingsControl.xaml
    /// </summary>
    public partial class EthernetSettingsControl : UserControl
    {
        public EthernetSettingsControl()
        {
            // Loads the XAML-defined layout; the control has no logic of its own.
            InitializeComponent();
        }
    }
}
