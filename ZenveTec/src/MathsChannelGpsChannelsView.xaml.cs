/*
 * Code-behind for a list of GPS channels whose items are GpsParameterSourceType values, as the
 * cast assumes. Double-clicking an item stores it as the selected function in the
 * MathsChannelSettings object shared through application resources.
 */
namespace ZenveTec
{
    using System.Windows.Controls;
    using System.Windows.Input;
    using ZenveTec.Settings;

    /// <summary>
    /// Interaction logic for MathsChannelGpsChannelsView.xaml
    /// </summary>
    public partial class MathsChannelGpsChannelsView : UserControl
    {
        #region Constructors

        public MathsChannelGpsChannelsView()
        {
            InitializeComponent();
        }

        #endregion Constructors

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (((ListBox)sender).SelectedItem != null)
            {
                var mathsChannelSettings = (MathsChannelSettings)System.Windows.Application.Current.Resources["MathsChannelSettings"];
                // The enum value itself is stored, not a text template as in the functions view.
                mathsChannelSettings.SelectedFunction = (GpsParameterSourceType)((ListBox)sender).SelectedItem;
            }
        }
    }
}
