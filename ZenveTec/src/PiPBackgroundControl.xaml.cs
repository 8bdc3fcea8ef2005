using System.Windows;
using System.Windows.Controls;
using Racelogic.Core.Win;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for PiPBackgroundControl.xaml
    /// </summary>
    public partial class PiPBackgroundControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PiPBackgroundControl"/> class.
        /// </summary>
        public PiPBackgroundControl()
        {
            // Loads the XAML-defined content of this control.
            InitializeComponent();
        }
    }
}
