/*
 * User control whose entire look comes from its XAML markup.
 */
using System.Windows.Controls;

namespace VBoxVideo.Shared;

[CodeCoverageExclusion]
public partial class VerticalSeparator : UserControl
{
    public VerticalSeparator()
    {
        InitializeComponent();
    }
}
