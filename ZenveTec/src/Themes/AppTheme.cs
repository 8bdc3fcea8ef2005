/*
 * Application theme choices shown with localized descriptions, valued Light = 0, Dark = 1 and
 * System = 2.
 */
using Racelogic.Core;
using ZenveTec.Properties;

namespace ZenveTec.Themes
{
    public enum AppTheme
    {
        [LocalizableDescription(nameof(Resources.ThemeLight), typeof(Resources))]
        Light,
        [LocalizableDescription(nameof(Resources.ThemeDark), typeof(Resources))]
        Dark,
        [LocalizableDescription(nameof(Resources.ThemeSystem), typeof(Resources))]
        System
    }
}
