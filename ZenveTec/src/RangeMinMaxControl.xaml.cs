using System.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for RangeMinMaxControl.xaml
	/// </summary>
	public partial class RangeMinMaxControl : UserControl
	{
		/// <summary>
		/// Builds the range min/max panel from its XAML.
		/// </summary>
		public RangeMinMaxControl()
		{
			InitializeComponent();
		}
	}
}
