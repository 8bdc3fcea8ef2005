/*
 * User control showing one GPS parameter source in the maths channel editor; the parameter is
 * stored before the XAML markup is loaded.
 */
using ZenveTec.Settings;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for MathsChannelEquationGps.xaml
    /// </summary>
    public partial class MathsChannelEquationGps : UserControl
    {
        public MathsChannelEquationGps(GpsParameterSourceType gpsParameter)
        {
            GpsParameter = gpsParameter;
            InitializeComponent();
        }

        public GpsParameterSourceType GpsParameter { get; set; }
    }
}
