using System.Windows;
using System.Windows.Controls;
using Racelogic.Core;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for MarkerControl.xaml
    /// </summary>
    public partial class MarkerControl : UserControl
    {
        /// <summary>
        /// Instantiate the <see cref="MarkerControl"/> object
        /// </summary>
        public MarkerControl()
        {
            // Loads the markup layout.
            InitializeComponent();
        }
    }
}
