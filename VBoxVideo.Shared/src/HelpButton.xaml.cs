/*
 * Button subclass whose look comes from XAML loaded by InitializeComponent.
 */
using System.Windows.Controls;

namespace VBoxVideo.Shared;

[CodeCoverageExclusion]
public partial class HelpButton : Button
{
    public HelpButton()
    {
        InitializeComponent();
    }
}
