using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for TextAlignFormatControl.xaml
    /// </summary>
    public partial class TextAlignFormatControl
    {
        /// <summary>
        /// Alignment is bound to TextFormatOptions.TextAlignment.
        /// </summary>
        public TextAlignFormatControl()
        {
            InitializeComponent();
        }
    }
}
