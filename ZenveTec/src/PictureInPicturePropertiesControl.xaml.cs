using System.Windows;
using System.Windows.Controls;
using Racelogic.Core.Win;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for PictureInPicturePropertiesControl.xaml
    /// </summary>
    public partial class PictureInPicturePropertiesControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PictureInPicturePropertiesControl"/> class.
        /// </summary>
        public PictureInPicturePropertiesControl()
        {
            // Loads the XAML-defined content of this control.
            InitializeComponent();
        }

    }
}
