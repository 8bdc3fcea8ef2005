/*
 * Code-behind for the satellite settings view. It only builds the control from its XAML, so all of
 * its behaviour lives in the markup.
 */
using System.Windows;
using System.Windows.Controls;
using ZenveTec.Properties;
using Racelogic.WPF.Utilities;
using System.Security.Policy;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for SatelliteSettingsControl.xaml
    /// </summary>
    public partial class SatelliteSettingsControl : UserControl
    {
        public SatelliteSettingsControl()
        {
            InitializeComponent();
        }
    }
}
