using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for UserConfigurableControl.xaml
    /// </summary>
    public partial class UserConfigurableControl : UserControl
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="UserConfigurableControl"/> class.
        /// </summary>
        public UserConfigurableControl()
        {
            // Builds the layout from XAML; the control has no logic of its own and relies on its
            // DataContext for content.
            this.InitializeComponent();
        }
        #endregion
    }
}
