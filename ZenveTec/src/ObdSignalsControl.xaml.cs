namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ObdSignalsControl.xaml
    /// </summary>
    public partial class ObdSignalsControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObdSignalsControl"/> class.
        /// </summary>
        public ObdSignalsControl() => this.InitializeComponent();
    }
}
