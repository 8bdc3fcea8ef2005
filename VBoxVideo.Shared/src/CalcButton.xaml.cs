/*
 * Button subclass whose look comes from XAML loaded by InitializeComponent.
 */
using System.Windows.Controls;

namespace VBoxVideo.Shared;

[CodeCoverageExclusion]
public partial class CalcButton : Button
{
    public CalcButton()
    {
        InitializeComponent();
    }
}
