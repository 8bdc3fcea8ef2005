/*
 * User control built from XAML that shows a settable watermark hint.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VBoxVideo.Shared;

[CodeCoverageExclusion]
public partial class SearchControl : UserControl
{
    public SearchControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Write-only plain property, so it cannot be a binding target.
    /// </summary>
    public string Watermark
    {
        set => this.theWatermark.Text = value;
    }
}
