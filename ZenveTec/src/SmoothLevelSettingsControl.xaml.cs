using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for SmoothLevelSettingsControl.xaml
    /// </summary>
    public partial class SmoothLevelSettingsControl : UserControl
    {
        /// <summary>
        /// Builds the control from its XAML; it declares no bindings or state of its own.
        /// </summary>
        public SmoothLevelSettingsControl()
        {
            InitializeComponent();
        }
    }
}
