using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for the delete user element button.
    /// </summary>
    public partial class DeleteUserElementControl : Button
    {
        /// <summary>
        /// Creates a new instance of the DeleteUserElementControl class.
        /// </summary>
        public DeleteUserElementControl()
        {
            // The button's look is defined in its XAML.
            InitializeComponent();
        }
    }
}
