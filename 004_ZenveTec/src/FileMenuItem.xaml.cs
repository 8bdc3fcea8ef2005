using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for FileMenuItem.xaml
	/// </summary>
	public partial class FileMenuItem : MenuItem
	{
		/// <summary>
		/// Only loads the menu item's XAML; there is no code-behind logic to keep.
		/// </summary>
		public FileMenuItem()
		{
			InitializeComponent();
		}
	}
}
