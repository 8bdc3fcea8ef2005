using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Racelogic.Utilities;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for TwoCameraSettingsControl.xaml
    /// </summary>
    public partial class TwoCameraSettingsControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TwoCameraSettingsControl"/> class.
        /// </summary>
        public TwoCameraSettingsControl()
        {
            // Loads the XAML-defined content of this control.
            InitializeComponent();
        }
    }
}
