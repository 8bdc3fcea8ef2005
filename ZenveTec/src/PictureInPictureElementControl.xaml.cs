namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for PictureInPictureElementControl.xaml
    /// </summary>
    public partial class PictureInPictureElementControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PictureInPictureElementControl"/> class.
        /// </summary>
        public PictureInPictureElementControl()
        {
            // Loads the XAML-defined content of this control.
            InitializeComponent();
        }
    }
}
