// Stand-in for the outside library's Racelogic.WPF.Controls.NumericSpinner (not served by any registry).
// A box for a number; the XAML that uses it only places it, so it is a plain text box.
using System.Windows.Controls;

namespace Racelogic.WPF.Controls
{
    public class NumericSpinner : TextBox
    {
    }
}
