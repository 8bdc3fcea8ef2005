using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for MultiplexedCanControl.xaml
    /// </summary>
    public partial class MultiplexedCanControl : UserControl
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiplexedCanControl"/> class.
        /// </summary>
        public MultiplexedCanControl()
        {
            // Builds the layout from XAML; the control has no logic of its own and relies on its
            // DataContext for content.
            this.InitializeComponent();
        }
        #endregion
    }
}
