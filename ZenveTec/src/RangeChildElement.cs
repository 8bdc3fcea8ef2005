using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Racelogic.Core;
using Racelogic.Core.Win;
using Racelogic.Utilities;
using Racelogic.Utilities.Win;
using ZenveTec.Properties;
using ZenveTec.Settings;
using ThemedMessageBox = ActiproSoftware.Windows.Controls.ThemedMessageBox;

namespace ZenveTec
{
    /// <summary>
    /// A class to store a minument and maximum value <para/>
    /// also stores information about the path to the backgroundimage <para/>
    /// this is used within the <see cref="RangeElementControl"/> to display background images
    /// </summary>
    public class RangeChildElement : Racelogic.Utilities.Win.BasePropertyChanged, IRangeChild
    {
        /// <summary>
        /// Determines whether this instance [can set image] acording to the provided parameters.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns></returns>
        private bool CanSetImage(object param)
        {
            // The command can run only while this range shows a picture.
            return displayType == RangeDisplayType.Image;
        }

        /// <summary>
        /// Static, so the last display type chosen by the user becomes the starting type of every
        /// newly created child.
        /// </summary>
        private static RangeDisplayType DefaultDisplayType = RangeDisplayType.Text;
        private static Point DefaultLocation = new Point(0, 0);

        /// <summary>
        /// Executes the set image.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void ExecuteSetImage(object param)
        {
            string path = param as string;

            // A path passed as the parameter is used when the file exists. Otherwise the user is
            // asked to pick an image, and nothing is set if the user cancels.
            if (File.Exists(path) || Element.LoadBackgroundImage(Resources.SelectBackgroundImage, out path))
            {
                double tempWidth, tempHeight;

                Settings.Helper.GetImageSize(path, out tempWidth, out tempHeight);

                bool imageFits = true;

                string newLine = Environment.NewLine;

                var maximumImageSize = ((Element)ParentElement.Target).Size;

                // An image larger than the parent element in either dimension is rejected with a
                // message, and the current image is kept.
                if (((tempWidth > maximumImageSize.Width) || (tempHeight > maximumImageSize.Height)))
                {
                    string ImageTooBig()
                    {
                        return string.Format(Resources.ImageExceedsMaximumSize, maximumImageSize.Width, maximumImageSize.Height);
                    }

                    string ResizeImageOrSelectNew() 
                    {
                        return string.Format(Resources.ResizeElementOrSelectSmallerOne, ElementTypeAsString(), tempWidth, tempHeight);
                    }

                    ThemedMessageBox.Show(Application.Current.MainWindow, $"{UnableToSetImage()}{newLine}{newLine}{ImageTooBig()}{newLine}{ResizeImageOrSelectNew()}");
                    imageFits = false;
                }

                if (imageFits)
                {
                    BackgroundImage = path;
                    OriginalSize = new Size(tempWidth, tempHeight);
                    Size = new Size(tempWidth, tempHeight);

                    // Change tracking on the parent is suppressed while Size is announced, so the
                    // resize is not counted as a parent change. Suppression is cleared only if
                    // this call turned it on.
                    var originalValue = Element.SetSupressIHasChanged((Element)ParentElement.Target);
                    RaisePropertyChanged("Size");
                    if (originalValue)
                    {
                        Element.ClearSupressIHasChanged((Element)ParentElement.Target);
                    }
                }
            }

            // A range element, but not a carousel, with no usable image falls back to text. This
            // runs on a background task that dispatches back to the UI thread.
            if (!File.Exists(image) 
             && ParentElement.Target is RangeElement rangeElement 
             && rangeElement.ElementType == ElementType.Range)
            {
                System.Threading.Tasks.Task.Run(() => { SetDisplayType(RangeDisplayType.Text); });
            }

            string UnableToSetImage()
            {
                return string.Format(Resources.UnableToSetAsElementImage, ElementTypeAsString());
            }

            string ElementTypeAsString()
            {
                return (ParentElement.Target as RangeElement) is { ElementType: ElementType.Carousel } ? Resources.Carousel.ToLower() : Resources.Range.ToLower();
            }
        }

