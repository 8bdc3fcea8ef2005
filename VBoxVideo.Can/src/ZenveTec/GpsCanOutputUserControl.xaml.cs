using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for GpsCanOutputUserControl.xaml
    /// </summary>
    public partial class GpsCanOutputUserControl : UserControl
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="GpsCanOutputUserControl"/> class.
        /// </summary>
        public GpsCanOutputUserControl()
        {
            // Builds the layout from XAML; the control has no logic of its own and relies on its
            // DataContext for content.
            this.InitializeComponent();
        }
        #endregion
    }
}
