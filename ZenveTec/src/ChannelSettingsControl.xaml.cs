using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ChannelSettingsControl.xaml
    /// </summary>
    public partial class ChannelSettingsControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelSettingsControl"/> class.
        /// </summary>
        public ChannelSettingsControl()
        {
            InitializeComponent();
        }

        #region Private Event Functions

        /// <summary>
        /// Handles the PreviewMouseDown event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveButton = ActiveButtonType.None;
        }
        #endregion
    }
}
