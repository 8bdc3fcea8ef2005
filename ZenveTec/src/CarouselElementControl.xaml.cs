using System.Windows;
using System.Windows.Controls;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for CarouselElementControl.xaml
    /// </summary>
    public partial class CarouselElementControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CarouselElementControl"/> class.
        /// </summary>
        public CarouselElementControl()
        {
            // Loads the XAML-defined content of this control.
            InitializeComponent();
        }

    }
}
