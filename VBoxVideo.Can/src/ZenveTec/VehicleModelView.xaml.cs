using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for VehicleModelView.xaml
    /// </summary>
    public partial class VehicleModelView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML. All state comes from the data context.
        /// </summary>
        public VehicleModelView()
        {
            InitializeComponent();
        }
    }
}
