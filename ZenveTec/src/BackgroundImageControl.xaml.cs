using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>Interaction logic for the static background image control.</summary>
    public partial class BackgroundImageControl : UserControl
    {
        /// <summary>Creates a new instance of the BackgroundImageControl class.</summary>
        public BackgroundImageControl()
        {
            // The layout and bindings are all defined in the XAML.
            InitializeComponent();
        }
    }
}
