/*
 * Records an element's location when a point edit box gains focus and, on losing focus, saves an
 * undo step only if the location moved, so a focus pass that changes nothing adds no undo entry.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for ElementStandardPropertiesControl.xaml
    /// </summary>
    public partial class ElementStandardPropertiesControl : UserControl
    {
        private Point OldLocation { get; set; }

        public ElementStandardPropertiesControl()
        {
            InitializeComponent();
        }

        private void PointEditBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // ReSharper disable once PatternAlwaysOfType
            if (DataContext is Element elm)
            {
                // Copies X and Y into a new Point so the later comparison is against the value
                // held at focus time.
                OldLocation = new Point(elm.Location.X, elm.Location.Y);
            }
        }

        private void PointEditBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // ReSharper disable once PatternAlwaysOfType
            if (DataContext is Element elm)
            {
                if (elm.Location.Equals(OldLocation) == false)
                {
                    elm.SaveChangesForUndo();
                }
            }
        }
    }
}
