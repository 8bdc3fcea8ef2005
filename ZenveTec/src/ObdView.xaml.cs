namespace ZenveTec
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Racelogic.DataSource;

    /// <summary>
    /// Interaction logic for ObdView.xaml
    /// </summary>
    public partial class ObdView
    {
        public ObdView() => this.InitializeComponent();

        /// <summary>
        /// Called when [mouse down event].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e) => ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveButton = ActiveButtonType.None;
    }
}
