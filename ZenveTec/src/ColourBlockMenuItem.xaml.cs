using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for ColourBlockMenuItem.xaml
	/// </summary>
	public partial class ColourBlockMenuItem : MenuItem
	{
		public ColourBlockMenuItem()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Makes ColourBlock the active button, so the main menu shows its sub-menu; a second click
		/// clears it.
		/// </summary>
		private void root_Click(object sender, RoutedEventArgs e)
		{
			((ViewProperties)Application.Current.Resources["ViewProperties"]).ToggleActiveButton(ActiveButtonType.ColourBlock);
		}
	}
}
