using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for GraphMenuItem.xaml
    /// </summary>
    public partial class GraphMenuItem : MenuItem
    {
        public GraphMenuItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Makes Graph the active button; a second click clears it. The main menu keeps this button
        /// collapsed (GraphElementVisibility) and shows no sub-menu for it.
        /// </summary>
        private void root_Click(object sender, RoutedEventArgs e)
        {
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).ToggleActiveButton(ActiveButtonType.Graph);
        }
    }
}
