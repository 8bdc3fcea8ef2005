/*
 * Code-behind for the geofencing settings view; it only loads the content defined in XAML.
 */
using System.Windows.Controls;
using Racelogic.Core.MindTouch;
using Racelogic.WPF.Controls;

namespace ZenveTec
{
    public partial class GeoFencingSettingsControl : UserControl
    {
        public GeoFencingSettingsControl()
        {
            InitializeComponent();
        }
    }
}
