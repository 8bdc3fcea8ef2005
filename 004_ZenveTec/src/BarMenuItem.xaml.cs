using System.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for BarMenuItem.xaml
	/// </summary>
	public partial class BarMenuItem : MenuItem
	{
		/// <summary>
		/// Only loads the menu item's XAML; there is no code-behind logic to keep.
		/// </summary>
		public BarMenuItem()
		{
			InitializeComponent();
		}
	}
}
