using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for AutomaticLevelControl.xaml
    /// </summary>
    public partial class AutomaticLevelControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutomaticLevelControl"/> class.
        /// </summary>
        public AutomaticLevelControl()
        {
            // View only; its content comes entirely from XAML bindings.
            this.InitializeComponent();
        }
    }
}
