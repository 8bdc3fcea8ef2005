/*
 * Code-behind for a list of maths-channel equations. Double-clicking an item stores that
 * MathsChannelEquation as the selected function in the MathsChannelSettings object shared through
 * application resources.
 */
namespace ZenveTec
{
    using System.Windows.Controls;
    using System.Windows.Input;
    using ZenveTec.Settings;

    /// <summary>
    /// Interaction logic for MathsChannelMathsChannelsView.xaml
    /// </summary>
    public partial class MathsChannelMathsChannelsView : UserControl
    {
        #region Constructors

        public MathsChannelMathsChannelsView()
        {
            InitializeComponent();
        }

        #endregion Constructors

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (((ListBox)sender).SelectedItem != null)
            {
                var mathsChannelSettings = (MathsChannelSettings)System.Windows.Application.Current.Resources["MathsChannelSettings"];
                // The equation object itself is assigned, and the cast throws if the list holds
                // any other type.
                mathsChannelSettings.SelectedFunction = (MathsChannelEquation)((ListBox)sender).SelectedItem;
            }
        }
    }
}
