using System.Windows.Controls;
using Racelogic.Utilities;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for Hd2AudioSettingsControl.xaml
    /// </summary>
    public partial class Hd2AudioSettingsControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Hd2AudioSettingsControl"/> class.
        /// </summary>
        public Hd2AudioSettingsControl()
        {
            // View only; its content comes entirely from XAML bindings.
            this.InitializeComponent();
        }
    }
}
