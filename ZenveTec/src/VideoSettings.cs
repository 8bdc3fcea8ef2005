/*
 * Adds application behavior to the base video settings. It sets thirty frames per second as the
 * default and listens for product type change messages. A format change on a scene that is already
 * built asks the user whether to discard the scene. If the user agrees, a new scene is started and
 * the cameras get formats. If the user refuses, the base format is still set and then put back to
 * the old value later.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using ZenveTec.Properties;
using Application = System.Windows.Application;

namespace ZenveTec;
using ZenveTec.Settings;

public class VideoSettings : Settings.VideoSettings, IRecipient<ProductTypeChangedMessage>
{
    internal VideoSettings(bool isEditable, bool canChangeUpdateRate) : base(isEditable, canChangeUpdateRate)
    {
        DefaultFramesPerSecond = FramesPerSecondType.Thirty;
        // The weak reference messenger registers this instance for every message type it handles
        // as a recipient, without the registration keeping it alive.
        WeakReferenceMessenger.Default.RegisterAll(this);
    }

    public override VideoFormatType Format
    {
        set
        {
            if (Format != value)
            {
                VideoFormatType oldFormat = Format;

                bool formatChangeAccepted = true;

                if (SceneCanvas.IsCreated)
                {
                    SceneCanvas scene = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
                    PictureInPictureProperties pictureInPictureProperties = (PictureInPictureProperties)Application.Current.Resources["PictureInPictureProperties"];

                    // Because && binds tighter than ||, the prompt appears when the last element
                    // exists and is not picture in picture, or when camera 2 is enabled, or when
                    // the mode is not picture in picture.
                    if (scene.AvailableElements.Count > 0 && scene.AvailableElements[^1].ElementType != ElementType.PiP
                            || pictureInPictureProperties.EnableCamera2 || pictureInPictureProperties.CameraMode != CameraModeType.PictureInPicture)
                    {
                        // The message box is shown through the main window's dispatcher, and the
                        // setter waits for the user's answer.
                        if (Application.Current.MainWindow.Dispatcher.Invoke(() => ActiproSoftware.Windows.Controls.ThemedMessageBox.Show(Application.Current.MainWindow,
                                Resources.SceneHasChangedContinueWithoutSaving, Resources.SceneNotSaved,
                                MessageBoxButton.OKCancel) == MessageBoxResult.OK))
                        {
                            scene.ExecuteNewScene();
                        }
                        else
                        {
                            formatChangeAccepted = false;
                        }
                    }
                }

                base.Format = value;

                if (!formatChangeAccepted)
                {
                    // The revert runs on a worker task and is marshalled back to the dispatcher,
                    // so it is applied separately from the assignment above.
                    Task.Run(() => ResetVideoFormat(oldFormat));
                }
                else if (SceneCanvas.IsCreated)
                {
                    SceneCanvas sceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];

                    if (sceneCanvas.Camera1 is PictureInPictureElement camera1)
                    {
                        camera1.Format = value;
                    }

                    if (sceneCanvas.Camera2 is PictureInPictureElement camera2)
                    {
                        // Camera 2 is set to 1920x1080 whatever format was chosen.
                        camera2.Format = VideoFormatType.Hd1920x1080;
                    }
                }
            }
        }
    }

    /// <summary>
    /// When the product type changes, the default goes back to thirty, the explicit rate is cleared
    /// to null, and listeners are told that FramesPerSecond changed.
    /// </summary>
    public void Receive(ProductTypeChangedMessage message)
    {
        DefaultFramesPerSecond = FramesPerSecondType.Thirty;
        FramesPerSecond = null;
        RaisePropertyChanged(nameof(FramesPerSecond));
    }

    private void ResetVideoFormat(VideoFormatType value)
    {
        Application.Current.Dispatcher.Invoke(new Action(() => base.Format = value));
    }
}
