/*
 * Code-behind for the format options control; its constructor only loads the control's markup
 * through InitializeComponent.
 */
using System.Windows.Controls;

using Racelogic.Utilities;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for TextFormatOptionsControl.xaml
    /// </summary>
    public partial class TextFormatOptionsControl 
    {
        public TextFormatOptionsControl()
        {
            InitializeComponent();
        }
    }
}
