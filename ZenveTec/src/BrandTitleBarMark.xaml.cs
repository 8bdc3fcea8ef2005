using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for BrandTitleBarMark
    /// </summary>
    public partial class BrandTitleBarMark : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML mark.
        /// </summary>
        public BrandTitleBarMark()
        {
            this.InitializeComponent();
        }
    }
}
