using System.Windows;
using ActiproSoftware.Windows.Controls;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// a wpf implementation of the ISaveUserNotification interface.
    /// </summary>
    class WpfSaveUserNotification : ISaveUserNotification
    {
        /// <summary>
        /// Shows the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        public void Show(string message, string caption = null)
        {
            // The message box must run on the UI thread. Invoke is synchronous, so a background
            // caller waits until the box closes.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                ShowInternal(message, caption);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() => ShowInternal(message, caption));
            }
        }

        /// <summary>
        /// Shows the internal.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        private static void ShowInternal(string message, string caption)
        {
            // Only a null caption uses the overload without a caption. An empty string is passed
            // as the caption.
            if (caption == null)
            {
                ThemedMessageBox.Show(Application.Current.MainWindow, message);
            }
            else
            {
                ThemedMessageBox.Show(Application.Current.MainWindow, message, caption);
            }
        }
    }
}
