using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ZoomPanControl.xaml
    /// </summary>
    public partial class ZoomPanControl : UserControl
    {
        /// <summary>
        /// Layout is defined by the matching XAML file.
        /// </summary>
        public ZoomPanControl()
        {
            InitializeComponent();
        }
    }
}
