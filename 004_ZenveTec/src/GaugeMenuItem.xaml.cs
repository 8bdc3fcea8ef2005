using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for GaugeMenuItem.xaml
	/// </summary>
	public partial class GaugeMenuItem : MenuItem
	{
		/// <summary>
		/// Only loads the menu item's XAML; there is no code-behind logic beyond that.
		/// </summary>
		public GaugeMenuItem()
		{
			InitializeComponent();
		}
	}
}
