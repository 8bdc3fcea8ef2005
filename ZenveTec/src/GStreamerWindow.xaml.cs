using System;
using System.Windows;
using System.Windows.Controls;
using static ZenveTec.WindowExtensions;

namespace ZenveTec
{
   /// <summary>
   /// Interaction logic for GStreamerWindow.xaml
   /// </summary>
   public partial class GStreamerWindow : Window
   {
      private ZenveTec.Comms.VideoStream videoStream { get; set; }

      /// <summary>
      /// The stream is connected in Loaded because the WinForms panel's handle must exist before it
      /// can be passed.
      /// </summary>
      public GStreamerWindow(ZenveTec.Comms.VideoStream _videoStream)
      {
         InitializeComponent();

         this.videoStream = _videoStream;

         // Set up [port STREAM] after loaded so that the handle exists to support the binding
         this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
         this.Closing += GStreamerWindow_Closing;
      }

      private void GStreamerWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
      {
         this.Closing -= GStreamerWindow_Closing;
      }

      /// <summary>
      /// The panel's native handle is passed so the stream renders into it. Casting through long
      /// keeps the pointer's bits when it is widened to ulong.
      /// </summary>
      private void MainWindow_Loaded(object sender, RoutedEventArgs e)
      {
         // Connect video port to the video panel
         this.videoStream.Connect((ulong)(long)this.VideoPanel.Handle);
      }

      /// <summary>
      /// SourceInitialized is the first point where the HWND exists, which the style change needs.
      /// </summary>
      private void Window_SourceInitialized(object sender, EventArgs e)
        {
            this.HideMinimizeButton();
        }
    }
}
