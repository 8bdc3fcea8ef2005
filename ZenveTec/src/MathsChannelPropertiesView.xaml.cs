/*
 * Code-behind for the maths channel properties panel; its constructor does nothing beyond loading
 * the XAML layout.
 */
namespace ZenveTec
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MathsChannelPropertiesView.xaml
    /// </summary>
    public partial class MathsChannelPropertiesView : UserControl
    {
        #region Constructors

        public MathsChannelPropertiesView()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
