using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for AdvancedLoggingControl.xaml
    /// </summary>
    public partial class AdvancedLoggingControl : UserControl
    {
        /// <summary>
        /// Builds the control from its XAML; it declares no bindings or state of its own.
        /// </summary>
        public AdvancedLoggingControl()
        {
            InitializeComponent();
        }
    }
}
