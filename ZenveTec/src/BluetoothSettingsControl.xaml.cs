using System.Windows;
using System.Windows.Navigation;
using Racelogic.Core.MindTouch;

namespace ZenveTec
{
    /// <summary>
    /// General settings for Bluetooth devices
    /// </summary>
    public partial class BluetoothSettingsControl
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="BluetoothSettingsControl"/> class.
        /// </summary>
        public BluetoothSettingsControl()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Implementation

        /// <summary>
        /// Handles the RequestNavigate event of the Hyperlink control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event instance containing the event data.</param>
        private void Hyperlink_RequestNavigate(object sender,RequestNavigateEventArgs e)
        {
            // Opens the help topic for Bluetooth rather than following the hyperlink's own
            // address.
            MindTouchHelper.MindTouchLaunchCommand.Execute("VBOXVideoBluetooth");
            // Marking the event handled stops WPF from also navigating to the hyperlink target.
            e.Handled = true;
        }
        #endregion
    }
}
