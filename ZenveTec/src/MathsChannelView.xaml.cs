/*
 * Code-behind for the maths-channel view: any mouse press inside the control, seen in the preview
 * phase, sets the shared ViewProperties ActiveButton to None.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for MathsChannelView.xaml
    /// </summary>
    public partial class MathsChannelView : UserControl
    {
        public MathsChannelView()
        {
            InitializeComponent();
        }

        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveButton = ActiveButtonType.None;
        }
    }
}
