/*
 * Code-behind for the needle editing control. A key released on a slider shows the key's name in a
 * message box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for NeedleControl.xaml
    /// </summary>
    public partial class NeedleControl : UserControl
    {
        public NeedleControl()
        {
            InitializeComponent();
        }

        private void Slider_KeyUp(object sender, KeyEventArgs e)
        {
            MessageBox.Show(e.Key.ToString());
        }
    }
}
