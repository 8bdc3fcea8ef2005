/*
 * Settings view for a customer-specific demonstration lock; its checkbox writes the lock into the
 * GeneralSettings object stored in the checkbox's Tag.
 */
using System.Windows;
using System.Windows.Controls;
using Racelogic.FileRoutines;

namespace ZenveTec
{
    /// <summary>
    /// General settings for a customer-specific demonstration unit
    /// </summary>
    public partial class CustomerSettingsControl : UserControl
    {
        public CustomerSettingsControl()
        {
            InitializeComponent();
        }

        private void CustomerLockCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Primitives.ToggleButton checkBox)
            {
                // When checked, Customer becomes SupportedCustomer, and otherwise None. The
                // Customer setter also turns any unsupported value into None.
                if (((FrameworkElement)sender).Tag is GeneralSettings generalSettings)
                {
                    generalSettings.Customer = checkBox.IsChecked.Value ? generalSettings.SupportedCustomer : CustomerLock.None;
                }
            }
        }
    }
}
