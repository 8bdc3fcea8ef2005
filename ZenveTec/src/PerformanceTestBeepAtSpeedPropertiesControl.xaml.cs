namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for PerformanceTestBeepAtSpeedPropertiesControl.xaml
    /// </summary>
    public partial class PerformanceTestBeepAtSpeedPropertiesControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PerformanceTestBeepAtSpeedPropertiesControl"/> class.
        /// </summary>
        public PerformanceTestBeepAtSpeedPropertiesControl() => this.InitializeComponent();
    }
}
