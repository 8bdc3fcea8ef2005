namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ObdConnectionControl.xaml
    /// </summary>
    public partial class ObdConnectionControl
    {
        /// <summary>
        /// Builds the visual tree declared in the matching XAML, so named elements exist only after
        /// this call.
        /// </summary>
        public ObdConnectionControl() => this.InitializeComponent();
    }
}
