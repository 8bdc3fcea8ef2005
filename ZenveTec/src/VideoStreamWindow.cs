using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using LibVLCSharp.Shared;
using ZenveTec.Comms;

namespace ZenveTec;

/// <summary>
/// The window that the preview's start-stream button opens: it starts the logger's live stream
/// (WiFi.StartVideoStream), shows the stream's media player in its video area, with the preview's
/// information line below, and stops the stream when it closes.
/// </summary>
public class VideoStreamWindow : Window
{
    private readonly WiFi wifi = (WiFi)Application.Current.Resources["WifiPreview"];
    // LibVLC draws into a native window, so the video area is a Windows Forms panel.
    private readonly System.Windows.Forms.Panel video = new() { BackColor = System.Drawing.Color.Black };
    // Taken on the UI thread once the window is shown; the media player may change on another.
    private System.IntPtr videoHandle;

    public VideoStreamWindow()
    {
        Title = Properties.Resources.StreamPreview;
        Width = 960;
        Height = 600;
        var information = new TextBlock { Margin = new Thickness(4) };
        information.SetBinding(TextBlock.TextProperty, new Binding(nameof(WiFi.Information)) { Source = wifi });
        var panel = new DockPanel();
        DockPanel.SetDock(information, Dock.Bottom);
        panel.Children.Add(information);
        panel.Children.Add(new WindowsFormsHost { Child = video });
        Content = panel;

        wifi.PropertyChanged += WiFi_PropertyChanged;
        Loaded += (s, e) =>
        {
            videoHandle = video.Handle;
            ShowStream(wifi.MediaPlayer);
            if (wifi.StartVideoStream.CanExecute(null))
            {
                wifi.StartVideoStream.Execute(null);
            }
        };
        Closed += (s, e) =>
        {
            wifi.PropertyChanged -= WiFi_PropertyChanged;
            if (wifi.StopVideoStream.CanExecute(null))
            {
                wifi.StopVideoStream.Execute(null);
            }
        };
    }

    private void WiFi_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Each attempt to play makes a new media player; it draws here before it starts playing.
        if (e.PropertyName == nameof(WiFi.MediaPlayer))
        {
            ShowStream(wifi.MediaPlayer);
        }
    }

    private void ShowStream(MediaPlayer mediaPlayer)
    {
        if (mediaPlayer != null && videoHandle != System.IntPtr.Zero)
        {
            mediaPlayer.Hwnd = videoHandle;
        }
    }
}
