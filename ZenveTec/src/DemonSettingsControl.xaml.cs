/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace ZenveTec
    {
    /// <summary>
    /// Interaction logic for DemonSettingsControl.xaml
    /// </summary>
    public partial class DemonSettingsControl : UserControl
        {
        public DemonSettingsControl()
            {
            InitializeComponent();
            }
        }
    }
