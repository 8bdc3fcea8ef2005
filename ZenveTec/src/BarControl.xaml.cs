using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>Interaction logic for the static bar control.</summary>
    public partial class BarControl : UserControl
    {
        /// <summary>Creates a new instance of the BarControl class.</summary>
        public BarControl()
        {
            // The whole control is declared in XAML.
            InitializeComponent();
        }
    }
}
