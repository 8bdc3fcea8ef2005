/*
 * User control showing one maths channel in the equation editor; the equation is stored before the
 * XAML markup is loaded.
 */
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for MathsChannelEquationMaths.xaml
    /// </summary>
    public partial class MathsChannelEquationMaths : UserControl
    {
        public MathsChannelEquationMaths(MathsChannelEquation mathsChannel)
        {
            MathsChannel = mathsChannel;
            InitializeComponent();
        }

        public MathsChannelEquation MathsChannel { get; set; }
    }
}
