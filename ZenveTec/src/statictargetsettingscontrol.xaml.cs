/*
 * Code-behind for the static target settings view; it only loads its XAML content.
 */
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls;

namespace ZenveTec
{
    public partial class StaticTargetSettingsControl : UserControl
    {
        public StaticTargetSettingsControl()
        {
            InitializeComponent();
        }
    }
}
