using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ZoomControl.xaml
    /// </summary>
    public partial class ZoomControl : UserControl
    {
        /// <summary>
        /// Layout is defined by the matching XAML file.
        /// </summary>
        public ZoomControl()
        {
            InitializeComponent();
        }
    }
}
