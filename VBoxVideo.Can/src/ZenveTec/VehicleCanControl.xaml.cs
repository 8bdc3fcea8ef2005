using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for VehicleCanControl.xaml
    /// </summary>
    public partial class VehicleCanControl : UserControl
    {
        public VehicleCanControl()
        {
            // Builds the layout from XAML; the control has no logic of its own.
            this.InitializeComponent();
        }
    }
}
