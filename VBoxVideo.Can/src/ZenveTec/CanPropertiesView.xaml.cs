using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for CanPropertiesView.xaml
    /// </summary>
    public partial class CanPropertiesView : UserControl
    {
        /// <summary>
        /// Code-behind for the CAN properties view, which only loads its markup.
        /// </summary>
        public CanPropertiesView()
        {
            InitializeComponent();
        }
    }
}
