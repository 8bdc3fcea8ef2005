/*
 * Code-behind for a user control whose constructor loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ZenveTec
{
    public partial class CanBusLogRawCanControl : UserControl
    {
        public CanBusLogRawCanControl()
        {
            InitializeComponent();
        }
    }
}
