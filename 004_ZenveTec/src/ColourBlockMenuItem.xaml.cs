using System.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for ColourBlockMenuItem.xaml
	/// </summary>
	public partial class ColourBlockMenuItem : MenuItem
	{
		/// <summary>
		/// Only loads the menu item's XAML; there is no code-behind logic to keep.
		/// </summary>
		public ColourBlockMenuItem()
		{
			InitializeComponent();
		}
	}
}