        private void SetDisplayType(RangeDisplayType displayType)
        {
            // The displayType parameter is ignored, so this always switches the display to text.
            Application.Current.Dispatcher.Invoke(() => { DisplayType = RangeDisplayType.Text; });
        }

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeChildElement"/> class.
        /// </summary>
        /// <param name="range">The range.</param>
        internal RangeChildElement(RangeElement parent, RangeChildElement range, bool isDefaultRange)
        {
            ParentElement = new WeakReference(parent);
            IsCarousel = parent != null && parent.ElementType == ElementType.Carousel;
            // Copies the minimum and maximum into a new MinMax, so editing this copy does not
            // affect the source range.
            Range = new MinMax(range.Range.Minimum, range.Range.Maximum);
            Range.PropertyChanged += RangePropertyChanged;
            IsDefaultRange = isDefaultRange;
            SetBackgroundImage = new Racelogic.Core.Win.RacelogicCommand(ExecuteSetImage, CanSetImage);
            text = range.text;
            image = range.image;
            colour = range.colour;
            Location = new Point(range.Location.X, range.Location.Y);
            Size = new Size(range.Size.Width, range.Size.Height);
            // A carousel child always shows a picture, whatever the source range used.
            displayType = IsCarousel ? RangeDisplayType.Image : range.displayType;

            if (displayType == RangeDisplayType.Image)
            {
                // OriginalSize is taken from the image file only when that file exists and its
                // size can be read. Otherwise it falls back to Size.
                if (System.IO.File.Exists(image) && Settings.Helper.GetImageSize(image, out var width, out var height))
                {
                    OriginalSize = new Size(width, height);
                }
            }

            // The assignments above are a copy, not a user edit, so the change flag starts
            // cleared.
            HasChanged = false;
        }

        internal RangeChildElement(RangeElement parent, bool isDefaultRange = false)
            : this(parent, isDefaultRange, null)
        {
        }

        internal RangeChildElement(RangeElement parent, string backgroundImage)
            : this(parent, false, backgroundImage)
        {
        }

        internal RangeChildElement(RangeElement parent, bool isDefaultRange, string backgroundImage)
        {
            ParentElement = new WeakReference(parent);
            // The text colour is inherited from the parent's typeface options, or the default
            // colour when there is no parent.
            colour = parent?.TypeFaceOptions?.Colour ?? TypeFaceOptions.DefaultColour;
            IsCarousel = parent != null && parent.ElementType == ElementType.Carousel;
            Range = new MinMax(0, 1);
            Range.PropertyChanged += RangePropertyChanged;
            IsDefaultRange = isDefaultRange;
            SetBackgroundImage = new Racelogic.Core.Win.RacelogicCommand(ExecuteSetImage, CanSetImage);

            if (IsCarousel)
            {
                displayType = RangeDisplayType.Image;
            }

            // The && operators bind tighter than ||. A default range always prompts for an image.
            // Any other child prompts only when it shows a picture and has a parent.
            if (displayType == RangeDisplayType.Image && !isDefaultRange && parent != null || isDefaultRange)
            {
                SetBackgroundImage.Execute(backgroundImage);
            }

            // Children of the same parent start at that parent's last child location. Orphan
            // children share the static default location.
            if ((this.ParentElement.Target as RangeElement) is { } range)
            {
                this.location = new Point(range.DefaultChildLocation.X, range.DefaultChildLocation.Y);
            }
            else
            {
                this.location = new Point(DefaultLocation.X, DefaultLocation.Y);
            }
        }

        #endregion Public Constructors

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance is carousel.
        /// </summary>
        /// <value><c>true</c> if this instance is carousel; otherwise, <c>false</c>.</value>
        public bool IsCarousel { get; private set; }

        /// <summary>
        /// Gets or sets the colour.
        /// </summary>
        /// <value>The colour.</value>
        public Color Colour
        {
            get => colour;
            set
            {
                if (value != colour)
                {
                    colour = value;
                    RaisePropertyChanged("Colour");
                    HasChanged = true;
                }
            }
        }

        private Color colour;

        /// <summary>
        /// Gets or sets the type of the display.
        /// </summary>
        /// <value>The type of the display.</value>
        public RangeDisplayType DisplayType
        {
            // A carousel always reports Picture, whatever is stored.
            get => IsCarousel ? RangeDisplayType.Image : displayType;
            set
            {
                if (!IsCarousel)
                {
                    if (value != displayType)
                    {
                        displayType = value;
                        DefaultDisplayType = value;
                        RaisePropertyChanged(@"DisplayType");
                        if (value == RangeDisplayType.Image) // Picture
                        {
                            // Switching to Picture prompts for an image when none exists.
                            // Otherwise the size is taken from the existing image.
                            if (!File.Exists(image))
                            {
                                SetBackgroundImage.Execute(null);
                            }
                            else
                            {
                                Settings.Helper.GetImageSize(image, out var width, out var height);
                                Size = new Size(width, height);
                                RaisePropertyChanged("Size");
                            }
                        }
                        HasChanged = true;
                    }
                }
            }
        }

        private RangeDisplayType displayType = DefaultDisplayType;

        /// <summary>
        /// Gets or sets the ImagePath.
        /// </summary>
        /// <value>The ImagePath.</value>
        public string BackgroundImage
        {
            get => image;
            internal set
            {
                if (!string.Equals(value, image))
                {
                    image = value;
                    RaisePropertyChanged("BackgroundImage");
                    HasChanged = true;
                }
            }
        }

