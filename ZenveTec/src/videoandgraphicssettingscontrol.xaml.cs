/*
 * Code-behind for the video and graphics settings view. Clicking its hyperlink ignores the link's
 * own address and opens a help topic by a fixed key through the MindTouch launch command.
 */
using System.Windows.Controls;
using System.Windows.Navigation;
using Racelogic.Core.MindTouch;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for VideoAndGraphicsSettingsControl.xaml
    /// </summary>
    public partial class VideoAndGraphicsSettingsControl : UserControl
    {
        public VideoAndGraphicsSettingsControl()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            MindTouchHelper.MindTouchLaunchCommand.Execute("HDSetupHD60fps");
        }
    }
}
