using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for MaxMinTestValueControl.xaml
    /// </summary>
    public partial class MaxMinTestValueControl : UserControl
    {
        public MaxMinTestValueControl()
        {
            InitializeComponent();
        }
    }
}
