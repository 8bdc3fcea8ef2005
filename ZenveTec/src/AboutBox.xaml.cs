using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class AboutBox : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; behaviour comes from bindings.
        /// </summary>
        public AboutBox()
        {
            this.InitializeComponent();
        }
    }
}
