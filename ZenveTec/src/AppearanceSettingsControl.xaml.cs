using System.Windows;
using System.Windows.Controls;
using ZenveTec.Themes;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for AppearanceSettingsControl.xaml
    /// </summary>
    public partial class AppearanceSettingsControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppearanceSettingsControl"/> class.
        /// </summary>
        public AppearanceSettingsControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Handles the SelectionChanged event of the ComboBox.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnThemeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Ignores deselection and non-theme items; applies the theme straight away, then
                // saves it so it survives restart.
                if (e.AddedItems[0] is AppTheme selectedTheme)
                {
                    ThemeManager.ApplyTheme(selectedTheme);
                    var userSettings = (UserSettings)Application.Current.Resources["UserSettings"];
                    userSettings.AppTheme = selectedTheme;
                    userSettings.Save();
                }
            }
        }
    }
}
