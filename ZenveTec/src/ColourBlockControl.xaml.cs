namespace ZenveTec
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ColourBlockControl.xaml
    /// </summary>
    public partial class ColourBlockControl : UserControl
    {
        /// <summary>Initializes a new instance of the <see cref="ColourBlockControl"/> class.</summary>
        public ColourBlockControl()
        {
            // Loads the control's XAML content.
            this.InitializeComponent();
        }
    }
}
