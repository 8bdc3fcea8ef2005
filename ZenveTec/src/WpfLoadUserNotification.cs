using System.Windows;
using ActiproSoftware.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Provides an interface on which user notifications can be shown on load.
	/// </summary>
	internal class WpfLoadUserNotification : ILoadUserNotification
	{
		/// <summary>
		/// Shows a message on screen. One OK button.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="caption">The user notification caption. <c>null</c> to use the default caption.</param>
		public void Show(string message, string caption = null)
		{
			// A null caption takes the overload without one, so the box shows its default caption.
			void showMessage()
			{
				if (null == caption)
				{
					ThemedMessageBox.Show(Application.Current.MainWindow, message);
				}
				else
				{
					ThemedMessageBox.Show(Application.Current.MainWindow, message, caption);
				}
			}

			// ThemedMessageBox needs the UI thread; calls from other threads are marshalled with a
			// blocking Invoke so the caller waits until the box closes.
			if ((Application.Current.Dispatcher.CheckAccess()))
			{
				showMessage();
			}
			else
			{
				Application.Current.Dispatcher.Invoke(() => showMessage());
			}
		}
	}
}
