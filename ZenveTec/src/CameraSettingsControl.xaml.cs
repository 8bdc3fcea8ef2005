using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// General settings for the camera
    /// </summary>
    public partial class CameraSettingsControl : UserControl
    {
        public CameraSettingsControl()
        {
            // Loads the XAML-defined layout; the control has no logic of its own.
            InitializeComponent();
        }
    }
}
