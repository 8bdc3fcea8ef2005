using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for AudioSettingsControl.xaml
    /// </summary>
    public partial class AudioSettingsControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AudioSettingsControl"/> class.
        /// </summary>
        public AudioSettingsControl()
        {
            // View only; its content comes entirely from XAML bindings.
            this.InitializeComponent();
        }
    }
}
