using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for TextSignedDecimalFormatControl.xaml
    /// </summary>
    public partial class TextSignedDecimalFormatControl
    {
        /// <summary>
        /// Sign and decimal places are bound to TextFormatOptions.
        /// </summary>
        public TextSignedDecimalFormatControl()
        {
            InitializeComponent();
        }
    }
}
