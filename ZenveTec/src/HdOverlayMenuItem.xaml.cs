/*
 * Adds a menu item that starts the external HDoverlay.exe from the common application folder. The
 * constructor checks once whether the file exists; only then is the HdOverlay command created,
 * otherwise the item collapses.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Racelogic.Core.Win;

namespace ZenveTec;

/// <summary>
/// Interaction logic for HdOverlayMenuItem.xaml
/// </summary>
public partial class HdOverlayMenuItem : MenuItem
{
    private string HdOverlayExe = Path.Combine(LibraryElement.CommonApplicationFolder, "HD Overlay", "HDoverlay.exe");

    public HdOverlayMenuItem()
    {
        if (File.Exists(HdOverlayExe))
        {
            // Set before InitializeComponent so bindings read it when the XAML loads; the property
            // raises no change notice afterwards.
            HdOverlay = new RacelogicCommand(ExecuteHdOverlay, CanExecuteHdOverlay);
        }
        else
        {
            Visibility = Visibility.Collapsed;
        }

        InitializeComponent();
    }

    public ICommand HdOverlay { get; private set; }

    private bool CanExecuteHdOverlay(object param) => Visibility == Visibility.Visible;

    private void ExecuteHdOverlay(object param)
    {
        // The working directory is the executable's own folder.
        Process.Start(new ProcessStartInfo(HdOverlayExe) { WorkingDirectory = Path.GetDirectoryName(HdOverlayExe) });
    }
}
