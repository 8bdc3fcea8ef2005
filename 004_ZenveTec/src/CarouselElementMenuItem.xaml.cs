using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for CarouselMenuItem.xaml
	/// </summary>
	public partial class CarouselMenuItem : MenuItem
	{
		/// <summary>
		/// Only loads the menu item's XAML; there is no code-behind logic beyond that.
		/// </summary>
		public CarouselMenuItem()
		{
			InitializeComponent();
		}
	}
}
