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
		public GaugeMenuItem()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Makes Gauge the active button, so the main menu shows its sub-menu; a second click
		/// clears it.
		/// </summary>
		private void root_Click(object sender, RoutedEventArgs e)
		{
			((ViewProperties)Application.Current.Resources["ViewProperties"]).ToggleActiveButton(ActiveButtonType.Gauge);
		}
	}
}
