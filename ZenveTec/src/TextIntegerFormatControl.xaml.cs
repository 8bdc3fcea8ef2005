using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for TextIntegerFormatControl.xaml
    /// </summary>
    public partial class TextIntegerFormatControl
    {
        /// <summary>
        /// Integer places are bound to TextFormatOptions.
        /// </summary>
        public TextIntegerFormatControl()
        {
            InitializeComponent();
        }
    }
}
