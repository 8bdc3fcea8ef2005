using System.Windows.Controls;

using Racelogic.Utilities;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for LatLongFormatControl.xaml
    /// </summary>
    public partial class LatLongFormatControl
    {
        /// <summary>
        /// Format choices are bound to TextFormatOptions.
        /// </summary>
        public LatLongFormatControl()
        {
            InitializeComponent();
        }
    }
}
