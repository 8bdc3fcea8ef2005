/*
 * Describes one camera feed in a picture-in-picture layout: its index, its size and location on
 * the canvas, and optional capture options such as frame rate, flip, exposure and field of view.
 * The constructor takes the starting size from PictureInPictureDefaults in PictureInPicture mode.
 * Camera 1 therefore fills the canvas, and any other index takes a third of each dimension.
 */
using System;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Core;
using ZenveTec.Settings.Messages;
namespace ZenveTec.Settings
{
    internal class PictureInPicture : IPictureInPicture
    {
        private Point location;
        /// <summary>
        /// Fixed input region of 1920x1080 starting at the origin.
        /// </summary>
        public Rect InputRegion { get; } = new Rect(0, 0, 1920, 1080);

        internal PictureInPicture(int index, Size canvasSize)
        {
            Index = index;
            var size = PictureInPictureDefaults.GetCameraSize(index, CameraModeType.PictureInPicture, canvasSize);
            CameraWidth = size.Width;
            CameraHeight = size.Height;
        }

        public string PiPBackgroundImage { get; set; }
        public double CameraHeight { get; set; }
        public double CameraWidth { get; set; }
        public FramesPerSecondType? FramesPerSecond { get; set; }
        public int Index { get; private set; }
        public ImageFlipOption? ImageFlip { get; set; }
        public Point Location { get => location; set => location = value; }
        public Exposure Exposure { get; set; }
        public FieldOfView? FieldOfView { get; set;}

        private ProductType SelectedProduct 
        {
            get
            {
                // The product is fetched on every read through the messenger. The result is
                // whatever Response a registered handler set on the request.
                var message = RequestProductMessage.Create();
                WeakReferenceMessenger.Default.Send(message);
                return message.Response;
            }
        }
    }
}
