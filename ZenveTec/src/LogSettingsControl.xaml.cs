/*
 * Code-behind for the logging settings view. It only builds the control from its XAML, so all of
 * its behaviour lives in the markup.
 */
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using System.Windows;
using Racelogic.DataSource;
using ZenveTec.Properties;
using Racelogic.Utilities;
using Racelogic.WPF.Utilities;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for LogSettingsControl.xaml
    /// </summary>
    public partial class LogSettingsControl : UserControl
    {
        public LogSettingsControl()
        {
            InitializeComponent();
        }

    }
}
