namespace ZenveTec
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for BarGraphicControl.xaml
    /// </summary>
    public partial class BarGraphicControl : UserControl
    {
        /// <summary>Initializes a new instance of the BarGraphicControl class.</summary>
        public BarGraphicControl()
        {
            // Loads the control's XAML content.
            this.InitializeComponent();
        }
    }
}
