using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for BarMenuItem.xaml
	/// </summary>
	public partial class BarMenuItem : MenuItem
	{
		public BarMenuItem()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Makes Bar the active button, so the main menu shows its sub-menu; a second click
		/// clears it.
		/// </summary>
		private void root_Click(object sender, RoutedEventArgs e)
		{
			((ViewProperties)Application.Current.Resources["ViewProperties"]).ToggleActiveButton(ActiveButtonType.Bar);
		}
	}
}
