using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for GBallControl.xaml
    /// </summary>
    public partial class GBallControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GBallControl"/> class.
        /// </summary>
        public GBallControl()
        {
            // The panel has no logic of its own; its content comes from its XAML.
            this.InitializeComponent();
        }
    }
}
