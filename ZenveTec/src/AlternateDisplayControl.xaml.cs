using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for AlternateDisplayControl.xaml
    /// </summary>
    public partial class AlternateDisplayControl
    {
        /// <summary>
        /// Logic is in the bound AlternateDisplay object.
        /// </summary>
        public AlternateDisplayControl()
        {
            InitializeComponent();
        }
    }
}
