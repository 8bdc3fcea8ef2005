using System.Windows;
using System.Windows.Controls;
using Racelogic.Core;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for GraphControl.xaml
    /// </summary>
    public partial class GraphControl : UserControl
    {
        /// <summary>
        /// Instantiate the <see cref="GraphControl"/> object
        /// </summary>
        public GraphControl()
        {
            // Loads the markup layout.
            InitializeComponent();
        }
    }
}
