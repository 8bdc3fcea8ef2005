/*
 * Drives two flows over a WiFi connection: capturing one frame of a unit's video as a background
 * preview image, and opening a live stream window. The get-background command sets a waiting flag
 * and connects. When ConnectionStatus then starts with "VVH" while the flag is set, the WebEye
 * player starts on the stream URL. On StreamStarted the current frame becomes the preview image
 * and playback stops; a StreamStopped or StreamFailed event unhooks the handlers and disconnects.
 * Separately, whenever VideoStream becomes non-null, a modal player window opens, and closing it
 * disconnects.
 */
namespace ZenveTec
{
  using System;
  using System.Drawing.Imaging;
  using System.IO;
  using System.Linq;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Media.Imaging;
  using Racelogic.Core.Win;
  using ZenveTec.Comms;
  using WebEye;

  public class WifiPreview : WiFi
  {
    private BitmapImage vboxVideoPreviewImage;

    public WifiPreview()
      : base(null, false, true)
    {
      GetBackgroundImage = new RacelogicCommand(ExecuteGetBackgroundImage, CanGetBackgroundImage);
      ClearBackgroundImage = new RacelogicCommand(ExecuteClearBackgroundImage, CanClearBackgroundImage);
      // Each case queues its work on the UI dispatcher; InvalidateRequerySuggested makes WPF
      // re-run the commands' CanExecute checks, such as CanGetBackgroundImage, after connection or
      // busy state changes.
      PropertyChanged += (s, e) =>
      {
        switch (e.PropertyName)
        {
          case "ConnectionStatus":
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
              CommandManager.InvalidateRequerySuggested();
              // Clearing the flag before capturing means later status changes cannot start a
              // second capture for the same request.
              if (ConnectionStatus.StartsWith("VVH") && WaitingToRetrieveBackgroundImage)
              {
                WaitingToRetrieveBackgroundImage = false;
                GetImageFromVideo(WebEyeControl);
              }
            }));
            break;
          case "IsBusy":
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
              CommandManager.InvalidateRequerySuggested();
            }));
            break;
          case "VideoStream":
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
              CommandManager.InvalidateRequerySuggested();
              // This notification also fires when VideoStream is set to null, so the check keeps a
              // player window from opening with no stream.
              if (VideoStream != null)
              {
                ShowLiveStream();
              }
            }));
            break;
          default:
            break;
        }
      };
    }

    public ICommand ClearBackgroundImage
    {
      get; private set;
    }

    public ICommand GetBackgroundImage
    {
      get; private set;
    }

    public BitmapImage VBoxVideoPreviewImage
    {
      get
      {
        return vboxVideoPreviewImage;
      }

      private set
      {
        vboxVideoPreviewImage = value;
        RaisePropertyChanged("VBoxVideoPreviewImage");
      }
    }

    /// <summary>
    /// Gets or sets the web eye control.
    /// </summary>
    /// <value>
    /// The web eye control.
    /// </value>
    internal StreamPlayerControl WebEyeControl { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [waiting to retrieve background image].
    /// </summary>
    /// <value>
    /// <c>true</c> if [waiting to retrieve background image]; otherwise, <c>false</c>.
    /// </value>
    private bool WaitingToRetrieveBackgroundImage { get; set; }

    protected override void ExecuteStartVideoStream(object param)
    {
      ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveButton = ActiveButtonType.None;
      base.ExecuteStartVideoStream(param);
    }

    private bool CanClearBackgroundImage(object param)
    {
      // The clear command is enabled only while a preview image exists.
      return VBoxVideoPreviewImage != null;
    }

    private bool CanGetBackgroundImage(object param)
    {
      // Fetching is enabled only once a VBox video has been selected.
      return !string.IsNullOrEmpty(SelectedVBoxVideo);
    }

    private void ExecuteClearBackgroundImage(object param)
    {
      ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveButton = ActiveButtonType.None;
      VBoxVideoPreviewImage = null;
    }

    private void ExecuteGetBackgroundImage(object param)
    {
      ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveButton = ActiveButtonType.None;
      WaitingToRetrieveBackgroundImage = true;
      // The capture does not start here; it waits for the ConnectionStatus handler to see a "VVH"
      // status.
      Connect.Execute(param);
    }

    /// <summary>
    /// Gets the image from video.
    /// </summary>
    /// <param name="webEyeControl">The web eye control.</param>
    private void GetImageFromVideo(StreamPlayerControl webEyeControl)
    {
      if (webEyeControl != null)
      {
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
          // Handlers are attached before StartPlay so that the start, stop or failure event is not
          // missed; they are removed again in WebEye_StreamEventHandler.
          webEyeControl.StreamFailed += WebEye_StreamEventHandler;
          webEyeControl.StreamStarted += WebEye_StreamEventHandler;
          webEyeControl.StreamStopped += WebEye_StreamEventHandler;
          webEyeControl.StartPlay(new Uri(VideoStream.VideoUrl), TimeSpan.FromSeconds(15));
        }));
      }
    }

    private void ShowLiveStream()
    {
      Application.Current.Dispatcher.Invoke(new Action(() =>
      {
        GStreamerWindow player = new GStreamerWindow(VideoStream);
        player.Owner = Application.Current.MainWindow;
        SceneCanvas scene = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
        // The window opens at half the canvas size and can shrink to a third or grow to the full
        // canvas; a 1920x1080 canvas gives 960x540, minimum 640x360.
        player.MaxHeight = scene.CanvasSize.Height;
        player.MaxWidth = scene.CanvasSize.Width;
        player.Height = scene.CanvasSize.Height / 2;
        player.Width = scene.CanvasSize.Width / 2;
        player.MinHeight = scene.CanvasSize.Height / 3;
        player.MinWidth = scene.CanvasSize.Width / 3;
        // ShowDialog blocks until the window closes, so Disconnect runs only after the user closes
        // the player.
        player.ShowDialog();
        Disconnect.Execute(null);
      }));
    }

    private void WebEye_StreamEventHandler(object sender, RoutedEventArgs e)
    {
      Application.Current.Dispatcher.Invoke(new Action(() =>
      {
        StreamPlayerControl webEye = sender as StreamPlayerControl;
        if (e.RoutedEvent.Name == "StreamStarted")
        {
          MemoryStream memory = new MemoryStream();
          BitmapImage bitmapImage = new BitmapImage();
          bitmapImage.BeginInit();
          // The frame is encoded as PNG into memory and rewound to position 0 so the BitmapImage
          // decodes it from the start when EndInit is called.
          webEye.GetCurrentFrame().Save(memory, ImageFormat.Png);
          memory.Position = 0;
          bitmapImage.StreamSource = memory;
          bitmapImage.EndInit();
          VBoxVideoPreviewImage = bitmapImage;
          bitmapImage = null;
          // Only a single still frame is wanted, so playback stops right after capture.
          webEye.Stop();
        }
        else if (e.RoutedEvent.Name == "StreamFailed" || e.RoutedEvent.Name == "StreamStopped")
        {
          if (e.RoutedEvent.Name == "StreamFailed")
          {
            MessageBox.Show("Failed to connect to unit");
          }

          // Unsubscribing here stops handlers from piling up on the control when GetImageFromVideo
          // runs again.
          webEye.StreamFailed -= WebEye_StreamEventHandler;
          webEye.StreamStarted -= WebEye_StreamEventHandler;
          webEye.StreamStopped -= WebEye_StreamEventHandler;
          Disconnect.Execute(null);
        }
      }));
    }
  }
}
