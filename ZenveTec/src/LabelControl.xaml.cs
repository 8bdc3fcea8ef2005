using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for LabelControl.xaml
    /// </summary>
    public partial class LabelControl : UserControl
    {
        /// <summary>
        /// Creates the label panel from its XAML; all behaviour lives in markup and bindings.
        /// </summary>
        public LabelControl()
        {
            this.InitializeComponent();
        }
    }
}
