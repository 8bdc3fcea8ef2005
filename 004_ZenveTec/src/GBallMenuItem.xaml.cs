using System.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for GBallMenuItem.xaml
	/// </summary>
	public partial class GBallMenuItem : MenuItem
	{
		/// <summary>
		/// Only loads the menu item's XAML; there is no code-behind logic to keep.
		/// </summary>
		public GBallMenuItem()
		{
			InitializeComponent();
		}
	}
}
