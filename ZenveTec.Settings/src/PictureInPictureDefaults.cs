/*
 * Works out a camera's default on-canvas size from the layout mode, the camera index and the
 * canvas size.
 */
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Core;

namespace ZenveTec.Settings
{ 
    public static class PictureInPictureDefaults
    {
        public static Size GetCameraSize(int cameraIndex, CameraModeType mode, Size canvasSize)
        {
            switch (mode)
            {
                case CameraModeType.TwoCamera:
                    // Two-camera layout halves each dimension, for example 1920x1080 becomes
                    // 960x540.
                    return new Size(canvasSize.Width / 2, canvasSize.Height / 2);
                case CameraModeType.FloatingCamera:
                    return new Size(canvasSize.Width / 3, canvasSize.Height / 3);
                // PictureInPicture shares the default branch with any unlisted mode. Camera 1 gets
                // the full canvas, and any other camera gets a third, for example 640x360 on
                // 1920x1080.
                case CameraModeType.PictureInPicture:


                default:

                    if (cameraIndex == 1)
                    {
                        return new Size(canvasSize.Width, canvasSize.Height);
                    }
                    else
                    {
                        return new Size(canvasSize.Width / 3, canvasSize.Height / 3);
                    }
            }
        }
    }
}
