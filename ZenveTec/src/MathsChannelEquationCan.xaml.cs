/*
 * User control showing one CAN signal in the maths channel editor; the signal is stored before the
 * XAML markup loads.
 */
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for MathsChannelEquationCan.xaml
    /// </summary>
    public partial class MathsChannelEquationCan : UserControl
    {
        public MathsChannelEquationCan(CanSignal canParameter)
        {
            CanParameter = canParameter;
            InitializeComponent();
        }

        public CanSignal CanParameter { get; set; }
    }
}
