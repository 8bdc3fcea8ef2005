namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ObdPropertiesView.xaml
    /// </summary>
    public partial class ObdPropertiesView
    {
        /// <summary>
        /// Builds the visual tree declared in the matching XAML, so named elements exist only after
        /// this call.
        /// </summary>
        public ObdPropertiesView() => this.InitializeComponent();
    }
}
