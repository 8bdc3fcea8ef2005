using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for MelmevoModuleControl.xaml
    /// </summary>
    public partial class MelmevoModuleControl : UserControl
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MelmevoModuleControl"/> class.
        /// </summary>
        public MelmevoModuleControl()
        {
            // Builds the layout from XAML; the control has no logic of its own and relies on its
            // DataContext for content.
            this.InitializeComponent();
        }
        #endregion
    }
}
