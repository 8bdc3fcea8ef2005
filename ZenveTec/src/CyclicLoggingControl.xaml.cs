using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for CyclicLoggingControl.xaml
    /// </summary>
    public partial class CyclicLoggingControl : UserControl
    {
        /// <summary>
        /// Builds the control from its XAML; it declares no bindings or state of its own.
        /// </summary>
        public CyclicLoggingControl()
        {
            InitializeComponent();
        }
    }
}
