// Stand-in for the outside library's WebEye.StreamPlayerControl (not served by any registry).
// Plays a network video stream; this stand-in has no decoder, so a stream it is asked to play fails (StreamFailed).
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WebEye
{
    public class StreamPlayerControl : UserControl
    {
        public static readonly RoutedEvent StreamStartedEvent = EventManager.RegisterRoutedEvent(
            nameof(StreamStarted), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StreamPlayerControl));

        public static readonly RoutedEvent StreamStoppedEvent = EventManager.RegisterRoutedEvent(
            nameof(StreamStopped), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StreamPlayerControl));

        public static readonly RoutedEvent StreamFailedEvent = EventManager.RegisterRoutedEvent(
            nameof(StreamFailed), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StreamPlayerControl));

        /// <summary>Raised when the first frame of a stream has arrived.</summary>
        public event RoutedEventHandler StreamStarted
        {
            add => AddHandler(StreamStartedEvent, value);
            remove => RemoveHandler(StreamStartedEvent, value);
        }

        /// <summary>Raised when a playing stream has been stopped.</summary>
        public event RoutedEventHandler StreamStopped
        {
            add => AddHandler(StreamStoppedEvent, value);
            remove => RemoveHandler(StreamStoppedEvent, value);
        }

        /// <summary>Raised when a stream could not be opened or played.</summary>
        public event RoutedEventHandler StreamFailed
        {
            add => AddHandler(StreamFailedEvent, value);
            remove => RemoveHandler(StreamFailedEvent, value);
        }

        /// <summary>
        /// Starts playing the stream at <paramref name="uri"/>, giving up after <paramref name="connectionTimeout"/>.
        /// The outcome is raised after this call returns: here always StreamFailed, as no decoder is present.
        /// </summary>
        public void StartPlay(Uri uri, TimeSpan connectionTimeout)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            Dispatcher.BeginInvoke(new Action(() => RaiseEvent(new RoutedEventArgs(StreamFailedEvent, this))), DispatcherPriority.Background);
        }

        /// <summary>Stops the stream being played, raising StreamStopped; as no stream ever plays here, there is nothing to stop.</summary>
        public void Stop()
        {
        }

        /// <summary>The frame last shown; as no stream ever plays here, there is none.</summary>
        public Bitmap GetCurrentFrame()
        {
            throw new InvalidOperationException("No frame has been received.");
        }
    }
}
