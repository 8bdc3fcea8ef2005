/*
 * Code-behind for a user control that loads its XAML layout on construction and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for RangeElementControl.xaml
    /// </summary>
    public partial class RangeElementControl : UserControl
    {
        public RangeElementControl()
        {
            InitializeComponent();
        }
    }
}
