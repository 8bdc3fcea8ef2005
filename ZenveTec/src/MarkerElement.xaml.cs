/*
 * A marker that sits on a parent element and shows either a coloured dot or a user-chosen image.
 * The dot takes the size of the red-dot image for the current video format. The parent is held
 * weakly: its size caps the marker's image, and delete and arrow keys are passed on to it.
 * Switching UserImage off resets the marker to a dot, and switching it on prompts for a file,
 * falling back to a dot if none is taken. Initialise applies a saved image, colour and size with
 * prompting suppressed, and it sets the saved size only after the next layout pass.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZenveTec.Settings;
using Helper = ZenveTec.Settings.Helper;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for MarkerElement.xaml
    /// </summary>
    public partial class MarkerElement : Element, IGBallMarker
    {
        #region Constructors

        public MarkerElement(Element parent, string image) : base(ElementType.None)
        {
            // A null or empty image gives a dot at the default size for the current video format;
            // otherwise only the path is stored here.
            if (string.IsNullOrEmpty(image))
            {
                userImage = false;
                SetToDefaultSize(this);
            }
            else
            {
                userImage = true;
                backgroundImage = image;
            }

            // Held weakly so the marker does not keep its parent alive. Members that use
            // ParentElement.Target need the parent to still exist.
            ParentElement = new WeakReference(parent);

            InitializeComponent();
        }

        #endregion

        #region Variables

        /// <summary>
        /// The red default colour used by DrawDot and by MarkerImageConverter's dot.
        /// </summary>
        private Color colour = Color.FromRgb(213, 32, 39);
        private bool userImage;
        /// <summary>
        /// Sizes of the two red-dot images, each read from its file on first use by the properties
        /// below and then reused.
        /// </summary>
        private static Size? redDot1080size;
        private static Size? redDot720size;

        #endregion

        #region Properties

        public override ImageSource BackgroundImageSource
        {
            get
            {
                // Null while the marker is a dot, so anything bound to this shows no image even if
                // the base still holds one.
                if (!userImage)
                {
                    return null;
                }
                return base.BackgroundImageSource;
            }
            protected set { base.BackgroundImageSource = value; }
        }

        public Color Colour
        {
            get { return colour; }
            set
            {
                colour = value;
                RaisePropertyChanged(nameof(Colour));
                // Flags the change and forces OnRender so that the dot is redrawn in the new
                // colour.
                HasChanged = true;
                InvalidateVisual();
            }
        }

        public override bool IsOkToSave
        {
            // A dot can always be saved; a user image can be saved only while its file still
            // exists.
            get { return !userImage || File.Exists(backgroundImage); }
        }

        public bool UserImage
        {
            get { return userImage; }
            set
            {
                if (value != UserImage)
                {
                    userImage = value;
                    RaisePropertyChanged(nameof(UserImage));
                    HasChanged = true;
                    InvalidateVisual();
                    RaisePropertyChanged(nameof(BackgroundImageSource));

                    // While IsInitialising is set, only the flag and notifications change, so
                    // Initialise can switch modes without a prompt or a size reset.
                    if (!IsInitialising)
                    {
                        if (!value)
                        {
                            // Switching the image off returns the marker to the default dot size
                            // and clears the stored path and source.
                            SetToDefaultSize(this);
                            backgroundImage = null;
                            BackgroundImageSource = null;
                            RaisePropertyChanged(nameof(BackgroundImage));
                        }
                        else
                        {
                            // Switching it on prompts for a file; the out variable shadows the
                            // field of the same name. If the prompt is cancelled, or assigning the
                            // path leaves BackgroundImage null, setting UserImage back to false
                            // re-enters this setter and takes the branch above.
                            if (LoadBackgroundImage(Properties.Resources.SelectBackgroundImage, out string backgroundImage))
                            {
                                BackgroundImage = backgroundImage;
                                if (BackgroundImage == null)
                                {
                                    UserImage = false;
                                }
                            }
                            else
                            {
                                UserImage = false;
                            }
                        }
                    }
                }
            }
        }

        protected internal override bool IsMoveable => false;

        protected internal override bool IsParentElement => false;

        protected internal override Size MaximumImageSize
        {
            // A marker's image may be no larger than its parent element.
            get { return ((Element)ParentElement.Target).Size; }
        }

        private static Size RedDot1080Size
        {
            get
            {
                if (!redDot1080size.HasValue)
                {
                    Helper.GetImageSize(new Uri("pack://application:,,,/VBOXVideo;component/Images/Red Dot 1080.png"), out double width, out double height);
                    redDot1080size = new Size(width, height);
                }
                return redDot1080size.Value;
            }
        }

        private static Size RedDot720Size
        {
            get
            {
                if (!redDot720size.HasValue)
                {
                    Helper.GetImageSize(new Uri("pack://application:,,,/VBOXVideo;component/Images/Red Dot 720.png"), out double width, out double height);
                    redDot720size = new Size(width, height);
                }
                return redDot720size.Value;
            }
        }

        internal static Size RedDotSize
        {
            get
            {
                // Any format other than 1920x1080 uses the 720 dot.
                if (((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Video.Format != VideoFormatType.Hd1920x1080)
                {
                    return RedDot720Size;
                }
                return RedDot1080Size;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the image size on every call instead of the cached sizes, and sets only Width and
        /// Height.
        /// </summary>
        internal static void SetToDefaultSize(MarkerElement marker)
        {
            double width;
            double height;

            if (((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Video.Format == VideoFormatType.Hd1920x1080)
            {
                Helper.GetImageSize(new Uri("pack://application:,,,/VBOXVideo;component/Images/Red Dot 1080.png"), out width, out height);
            }
            else
            {
                Helper.GetImageSize(new Uri("pack://application:,,,/VBOXVideo;component/Images/Red Dot 720.png"), out width, out height);
            }
            marker.Width = width;
            marker.Height = height;
        }

        protected override void DisplayImageTooLargeErrorMessage()
        {
            // The limit shown is the parent's size, because MaximumImageSize comes from the
            // parent.
            ActiproSoftware.Windows.Controls.ThemedMessageBox.Show(Application.Current.MainWindow, string.Format(Properties.Resources.ImageExceedsMaximumSize, MaximumImageSize.Width, MaximumImageSize.Height) + System.Environment.NewLine + Properties.Resources.UnableToSetAsMarkerImage);
        }

        protected internal override void GetThumbnailImage(DrawingContext ctx, bool addDynamicLayer, out double width, out double height, Point location = default)
        {
            // Cases are tried in order: the built-in names RedDot and Heart, then a loaded image
            // source, then the plain dot, and last the stored file path. The width and height
            // returned are the size actually drawn.
            if (string.Equals(BackgroundImage, "RedDot"))
            {
                if (((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Video.Format == VideoFormatType.Hd1920x1080)
                {
                    Helper.GetImageSize(new Uri("pack://application:,,,/VBOXVideo;component/Images/Red Dot 1080.png"), out width, out height);
                    ctx.DrawImage(BitmapFrame.Create(new Uri("pack://application:,,,/VBOXVideo;component/Images/Red Dot 1080.png")), new Rect(location, new Size(width, height)));
                }
                else
                {
                    Helper.GetImageSize(new Uri("pack://application:,,,/VBOXVideo;component/Images/Red Dot 720.png"), out width, out height);
                    ctx.DrawImage(BitmapFrame.Create(new Uri("pack://application:,,,/VBOXVideo;component/Images/Red Dot 720.png")), new Rect(location, new Size(width, height)));
                }
            }
            else if (string.Equals(BackgroundImage, "Heart"))
            {
                Helper.GetImageSize(new Uri("pack://application:,,,/VBOXVideo;component/Images/Heart.png"), out width, out height);
                ctx.DrawImage(BitmapFrame.Create(new Uri("pack://application:,,,/VBOXVideo;component/Images/Heart.png")), new Rect(location, new Size(width, height)));
            }
            else if (BackgroundImageSource != null)
            {
                base.GetThumbnailImage(ctx, addDynamicLayer, out width, out height, location);
            }
            else if (!userImage)
            {
                // The dot uses the marker's current layout size, so the thumbnail matches the
                // marker on screen.
                width = ActualWidth;
                height = ActualHeight;
                DrawDot(ctx, location);
                if (addDynamicLayer)
                {
                    GetDynamicLayerImage(ctx, location);
                }
            }
            else
            {
                // Reached only when a user image is set but no source is loaded; the image is
                // drawn straight from the stored path.
                GetThumbnailImage(ctx, addDynamicLayer, out width, out height, location, backgroundImage);
            }
        }

        protected internal override void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Delete, Back and the arrow keys act on the parent element rather than the marker,
            // and are marked handled. All other keys get the base handling.
            switch (e.Key)
            {
                case Key.Delete:
                case Key.Back:
                    ((Element)ParentElement.Target).DeleteElement.Execute(null);
                    e.Handled = true;
                    break;
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                    ((Element)ParentElement.Target).Move(e.Key);
                    e.Handled = true;
                    break;
                default:
                    base.OnKeyDown(sender, e);
                    break;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A dot needs no image, so only the user-image case uses the base rendering.
            if (userImage)
            {
                base.OnRender(drawingContext);
            }
            else
            {
                DrawDot(drawingContext, new Point());
            }
        }

        /// <summary>
        /// Draws the marker's dot with its top left corner at location. The ellipse fills the
        /// actual layout size, so the dot follows any resize; the pen uses the same brush so the
        /// edge matches the fill.
        /// </summary>
        internal void DrawDot(DrawingContext drawingContext, Point location)
        {
            SolidColorBrush brush = new SolidColorBrush(Colour);
            // Example: at location (5, 5) with a 20 by 20 layout, the centre is (15, 15) and both
            // radii are 10.
            drawingContext.DrawEllipse(brush, new Pen(brush, 1), new Point(location.X + ActualWidth / 2, location.Y + ActualHeight / 2), ActualWidth / 2, ActualHeight / 2);
        }

        internal void Initialise(string markerImage, Color? markerColour, out Size requiredSize, Size? size = null)
        {
            // requiredSize only echoes the size passed in, or 0 by 0 when none is given.
            requiredSize = size.HasValue ? new Size(size.Value.Width, size.Value.Height) : new Size(0, 0);

            // Suppresses the UserImage prompt and size reset while the saved settings are applied.
            IsInitialising = true;
            if (File.Exists(markerImage))
            {
                UserImage = true;
                LoadDefaultProperties(default, markerImage, false, "", null, null, size, null);
            }
            else
            {
                UserImage = false;
                if (size.HasValue)
                {
                    RequiredSize = new(size.Value.Width, size.Value.Height);
                }
            }
            // A colour takes precedence over an image, so the marker becomes a dot even when the
            // file exists.
            if (markerColour.HasValue)
            {
                Colour = markerColour.Value;
                UserImage = false;
            }
            IsInitialising = false;

            // Unhooks itself first, so it runs once, on the first layout update after Initialise.
            // It then applies RequiredSize and clears it.
            void MarkerElement_LayoutUpdated(object sender, System.EventArgs e)
            {
                LayoutUpdated -= MarkerElement_LayoutUpdated;

                if (RequiredSize.HasValue)
                {
                    Size = new Size(RequiredSize.Value.Width, RequiredSize.Value.Height);
                    RequiredSize = null;
                }
            }

            // Hooked only when a size was given; InvalidateVisual brings on the layout pass that
            // fires the handler.
            if (size.HasValue)
            {
                LayoutUpdated += MarkerElement_LayoutUpdated;
                InvalidateVisual();
            }
        }

        private void GetThumbnailImage(DrawingContext ctx, bool addDynamicLayer, out double width, out double height, Point location, string image)
        {
            // Draws the file at the size Helper.GetImageSize reports for it rather than at the
            // marker's layout size.
            Helper.GetImageSize(image, out width, out height);

            ctx.DrawImage(Element.GetImageSource(image), new Rect(location, new Size(width, height)));

            if (addDynamicLayer)
            {
                GetDynamicLayerImage(ctx, location);
            }
        }
        #endregion
    }
}
