using System.Windows.Controls;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for GBallAxisControl.xaml
    /// </summary>
    public partial class GBallAxisControl : UserControl
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="GBallAxisControl"/> class.
        /// </summary>
        public GBallAxisControl()
        {
            // The panel has no logic of its own; its content comes from its XAML.
            InitializeComponent();
        }
    }
}
