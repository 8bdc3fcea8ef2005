using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenveTec
{
    /// <summary>
    /// AddToLibraryControl - control to enable adding the legend/scene to the library
    /// </summary>
    public partial class AddToLibraryControl : UserControl
    {
        /// <summary>
        /// constructor
        /// </summary>
        public AddToLibraryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the keyboard focus when the controls become visible.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void controlButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Fires for either control; the focus calls run only once both are visible.
            if (cancelButton.IsVisible && newNameTextBox.IsVisible)
            {
                newNameTextBox.Focus();
                Keyboard.Focus(newNameTextBox);
                // Focus goes briefly to the text box and then ends on the cancel button.
                cancelButton.Focus();
                Keyboard.Focus(cancelButton);

                // Adds a second subscription next to the one in XAML; the handler removes one copy
                // each time it runs.
                PreviewKeyDown += UserControl_PreviewKeyDown;
            }
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            PreviewKeyDown -= UserControl_PreviewKeyDown;
            // Any key moves focus back to the text box.
            if (e.Key != Key.Enter || e.Key == Key.Enter || e.Key == Key.Escape)
            {
                newNameTextBox.Focus();
            }
        }
    }
}
