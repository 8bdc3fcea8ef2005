using System.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for TrackElementControl.xaml
	/// </summary>
	public partial class TrackElementControl : UserControl
	{
        /// <summary>
        /// The control's behaviour lives entirely in its XAML.
        /// </summary>
        public TrackElementControl()
		{
			InitializeComponent();
		}
	}
}
