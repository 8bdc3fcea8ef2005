using System.Windows.Controls;
using Racelogic.Utilities;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for Hd1AudioSettingsControl.xaml
    /// </summary>
    public partial class Hd1AudioSettingsControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Hd1AudioSettingsControl"/> class.
        /// </summary>
        public Hd1AudioSettingsControl()
        {
            // View only; the empty selection handler below is wired from XAML.
            this.InitializeComponent();
        }

        private void LineLevelComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
