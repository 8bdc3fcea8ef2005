/*
 * Double-clicking a signal in the CAN list makes it the maths channel settings' selected function;
 * a double-click with nothing selected does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZenveTec.Settings;

namespace ZenveTec
{
    public partial class MathsChannelCanChannelsView : UserControl
    {
        public MathsChannelCanChannelsView() { InitializeComponent(); }
        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (((ListBox)sender).SelectedItem != null)
            {
                ((MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"]).SelectedFunction = (CanSignal)((ListBox)sender).SelectedItem;
            }
        }
    }
}
