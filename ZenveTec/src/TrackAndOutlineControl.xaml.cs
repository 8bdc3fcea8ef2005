using System.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for TrackAndOutlineControl.xaml
	/// </summary>
	public partial class TrackAndOutlineControl : UserControl
	{
        /// <summary>
        /// The control's behaviour lives entirely in its XAML.
        /// </summary>
        public TrackAndOutlineControl()
		{
			this.InitializeComponent();
        }
	}
}
