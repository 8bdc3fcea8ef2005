using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for TextDecimalFormatControl.xaml
    /// </summary>
    public partial class TextDecimalFormatControl
    {
        /// <summary>
        /// Decimal places are bound to TextFormatOptions.
        /// </summary>
        public TextDecimalFormatControl()
        {
            InitializeComponent();
        }
    }
}
