using System.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for TrackPositionIndicatorControl.xaml
	/// </summary>
	public partial class TrackPositionIndicatorControl : UserControl
	{
        /// <summary>
        /// The control's behaviour lives entirely in its XAML and bindings.
        /// </summary>
        public TrackPositionIndicatorControl()
		{
			InitializeComponent();
		}
	}
}