        private string image;

        /// <summary>
        /// Gets a value indicating whether this instance is ok to save.
        /// </summary>
        /// <value><c>true</c> if this instance is ok to save; otherwise, <c>false</c>.</value>
        public bool IsOkToSave
        {
            get
            {
                // Content is acceptable when the range shows text, or when its image file exists.
                bool ContentOk() => DisplayType == RangeDisplayType.Text || File.Exists(BackgroundImage);

                // A default range skips the range min/max check and checks only its content.
                return IsDefaultRange ? ContentOk() : Range.IsOkToSave && ContentOk();
            }
        }

        /// <summary>
        /// Gets or sets the range.
        /// </summary>
        /// <value>The range.</value>
        public MinMax Range { get; private set; }

        /// <summary>
        /// Gets or sets the set background image command.
        /// </summary>
        /// <value>The set ImagePath command.</value>
        public ICommand SetBackgroundImage { get; private set; }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get => text;
            set
            {
                if (!string.Equals(value, text))
                {
                    text = value;
                    RaisePropertyChanged("Text");
                    HasChanged = true;
                }
            }
        }

        private string text = "";

        #endregion Properties

        #region Internal Properties

        /// <summary>
        /// Gets or sets the <see cref="ParentElement"/>
        /// </summary>
        /// <value>The parent element.</value>
        protected internal WeakReference ParentElement { get; set; }

        /// <summary>
        /// Gets the error string.
        /// </summary>
        /// <value>The error string.</value>
        internal string ErrorString
        {
            get
            {
                // The range errors come first, followed by any content error.
                var error = new System.Text.StringBuilder(Range.ErrorString);

                if (displayType == RangeDisplayType.Image)
                {
                    if (!File.Exists(BackgroundImage))
                    {
                        error.AppendLine(Resources.BackgroundImageNotSet);
                    }
                }
                else
                {
                    // Empty text is accepted for the default range.
                    if (!IsDefaultRange && string.IsNullOrWhiteSpace(text))
                    {
                        error.AppendLine(Resources.TextCannotBeEmpty);
                    }
                }

                return error.ToString();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has changed.
        /// </summary>
        /// <value><c>true</c> if this instance has changed; otherwise, <c>false</c>.</value>
        internal bool HasChanged { get => hasChanged || Range.HasChanged; private set => hasChanged = value; }

        private bool hasChanged;

        /// <summary>
        /// Gets the location within the element of the image.
        /// </summary>
        /// <value>The location.</value>
        internal Point Location
        {
            get => location;
            set
            {
                if ((location.X != value.X) || (location.Y != value.Y))
                {
                    location = new Point(value.X, value.Y);

                    // The new location is also remembered as the start point for the next child
                    // created.
                    if (ParentElement.Target is RangeElement rangeElement)
                    {
                        rangeElement.DefaultChildLocation = new Point(value.X, value.Y); 
                    }
                    else
                    {
                        DefaultLocation = new Point(value.X, value.Y);
                    }

                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the original size of the image.
        /// </summary>
        /// <value>The size of the original.</value>
        internal Size? OriginalSize { get => originalSize ?? Size; private set => originalSize = value; }

        /// <summary>
        /// Gets the size of the image
        /// </summary>
        /// <value>The size of the image.</value>
        internal Size Size
        {
            get => size;
            set
            {
                // If any value is different to the last.
                if ((int)size.Width != (int)value.Width || (int)size.Height != (int)value.Height)
                {
                    size = new Size((int)value.Width, (int)value.Height);
                    HasChanged = true;
                }
            }
        }

        private bool IsDefaultRange { get; set; }

        private Point location;

        private Size? originalSize;

        private Size size;

        double IRangeChild.Minimum => Range.Minimum;

        double IRangeChild.Maximum => Range.Maximum;

        Point IRangeChild.Location => Location;

        Size IRangeChild.Size => Size;

        Size? IRangeChild.OriginalSize => OriginalSize;

        #endregion Internal Properties

        #region Internal Methods

        /// <summary>
        /// Clears the has changed flag
        /// </summary>
        internal void ClearHasChanged()
        {
            HasChanged = false;
            Range.ClearHasChanged();
        }

        /// <summary>
        /// Passes on a change of the <see cref="Range"/> as a change of this instance
        /// </summary>
        /// <param name="s">The source of the event</param>
        /// <param name="e">The event data</param>
        private void RangePropertyChanged(object s, PropertyChangedEventArgs e)
        {
            // The Range property is raised again, so bindings on this child refresh when the min
            // or max changes.
            RaisePropertyChanged("Range");
        }

        #endregion Internal Methods
    }
}
