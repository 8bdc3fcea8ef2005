using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for AdvancedLoggingEventControl.xaml
    /// </summary>
    public partial class AdvancedLoggingEventControl : UserControl
    {
        /// <summary>
        /// Builds the control from its XAML; it declares no bindings or state of its own.
        /// </summary>
        public AdvancedLoggingEventControl()
        {
            InitializeComponent();
        }
    }
}
