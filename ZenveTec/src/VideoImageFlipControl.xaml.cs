/*
 * Mirrors an image when the bound camera's flip setting changes. Assigning Camera moves the
 * PropertyChanged subscription from the old camera to the new one and sets the scale transform at
 * once. Later changes to the camera's ImageFlip animate the scale transform instead. A flip of 180
 * degrees on an axis becomes a scale of -1 on that axis, and anything else becomes 1.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ZenveTec.Settings;

namespace ZenveTec;

public partial class VideoImageFlipControl : UserControl
{
    /// <summary>
    /// Offers only the two horizontal choices, no flip and 180 degrees.
    /// </summary>
    public static VideoImageFlip[] HorizontalImageFlipValues { get; } = new[] { VideoImageFlip.ZeroDegrees, VideoImageFlip.OneHundredAndEightyDegrees };

    public static readonly DependencyProperty CameraProperty =
        DependencyProperty.Register(nameof(Camera), typeof(IPictureInPicture), typeof(VideoImageFlipControl),
            new PropertyMetadata(null, OnCameraChanged));

    public VideoImageFlipControl()
    {
        InitializeComponent();
    }

    public IPictureInPicture Camera
    {
        get => (IPictureInPicture)GetValue(CameraProperty);
        set => SetValue(CameraProperty, value);
    }

    /// <summary>
    /// Unhooking the old camera stops a camera that is no longer shown from still driving this
    /// control's transform. A new value that does not raise PropertyChanged is still applied once,
    /// but later changes to it are not followed.
    /// </summary>
    private static void OnCameraChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        VideoImageFlipControl control = (VideoImageFlipControl)d;

        if (e.OldValue is INotifyPropertyChanged oldCamera)
        {
            oldCamera.PropertyChanged -= control.OnCameraPropertyChanged;
        }

        if (e.NewValue is INotifyPropertyChanged newCamera)
        {
            newCamera.PropertyChanged += control.OnCameraPropertyChanged;
        }

        // Update transform without animation for initial load
        if (e.NewValue is IPictureInPicture newPipCamera)
        {
            control.UpdateFlipTransform(newPipCamera, animate: false);
        }
    }

    /// <summary>
    /// The property is matched by its literal name. A camera that raises the notification under a
    /// different name does not update the transform.
    /// </summary>
    private void OnCameraPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "ImageFlip")
        {
            UpdateFlipTransform((IPictureInPicture)sender!, animate: true);
        }
    }

    /// <summary>
    /// A null ImageFlip falls back to the Standard option. For example, a horizontal flip of 180
    /// degrees with no vertical flip gives ScaleX -1 and ScaleY 1, which mirrors the image left to
    /// right.
    /// </summary>
    private void UpdateFlipTransform(IPictureInPicture camera, bool animate)
    {
        (VideoImageFlip flipHorizontal, VideoImageFlip flipVertical) = (camera.ImageFlip ?? ImageFlipOption.Standard).GetImageFlip();

        double targetScaleX = flipHorizontal == VideoImageFlip.OneHundredAndEightyDegrees ? -1 : 1;
        double targetScaleY = flipVertical == VideoImageFlip.OneHundredAndEightyDegrees ? -1 : 1;

        if (animate)
        {
            AnimateFlip(targetScaleX, targetScaleY);
        }
        else
        {
            // Animations are cleared first so a value held by an earlier animation does not
            // take precedence over the direct assignment.
            imageScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, null);
            imageScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, null);
            imageScaleTransform.ScaleX = targetScaleX;
            imageScaleTransform.ScaleY = targetScaleY;
        }
    }

    private static readonly TimeSpan AnimationDuration = TimeSpan.FromMilliseconds(300);

    /// <summary>
    /// Each animation sets only a target value, so it starts from the transform's current value. A
    /// flip that reverses mid-animation therefore continues smoothly from wherever the scale is.
    /// </summary>
    private void AnimateFlip(double targetScaleX, double targetScaleY)
    {
        CubicEase easingFunction = new CubicEase { EasingMode = EasingMode.EaseInOut };

        DoubleAnimation scaleXAnimation = new DoubleAnimation(targetScaleX, AnimationDuration)
        {
            EasingFunction = easingFunction
        };

        DoubleAnimation scaleYAnimation = new DoubleAnimation(targetScaleY, AnimationDuration)
        {
            EasingFunction = easingFunction
        };

        // Starting a new animation on a property replaces any animation already running on it.
        imageScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, scaleXAnimation);
        imageScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, scaleYAnimation);
    }
}
