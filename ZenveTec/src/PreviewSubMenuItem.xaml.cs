/*
 * Backs the preview sub-menu; its button opens a VideoStreamWindow as a modal dialog owned by the
 * main window.
 */
using System.Windows;
using System.Windows.Controls;
using ZenveTec.Comms;

namespace ZenveTec;

/// <summary>
/// Interaction logic for PreviewSubMenuItem.xaml
/// </summary>
public partial class PreviewSubMenuItem
{
    public PreviewSubMenuItem()
    {
        InitializeComponent();
    }

    private void StartVideoStream_Button_Click(object sender, RoutedEventArgs e)
    {
        var window = new VideoStreamWindow { Owner = Application.Current.MainWindow };
        // ShowDialog blocks until the window closes.
        window.ShowDialog();
    }
}
