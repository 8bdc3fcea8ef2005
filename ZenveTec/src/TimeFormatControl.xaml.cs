using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for TimeFormatControl.xaml
    /// </summary>
    public partial class TimeFormatControl : UserControl
    {
        /// <summary>
        /// Builds the visual tree declared in the matching XAML; the control has no code-behind
        /// logic of its own.
        /// </summary>
        public TimeFormatControl()
        {
            this.InitializeComponent();
        }
    }
}
