using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for SetImageControl.xaml
    /// </summary>
    public partial class SetImageControl : UserControl
    {
        /// <summary>
        /// Builds the image chooser panel and its search button.
        /// </summary>
        public SetImageControl()
        {
            InitializeComponent();
        }
    }
}
