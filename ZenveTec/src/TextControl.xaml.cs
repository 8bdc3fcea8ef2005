using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for TextControl.xaml
    /// </summary>
    public partial class TextControl : UserControl
    {
        /// <summary>
        /// Creates the text panel from its XAML; no extra initialisation is done here.
        /// </summary>
        public TextControl()
        {
            this.InitializeComponent();
        }
    }
}
