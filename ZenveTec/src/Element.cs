/*
 * Base WPF control for items placed on the scene canvas, holding position, size, background image,
 * parameter binding and the commands behind the element's context menu. The static constructor
 * hands CheckNewLocationIsOk to MoveHelper, and arrow keys, snapping and TemporaryLocation also
 * route through it. It clamps a position to the shared SceneCanvas and carries every member of the
 * element's temporary or saved group by the same offset. Edits set HasChanged and call
 * RaiseOnHasChanged, which asks Undo to save settings when the element, or its nearest top-level
 * ancestor, implements IUndo. Property notifications stay silent until the first LayoutUpdated
 * pass sets HasBeenRendered; that pass also applies any pending RequiredSize and clears the
 * changed flags, so loading a scene does not count as an edit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ZenveTec.Settings;
using ZenveTec.Properties;
using Racelogic.Core;
using Racelogic.Core.Win;
using Racelogic.LapTiming;
using Racelogic.WPF.Utilities;
using Xceed.Wpf.Toolkit;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using RacelogicCommand = Racelogic.Core.Win.RacelogicCommand;

namespace ZenveTec
{
    public class Element : ContentControl, INotifyPropertyChanged, IDisposable, ISceneElement
    {
        #region Members

        /// <summary>
        /// Shared by every element and read from application resources when the class is first
        /// touched, so the UserSettings resource must exist before any Element is used. Its
        /// AutoUpdateElements and ShowTransparentElements flags control test-value activation and
        /// the dashed outline drawn in OnRender.
        /// </summary>
        protected static UserSettings MySettings = ((UserSettings)(Application.Current.Resources["UserSettings"]));

        private ImageSource backgroundImageSource;
        private bool hasChanged;
        private bool isBackgroundTransparent;
        private bool isSelected;
        private Point location;
        /// <summary>
        /// Null until a background image is applied. The OriginalSize getter then falls back to the
        /// current Size, so for an element without an image CanReturnToOriginalSize compares the
        /// size with itself and stays disabled.
        /// </summary>
        private Size? originalSize;

        /// <summary>
        /// Raw image path. It is kept while the background is transparent, so turning transparency
        /// off can rebuild the image from it. The public BackgroundImage getter reports
        /// "Transparent" instead during that time.
        /// </summary>
        protected string backgroundImage = "";
        protected bool maintainAspectRatio = true;

        private ParameterProperties parameter;

        private string saveName = "";

        private static SceneCanvas SceneCanvas;
        private bool showOutlineWhenBackgroundIsTransparent = true;

        #endregion

        #region Constructor

        public Element()
        {
        }

        /// <summary>
        /// Runs once, before the first Element is created. Installing CheckNewLocationIsOk as
        /// MoveHelper.CheckLocation lets code outside this class apply the same canvas clamping and
        /// group moves.
        /// </summary>
        static Element()
        {
            SceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
            MoveHelper.CheckLocation = new Func<FrameworkElement, double, double, Point>(CheckNewLocationIsOk);
        }

        /// <summary>
        /// Wires the parameter, all commands, the starting size, the keyboard and mouse handlers
        /// and the starting position. IsParentElement and IsMoveable are virtual, so the checks
        /// below run the most derived override before the derived constructor body has executed.
        /// </summary>
        protected Element(ElementType elementType)
        {
            HasBeenRendered = false;
            ElementType = elementType;
            parameter = new ParameterProperties(elementType);
            // Only changes to the selected parameter, its units or the performance-test display
            // are forwarded. All of them are reported under the single name Parameter, so each one
            // goes through RaiseOnHasChanged and can become an undo snapshot.
            parameter.PropertyChanged += new PropertyChangedEventHandler((s, e) =>
            {
                if (e.PropertyName == nameof(ParameterProperties.Parameter) ||
                    e.PropertyName == nameof(ParameterProperties.SpeedUnits) ||
                    e.PropertyName == nameof(ParameterProperties.DistanceUnits) ||
                    e.PropertyName == nameof(ParameterProperties.AccelerationUnits) ||
                    e.PropertyName == nameof(ParameterProperties.PerformanceTestDisplay))
                {
                    RaiseOnHasChanged(nameof(ParameterProperties.Parameter));
                }
            });

            // Each command pairs an execute method with a CanExecute test. GroupMenuActive,
            // LayerMenuActive and LibraryMenuActive have no execute action; they only report
            // whether anything in their submenu is enabled.
            AddToLibrary = new RacelogicCommand(ExecuteAddToLibrary, CanAddToLibrary);
            BringForward = new RacelogicCommand(ExecuteBringForward, CanBringToFront);
            BringToFront = new RacelogicCommand(ExecuteBringToFront, CanBringToFront);
            Copy = new RacelogicCommand(ExecuteCopyElement, CanCopyDeleteElement);
            DeleteElement = new RacelogicCommand(ExecuteDeleteElement, CanCopyDeleteElement);
            DeleteFromLibrary = new RacelogicCommand(ExecuteDeleteFromLibrary, CanDeleteFromLibrary);
            GroupMenuActive = new RacelogicCommand(null, IsGroupMenuActive);
            LayerMenuActive = new RacelogicCommand(null, IsLayerMenuActive);
            LibraryMenuActive = new RacelogicCommand(null, IsLibraryMenuActive);
            ReturnToOriginalSize = new RacelogicCommand(ExecuteReturnToOriginalSize, CanReturnToOriginalSize);
            SendBackward = new RacelogicCommand(ExecuteSendBackward, CanSendToBack);
            SendToBack = new RacelogicCommand(ExecuteSendToBack, CanSendToBack);
            SetBackgroundImage = new RacelogicCommand(ExecuteSetBackgroundImage, CanSetBackgroundImage);

            // Any size change, including one made by layout, marks the element changed and
            // notifies both Size and TemporarySize.
            SizeChanged += new SizeChangedEventHandler(ElementSizeChanged);

            // New elements start square. The width is NewElementSize for 1920x1080 output and
            // NewElementSize720 otherwise, and Height copies it. A RequiredSize applied in
            // ElementLayoutUpdated may later replace this.
            Width = ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Video.Format == VideoFormatType.Hd1920x1080 ? (double)Application.Current.Resources["NewElementSize"] : (double)Application.Current.Resources["NewElementSize720"];
            Height = Width;
            // ElementLayoutUpdated unsubscribes itself, so it finishes initialisation once, after
            // the first layout pass.
            this.LayoutUpdated += new EventHandler(ElementLayoutUpdated);

            this.Focusable = true;

            KeyDown += new KeyEventHandler(OnKeyDown);
            KeyUp += new KeyEventHandler(OnKeyUp);

            SceneCanvas sc = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]);

            // Top-level elements get a context menu. They are placed at the visible top-left
            // corner of the scrolled canvas, converted to canvas units by the zoom scale: a scroll
            // offset of (400, 200) at zoom 2 places the element at (200, 100). Elements that are
            // not top-level start at (0, 0).
            if (IsParentElement)
            {
                ContextMenu = new ElementContextMenu();
                double zoomScale = sc.CurrentZoomScale;

                SetLocation(new Point(sc.ScrollViewerOffset.X / zoomScale, sc.ScrollViewerOffset.Y / zoomScale));
            }
            else
            {
                SetLocation(new Point(0, 0));
            }

            if (IsMoveable)
            {
                this.Cursor = Cursors.SizeAll;
            }

            // Skipped while a text element is being edited or a picture-in-picture element is
            // cropping, so those gestures keep the mouse. Capturing the mouse keeps mouse events
            // coming to this element while it is dragged, even when the pointer leaves it.
            this.PreviewMouseLeftButtonDown += (s, e) =>
            {
                Console.WriteLine("************************************************************");
                Console.WriteLine($"PreviewMouseLeftButtonDown: {this.ElementType}, MouseCaptured={Mouse.Captured?.GetType().Name}");
                if (!(ElementType == ElementType.Text && ((TextElement)this).IsEditable))
                {
                    if (!(ElementType == ElementType.PiP && ((PictureInPictureElement)this).IsCropping))
                    {
                        Mouse.Capture(this);
                        Console.WriteLine("  After Mouse.Capture(this): MouseCaptured=" + Mouse.Captured?.GetType().Name);
                        HasMoved = false;
                        // If the position differs from OldLocation, that earlier move is reported
                        // first. The current position then becomes the reference point for this
                        // press.
                        if (OldLocation != null && !Location.Equals(OldLocation.Value))
                        {
                            RaiseOnHasChanged(nameof(Location));
                        }

                        OldLocation = new Point(Location.X, Location.Y);
                    }
                }
            };

            // Uses the same exclusions as the press handler, so capture is released only when the
            // press handler took it.
            PreviewMouseLeftButtonUp += new MouseButtonEventHandler((s, e) =>
            {
                Console.WriteLine($"PreviewMouseLeftButtonUp: {this.ElementType}, HasMoved={this.HasMoved}, Parent={((FrameworkElement)this).Parent?.GetType().Name}, MouseCaptured={Mouse.Captured?.GetType().Name}");
                if (!(ElementType == ElementType.Text && ((TextElement)this).IsEditable))
                {
                    if (!(ElementType == ElementType.PiP && ((PictureInPictureElement)this).IsCropping))
                    {
                        Mouse.Capture(null);
                        Console.WriteLine($"  After Mouse.Capture(null): MouseCaptured=" + Mouse.Captured?.GetType().Name);
                        // Only a press that actually moved the element is snapped and recorded.
                        // With snap-to-grid on, the dropped position is adjusted first, so the
                        // undo record below stores the snapped location.
                        if (HasMoved)
                        {
                            if (sc.SnapToGrid)
                            {
                                this.HasMoved = false;
                                SnapToGrid();
                            }

                            if (OldLocation != null && !Location.Equals(OldLocation.Value))
                            {
                                RaiseOnHasChanged(nameof(Location));
                                OldLocation = new Point(Location.X, Location.Y);
                            }
                        }
                        // Ends the gesture in MoveHelper. Focus then moves to the element so arrow
                        // keys, Delete and Ctrl+C reach OnKeyDown.
                        MoveHelper.ClearElementsThatCanBeMoved();

                        this.Focus();
                    }
                }
                Console.WriteLine("************************************************************");
            });
        }

        #endregion

        #region Properties

        public int? GroupIndex
        {
            get;
            set;
        }

        internal static bool SaveSettingsRequired { get; set; } = false;

        public ICommand AddToLibrary
        {
            get;
            private set;
        }

        /// <summary>
        /// The setter acts only when the file's pixel size can be read. Nothing happens when both
        /// the path and the current size already match the stored ones. A file that cannot be read
        /// shows an error and leaves the element unchanged.
        /// </summary>
        public virtual string BackgroundImage
        {
            get
            {
                return IsBackgroundTransparent ? "Transparent" : backgroundImage;
            }
            set
            {
                if (Helper.GetImageSize(value, out double newWidth, out double newHeight))
                {
                    if (value != backgroundImage || OriginalSize?.Width != Size.Width || OriginalSize?.Height != Size.Height)
                    {
                        bool isOk = true;
                        // The size limits are skipped while IsInitialising is set by
                        // LoadDefaultProperties, so saved scenes reload their images whatever the
                        // current limits are. Otherwise an image that is too large or too small is
                        // rejected with a message.
                        if (!IsInitialising)
                        {
                            if (newWidth > MaximumImageSize.Width || newHeight > MaximumImageSize.Height)
                            {
                                DisplayImageTooLargeErrorMessage();
                                isOk = false;
                            }
                            if (newWidth < MinimumImageSize.Width || newHeight < MinimumImageSize.Height)
                            {
                                ActiproSoftware.Windows.Controls.ThemedMessageBox.Show(Properties.Resources.ImageTooSmall);
                                isOk = false;
                            }
                        }
                        if (isOk)
                        {
                            backgroundImage = value;
                            RaisePropertyChanged();

                            // RequiredSize, set when a saved element is loaded, takes precedence
                            // over the image's own pixel size and is used up here. Example: a
                            // 640x480 image with RequiredSize 320x240 gives Size and OriginalSize
                            // both 320x240.
                            if (RequiredSize != null)
                            {
                                newWidth = RequiredSize.Value.Width;
                                newHeight = RequiredSize.Value.Height;
                                RequiredSize = null;
                            }

                            this.Size = new Size(newWidth, newHeight);
                            OriginalSize = new Size(newWidth, newHeight);
                            BackgroundImageSource = GetImageSource(backgroundImage, isBackgroundTransparent);
                            HasChanged = true;
                            RaiseOnHasChanged(nameof(BackgroundImage));
                        }
                    }
                }
                else
                {
                    ActiproSoftware.Windows.Controls.ThemedMessageBox.Show(Properties.Resources.ErrorOccuredReadingFile + Environment.NewLine + Properties.Resources.UnableToSetAsBackgroundImage);
                }
            }
        }

        public virtual ImageSource BackgroundImageSource
        {
            get
            {
                return backgroundImageSource;
            }
            protected set
            {
                backgroundImageSource = value;
                RaisePropertyChanged();
            }
        }

        public ICommand BringForward
        {
            get;
            private set;
        }

        public ICommand BringToFront
        {
            get;
            private set;
        }

        public virtual bool CanGroup
        {
            get
            {
                return this.IsParentElement;
            }
        }

        public ICommand Copy
        {
            get;
            private set;
        }

        public ICommand DeleteElement
        {
            get;
            private set;
        }

        public ICommand DeleteFromLibrary
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads true when the element or its ParameterProperties has unsaved edits. The setter
        /// ignores attempts to set true while the scene canvas is loading, so building a scene from
        /// file leaves its elements unchanged; clearing the flag always takes effect.
        /// </summary>
        public virtual bool HasChanged
        {
            get
            {
                return hasChanged || parameter.HasChanged;
            }
            protected set
            {
                if (value != hasChanged)
                {
                    if (!(value == true && ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene))
                        hasChanged = value;
                }
            }
        }

        public ElementType ElementType
        {
            get;
            private set;
        }

        public string ElementTypeAsString
        {
            get
            {
                if (ElementType == ElementType.Gauge)
                {
                    return "dialgauge";
                }
                else
                {
                    throw new NotImplementedException($"Element.cs ObjectType - Unhandled ElementType {ElementType}");
                }
            }
        }

        /// <summary>
        /// Lists one line when the parameter cannot be saved and one when the background is opaque
        /// and its file does not exist. An empty string means neither condition holds.
        /// </summary>
        public virtual string ErrorString
        {
            get
            {
                StringBuilder errorString = new StringBuilder();

                if (!Parameter.IsOkToSave)
                    errorString.AppendLine(Parameter.ErrorMessage);

                if (!isBackgroundTransparent && !File.Exists(backgroundImage))
                    errorString.AppendLine(Properties.Resources.BackgroundImageNotSet);

                return errorString.ToString();
            }
        }

        public ICommand GroupMenuActive
        {
            get;
            private set;
        }

        /// <summary>
        /// Carousel elements rerun the body even when the value is unchanged, and they never set
        /// HasChanged here. When transparency is turned off, the current rendered size is passed
        /// back through ResizingBoxAdorner.SetWidthAndHeight.
        /// </summary>
        public virtual bool IsBackgroundTransparent
        {
            get
            {
                return isBackgroundTransparent;
            }
            set
            {
                if (value != isBackgroundTransparent || ElementType == ElementType.Carousel)
                {
                    isBackgroundTransparent = value;
                    RaisePropertyChanged();

                    if (!value)
                        ResizingBoxAdorner.SetWidthAndHeight(this, ActualWidth, ActualHeight, false);

                    BackgroundImageSource = GetImageSource(backgroundImage, isBackgroundTransparent);
                    if (ElementType != ElementType.Carousel)
                    {
                        HasChanged = true;
                    }

                    RaiseOnHasChanged(nameof(IsBackgroundTransparent));

                    // Refreshes commands such as ReturnToOriginalSize, whose CanExecute depends on
                    // transparency.
                    CommandManager.InvalidateRequerySuggested();

                    // Redraws on the UI thread so OnRender can add or remove the dashed outline.
                    // Invoke waits until the redraw has been queued and run.
                    Application.Current.Dispatcher.Invoke(new System.Action(() => { this.InvalidateVisual(); }));
                }
            }
        }

        /// <summary>
        /// Ranges and heart-rate displays can be saved without a background image. Other
        /// types need a transparent background or an existing image file.
        /// </summary>
        public virtual bool IsOkToSave
        {
            get
            {
                return Parameter != null &&
                    Parameter.IsOkToSave &&
                    (isBackgroundTransparent ||
                    File.Exists(backgroundImage) ||
                    (ElementType == ElementType.Range ||
                    ElementType == ElementType.HeartRate));
            }
        }

        /// <summary>
        /// Selecting adds a ResizingBoxAdorner that moves the element through SetLocation, and
        /// records OldSize for CheckForSizeChanged to compare against later. Deselecting removes
        /// the adorner. No adorner is added when the element has no adorner layer yet, although
        /// isSelected still changes.
        /// </summary>
        public virtual bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;

                    AdornerLayer myAdornerLayer = AdornerLayer.GetAdornerLayer(this);
                    if (myAdornerLayer != null)
                    {
                        if (value)
                        {
                            if (SelectedAdorner == null)
                            {
                                SelectedAdorner = new ResizingBoxAdorner(this, ParentElement, SelectedBrush, SetLocation);
                                OldSize = new Size(Size.Width, Size.Height);
                                myAdornerLayer.Add(SelectedAdorner);
                            }
                        }
                        else
                        {
                            if (SelectedAdorner != null)
                            {
                                myAdornerLayer.Remove(SelectedAdorner);
                                SelectedAdorner = null;
                            }
                        }
                    }
                    // With automatic updates on, a selected element's automatic test value is
                    // deactivated and reset, so it holds still while the element is edited.
                    // Deselecting activates it again.
                    if (MySettings.AutoUpdateElements)
                    {
                        if (this is ISupportsAutoTestValue supportsTest)
                        {
                            if (value)
                            {
                                supportsTest.AutomaticTestValue.Deactivate();
                                supportsTest.ResetTestValue(true);
                            }
                            else
                            {
                                supportsTest.AutomaticTestValue.Activate();
                            }
                        }
                    }

                    RaisePropertyChanged(nameof(IsSelected));

                    // On deselection, a move made while selected is reported and the reference
                    // point is dropped. On selection, the current position is stored as that
                    // reference.
                    if (!value)
                    {
                        if (OldLocation != null && !Location.Equals(OldLocation.Value))
                        {
                            RaiseOnHasChanged("Location");
                            OldLocation = null;
                        }
                    }
                    else
                        OldLocation = new Point(location.X, location.Y);
                }
            }
        }

        public ICommand LayerMenuActive
        {
            get;
            private set;
        }

        public ICommand LibraryMenuActive
        {
            get;
            private set;
        }

        /// <summary>
        /// NaN coordinates are ignored and others are rounded to whole pixels, e.g. (10.4, 20.6)
        /// becomes (10, 21); midpoints round to even, so 2.5 becomes 2. SetLocation is called with
        /// the value already stored, so its Equals test finds no difference and it only writes
        /// Canvas.Left and Canvas.Top. This keeps the two setters from calling each other
        /// repeatedly.
        /// </summary>
        public Point Location
        {
            get
            {
                return location;
            }
            set
            {
                if (!double.IsNaN(value.X) && !double.IsNaN(value.Y))
                {
                    Point newValue = new Point(Math.Round(value.X), Math.Round(value.Y));
                    if (newValue.X != location.X || newValue.Y != location.Y)
                    {
                        location = newValue;

                        SetLocation(newValue);
                        // Marker elements move without setting HasMoved or HasChanged, so their
                        // moves do not count as edits here.
                        if (!(this is MarkerElement))
                        {
                            HasMoved = true;
                            HasChanged = true;
                        }
                    }
                    // Raised even when the rounded point is unchanged, so bindings re-read the
                    // stored value after pushing an unrounded or clamped one.
                    RaisePropertyChanged(nameof(Location));
                    RaisePropertyChanged(nameof(TemporaryLocation));
                }
            }
        }

        /// <summary>
        /// Elements that are not top-level always report true. Top-level elements need the flag to
        /// be set, an opaque background and an existing image file. Setting the flag to true
        /// resubmits the current size through ResizingBoxAdorner.SetWidthAndHeight.
        /// </summary>
        public virtual bool MaintainAspectRatio
        {
            get
            {
                return !IsParentElement || (maintainAspectRatio && !IsBackgroundTransparent && File.Exists(BackgroundImage));
            }
            set
            {
                if (value != maintainAspectRatio)
                {
                    maintainAspectRatio = value;
                    RaisePropertyChanged();

                    if (value)
                        ResizingBoxAdorner.SetWidthAndHeight(this, ActualWidth, ActualHeight, false);

                    RaiseOnHasChanged(nameof(MaintainAspectRatio));
                }
            }
        }

        /// <summary>
        /// Zero in the base class. Move adds it to the parent width and height when it computes the
        /// right and bottom limits, still capped by GetMinAndMax. It also compares the negated
        /// offset with the left and top limits.
        /// </summary>
        public virtual Point MaxMinLocationOffset
        {
            get
            {
                return new Point(0, 0);
            }
        }

        /// <summary>
        /// The setter is for bindings that propose a position. With snapping on, only an axis that
        /// actually changed is floored to the grid: X 47 with spacing 10 becomes 40, while an
        /// unchanged Y is left alone. The point is then pulled back inside the canvas and passed to
        /// CheckNewLocationIsOk, which applies it and moves any group.
        /// </summary>
        public Point TemporaryLocation
        {
            get
            {
                return this.Location;
            }
            set
            {
                SceneCanvas sc = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]);
                double newLocationX = value.X;
                double newLocationY = value.Y;

                if (sc.SnapToGrid)
                {
                    if (newLocationX != Location.X)
                        newLocationX -= (newLocationX % (int)sc.GridSpacing);
                    if (newLocationY != Location.Y)
                        newLocationY -= (newLocationY % (int)sc.GridSpacing);
                }
                if ((newLocationX + this.Size.Width) > (int)sc.CanvasSize.Width)
                    newLocationX = (int)(sc.CanvasSize.Width - this.Size.Width);
                if ((newLocationY + this.Size.Height) > (int)((SceneCanvas)Application.Current.Resources["SceneCanvas"]).CanvasSize.Height)
                    newLocationY = (int)(sc.CanvasSize.Height - this.Size.Height);

                this.Location = CheckNewLocationIsOk(this, newLocationX, newLocationY);
            }
        }

        public ParameterProperties Parameter
        {
            get
            {
                return parameter;
            }
        }

        public ICommand ReturnToOriginalSize
        {
            get;
            private set;
        }

        public string SaveName
        {
            get
            {
                return saveName;
            }
            set
            {
                saveName = value;
                RaisePropertyChanged();
            }
        }

        public ICommand SendBackward
        {
            get;
            private set;
        }

        public ICommand SendToBack
        {
            get;
            private set;
        }

        public ICommand SetBackgroundImage
        {
            get;
            private set;
        }

        /// <summary>
        /// Redraws immediately, because OnRender decides from this flag whether a transparent
        /// element gets its dashed outline.
        /// </summary>
        public bool ShowOutlineWhenBackgroundIsTransparent
        {
            get
            {
                return showOutlineWhenBackgroundIsTransparent;
            }
            set
            {
                showOutlineWhenBackgroundIsTransparent = value;
                RaisePropertyChanged();
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// Writes go through ResizingBoxAdorner.SetWidthAndHeight rather than straight to Size, so
        /// resizing rules applied there also apply to bound edits.
        /// </summary>
        public Size TemporarySize
        {
            get
            {
                return Size;
            }
            set
            {
                ResizingBoxAdorner.SetWidthAndHeight(this, value.Width, value.Height, true);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The getter rounds the rendered size, so it reads 0x0 before the first layout. The setter
        /// ignores zero or negative dimensions and truncates to whole pixels, e.g. 120.7 becomes
        /// 120. It then marks the element changed and refreshes command states.
        /// </summary>
        public virtual Size Size
        {
            get
            {
                return new Size(Math.Round(this.ActualWidth), Math.Round(this.ActualHeight));
            }
            protected internal set
            {
                if (value.Width > 0 && value.Height > 0)
                {
                    this.Width = (int)value.Width;
                    this.Height = (int)value.Height;
                    this.InvalidateVisual();
                    RaisePropertyChanged(nameof(Size));
                    RaisePropertyChanged(nameof(TemporarySize));
                    HasChanged = true;
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// While true, this element's own edits are not passed to Undo by RaiseOnHasChanged.
        /// SetSupressIHasChanged and ClearSupressIHasChanged toggle it.
        /// </summary>
        public bool SupressIHasChanged { get; set; }

        Size ISceneElement.Size { get => Size; set => Size = value; }
        Size? ISceneElement.OriginalSize { get => OriginalSize; set => OriginalSize = value; }
        /// <summary>
        /// A size waiting to be applied once. The BackgroundImage setter uses it up when an image
        /// is set; otherwise the first layout pass applies it.
        /// </summary>
        protected Size? RequiredSize { get; set; }
        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Only releases the background image; the event subscriptions made in the constructor stay
        /// in place.
        /// </summary>
        public virtual void Dispose()
        {
            DisposeOfBackgroundImage();
        }

        /// <summary>
        /// Appends the next counter value to the description and keeps counting while any element
        /// already uses that name, compared without regard to case. Example: description "Gauge",
        /// count 2 and an existing "gauge3" give "Gauge3", which clashes, so the recursive call
        /// returns "Gauge4" and count ends at 4. Because count is passed by reference, the caller's
        /// counter advances as well.
        /// </summary>
        protected static string GetUniqueSaveName(string description, ref int count, List<Element> elements)
        {
            string result = $"{description}{++count}";

            if (elements != null)
            {
                foreach (Element e in elements.Where(e => string.Equals(e.saveName, result, StringComparison.OrdinalIgnoreCase)))
                {
                    result = GetUniqueSaveName(description, ref count, elements);
                }
            }

            return result;
        }

        /// <summary>
        /// Fits a child into the parent's original size, keeping a margin of 10. The child first
        /// slides left or up one unit at a time until it fits or its coordinate reaches 5; only
        /// then is its size cut. Example: with a parent 200 wide, a child 150 wide at X 60 ends at
        /// X 40, while a child 195 wide at X 20 stops at X 5 and its width becomes 190.
        /// </summary>
        protected static void ReturnChildToOriginalSize(Size parentOriginalSize, Size childSize, Point childLocation, out Size newSize, out Point newLocation)
        {
            newLocation = new Point(childLocation.X, childLocation.Y);
            newSize = new Size(childSize.Width, childSize.Height);

            while (newSize.Width + newLocation.X > parentOriginalSize.Width - 10)
            {
                if (newLocation.X > 5)
                    newLocation.X--;
                else
                    break;
            }
            while (newSize.Height + newLocation.Y > parentOriginalSize.Height - 10)
            {
                if (newLocation.Y > 5)
                    newLocation.Y--;
                else
                    break;
            }

            if (newLocation.X + newSize.Width > parentOriginalSize.Width - 10 ||
                newLocation.Y + newSize.Height > parentOriginalSize.Height - 10)
            {
                if (newSize.Width + newLocation.X > parentOriginalSize.Width - 10)
                    newSize.Width = parentOriginalSize.Width - 10;
                if (newSize.Height + newLocation.Y > parentOriginalSize.Height - 10)
                    newSize.Height = parentOriginalSize.Height - 10;
            }
        }

        /// <summary>
        /// The checks run in order. A transparent element gets null whatever the file name, an
        /// existing file is loaded, and an empty name gives null. "RedDot" picks the packaged 720
        /// or 1080 image by video format. Any other missing path gets the packaged "Thumbnail not
        /// found" image.
        /// </summary>
        protected internal static ImageSource GetImageSource(string filename, bool isTransparent = false)
        {
            if (isTransparent)
            {
                return null;
            }
            if (File.Exists(filename))
            {
                return ZenveTec.Settings.Helper.GetImageSource(filename);
            }
            if (string.IsNullOrEmpty(filename))
            {
                return null;
            }
            if (string.Equals(filename, "RedDot"))
            {
                if (((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Video.Format != VideoFormatType.Hd1920x1080)
                {
                    return BitmapFrame.Create(new Uri(@"pack://application:,,,/VBOXVideo;component/Images/Red Dot 720.png"));
                }
                else
                {
                    return BitmapFrame.Create(new Uri(@"pack://application:,,,/VBOXVideo;component/Images/Red Dot 1080.png"));
                }
            }
            return BitmapFrame.Create(new Uri(@"pack://application:,,,/VBOXVideo;component/Images/Thumbnail not found.png"));
        }

        protected internal virtual string GetUniqueSaveName(List<Element> elements)
        {
            throw new NotImplementedException("Each element type must declare its own instance of this method");
        }

        /// <summary>
        /// Shows the maximum width and height from MaximumImageSize in the message, so overrides of
        /// that property change the text too.
        /// </summary>
        protected virtual void DisplayImageTooLargeErrorMessage()
        {
            ActiproSoftware.Windows.Controls.ThemedMessageBox.Show($"{string.Format(Properties.Resources.ImageExceedsMaximumSize, MaximumImageSize.Width, MaximumImageSize.Height)}{Environment.NewLine}{Properties.Resources.UnableToSetAsBackgroundImage}");
        }

        /// <summary>
        /// Dropping the image source lets bindings release the image; the stored path is kept.
        /// </summary>
        protected internal virtual void DisposeOfBackgroundImage()
        {
            BackgroundImageSource = null;
        }

        internal virtual void AddDynamicLayerAdorner()
        {
            // Do nothing
        }

        internal virtual void RemoveDynamicLayerAdorner()
        {
            // Do nothing
        }

        /// <summary>
        /// First-layout initialisation. It reads Canvas.Left and Canvas.Top back into Location,
        /// where NaN from an unset value is ignored. It then fixes the measured size into Width and
        /// Height and moves the element left or up if it overhangs the canvas. Example: on a canvas
        /// 1920 wide, an element 300 wide at X 1700 moves to X 1620.
        /// </summary>
        protected virtual void ElementLayoutUpdated(object sender, EventArgs e)
        {
            this.LayoutUpdated -= new EventHandler(ElementLayoutUpdated);

            Location = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));

            if (ActualHeight > 0 && ActualWidth > 0)
            {
                this.Width = ActualWidth;
                this.Height = ActualHeight;

                SceneCanvas sc = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]);
                Point tempLocation = new Point(Location.X, Location.Y);
                bool needToSetLocation = false;
                if (ActualWidth + Location.X > sc.CanvasSize.Width)
                {
                    tempLocation.X = sc.CanvasSize.Width - this.ActualWidth;
                    needToSetLocation = true;
                }
                if (ActualHeight + Location.Y > sc.CanvasSize.Height)
                {
                    tempLocation.Y = sc.CanvasSize.Height - this.ActualHeight;
                    needToSetLocation = true;
                }
                if (needToSetLocation)
                    SetLocation(tempLocation);
            }

            // A RequiredSize the BackgroundImage setter did not use, as when a transparent element
            // is loaded from file, is applied here and then cleared.
            if (RequiredSize != null)
            {
                Size = new Size(RequiredSize.Value.Width, RequiredSize.Value.Height);
                RequiredSize = null;
            }

            // Changes made during construction and loading are discarded first. HasBeenRendered
            // then lets RaisePropertyChanged fire, and BackgroundImageSource and
            // IsBackgroundTransparent are announced again because their earlier notifications were
            // dropped.
            ClearHasChanged();
            HasBeenRendered = true;

            if (BackgroundImageSource != null)
                RaisePropertyChanged(nameof(BackgroundImageSource));
            if (IsBackgroundTransparent)
                RaisePropertyChanged(nameof(IsBackgroundTransparent));

            if (MySettings.AutoUpdateElements)
            {
                if (this is ISupportsAutoTestValue supportsTest)
                {
                    supportsTest.AutomaticTestValue.Activate();
                }
            }

            // Set by CreateNewElement for a new element that is already saveable. The undo
            // snapshot is taken here so it records the element after its first layout.
            if (SaveSettingsRequired)
            {
                SaveSettingsRequired = false;
                Undo.SaveSettings();
            }
        }

        protected virtual void ExecuteReturnToOriginalSize(object param)
        {
            // OriginalSize never returns null, because its getter falls back to the current Size,
            // so Value is always available here.
            Size = OriginalSize.Value;
        }

        protected virtual void ExecuteSetBackgroundImage(object param)
        {
            // A non-empty string parameter becomes the dialog title; otherwise the default prompt
            // is used. A cancelled dialog leaves the image unchanged.
            if (LoadBackgroundImage(string.IsNullOrEmpty(param as string) ? Properties.Resources.SelectBackgroundImage : param as string, out string imageName))
            {
                BackgroundImage = imageName;
            }
        }

        /// <summary>
        /// Draws the background image at the given offset with the element's current size, then
        /// adds the dynamic layer on top when asked. The drawn width and height are returned so a
        /// caller can combine several elements into one thumbnail.
        /// </summary>
        protected internal virtual void GetThumbnailImage(DrawingContext ctx, bool addDynamicLayer, out double width, out double height, Point location = new Point())
        {
            ctx.DrawImage(this.backgroundImageSource, new Rect(location, Size));
            if (addDynamicLayer)
            {
                GetDynamicLayerImage(ctx, location);
            }

            width = Size.Width;
            height = Size.Height;
        }

        protected virtual void GetDynamicLayerImage(DrawingContext ctx, Point location)
        {
            // Do nothing
        }

        protected virtual string GetInitialState()
        {
            throw new NotImplementedException();
        }

        protected virtual void HandleMouseDoubleClick()
        {
            // Do nothing
        }

        /// <summary>
        /// Nudges the element by one arrow-key step and returns true when a step was attempted. It
        /// returns false when the element cannot move or the clamping leaves nothing to move. The
        /// step is moveBy if given, otherwise 10 with Shift held and 1 without; top-level elements
        /// on a snapping canvas always step by the grid spacing.
        /// </summary>
        protected internal bool Move(Key key, int? moveBy = null)
        {
            SceneCanvas sc = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]);

            if (!IsMoveable)
            {
                return false;
            }

            GetMinAndMax(this, sc.CanvasSize, out double minX, out double maxX, out double minY, out double maxY);

            int moveBy1 = moveBy ?? ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ? 10 : 1);

            if (sc.SnapToGrid && IsParentElement)
            {
                moveBy1 = (int)sc.GridSpacing;
            }

            switch (key)
            {
                case Key.Left:
                    int newLocation = (int)location.X - moveBy1;
                    // With snapping, the element goes to the grid line below it. Example with
                    // spacing 10: X 37 gives 27 + 3 = 30. When the element is already on a line,
                    // e.g. X 40, the sum returns 40 and a full step is taken to 30.
                    if (this.IsParentElement && sc.SnapToGrid)
                    {
                        newLocation += (int)(moveBy1 - location.X % moveBy1);
                        if (newLocation == location.X)
                        {
                            newLocation -= moveBy1;
                        }
                    }
                    // Clamped to the left limit, the step shrinks to the distance that remains. At
                    // the limit that distance is 0, so the element does not move and Move returns
                    // false.
                    minX = Math.Max(minX, -MaxMinLocationOffset.X);
                    if (newLocation < minX)
                    {
                        newLocation = (int)minX;
                        int tempMoveBy = (int)(newLocation - Location.X);
                        moveBy1 = (this.IsParentElement && sc.SnapToGrid) ? (tempMoveBy < moveBy1 ? tempMoveBy : moveBy1) : tempMoveBy;
                    }

                    if (moveBy1 != 0)
                    {
                        Point newPoint = CheckNewLocationIsOk(this, newLocation, Location.Y);
                        this.SetLocation(new Point(newPoint.X, Location.Y));
                    }

                    break;
                case Key.Right:
                    newLocation = (int)location.X + moveBy1;
                    // With snapping, the step rounds down to a grid line. Example with spacing 10:
                    // X 37 gives 47 - 7 = 40, and X 40 gives 50.
                    if (this.IsParentElement && sc.SnapToGrid)
                    {
                        newLocation -= (newLocation % moveBy1);
                    }
                    // The right limit is the canvas width for elements without a ParentElement, or
                    // the parent element's width for children. MaxMinLocationOffset.X is added,
                    // and the result is capped at maxX from GetMinAndMax.
                    int parentWidth = this.ParentElement == null ? (int)((SceneCanvas)Application.Current.Resources["SceneCanvas"]).CanvasSize.Width : (int)((Element)ParentElement.Target).Size.Width;
                    parentWidth += (int)MaxMinLocationOffset.X;
                    parentWidth = (int)Math.Min(parentWidth, maxX);
                    if (newLocation + this.Size.Width > parentWidth)
                    {
                        newLocation = (int)(parentWidth - this.Size.Width);
                        int tempMoveBy = (int)(Location.X - newLocation);
                        // On a snapping canvas, a remaining distance shorter than the grid step
                        // cancels the move, so the element never ends off the grid.
                        moveBy1 = (this.IsParentElement && sc.SnapToGrid && tempMoveBy < moveBy1) ? 0 : tempMoveBy;
                    }
                    if (moveBy1 != 0)
                    {
                        Point newPoint = CheckNewLocationIsOk(this, newLocation, Location.Y);
                        this.SetLocation(new Point(newPoint.X, Location.Y));
                    }
                    break;
                case Key.Up:
                    newLocation = (int)location.Y - moveBy1;
                    if (this.IsParentElement && sc.SnapToGrid)
                    {
                        newLocation += (int)(moveBy1 - location.Y % moveBy1);
                        if (newLocation == location.Y)
                        {
                            newLocation -= moveBy1;
                        }
                    }
                    // Same clamping as the left case, applied to the top edge and
                    // MaxMinLocationOffset.Y.
                    minY = Math.Max(minY, -MaxMinLocationOffset.Y);
                    if (newLocation < minY)
                    {
                        newLocation = (int)minY;
                        int tempMoveBy = (int)(Location.Y - newLocation);
                        moveBy1 = (this.IsParentElement && sc.SnapToGrid) ? (tempMoveBy < moveBy1 ? tempMoveBy : moveBy1) : tempMoveBy;
                    }
                    if (moveBy1 != 0)
                    {
                        Point newPoint = CheckNewLocationIsOk(this, this.Location.X, newLocation);
                        this.SetLocation(new Point(this.Location.X, newPoint.Y));
                    }
                    break;
                case Key.Down:
                    newLocation = (int)location.Y + moveBy1;
                    if (this.IsParentElement && sc.SnapToGrid)
                    {
                        newLocation -= (newLocation % moveBy1);
                    }
                    int parentHeight = this.ParentElement == null ? (int)((SceneCanvas)Application.Current.Resources["SceneCanvas"]).CanvasSize.Height : (int)((Element)this.ParentElement.Target).Size.Height;
                    parentHeight += (int)MaxMinLocationOffset.Y;

                    // A G-ball's bottom limit also loses half its position indicator's height plus
                    // one, the same margin GetMinAndMax applies.
                    GBallElement gBallElement = this as GBallElement;
                    if (gBallElement != null)
                    {
                        parentHeight -= (int)(gBallElement.PositionIndicator.ActualHeight / 2 + 1);
                    }
                    parentHeight = (int)Math.Min(parentHeight, maxY);
                    if (newLocation + this.Size.Height > parentHeight)
                    {
                        newLocation = (int)(parentHeight - this.Size.Height);
                        int tempMoveBy = (int)(newLocation - Location.Y);
                        moveBy1 = (this.IsParentElement && sc.SnapToGrid && tempMoveBy < moveBy1) ? 0 : tempMoveBy;
                    }
                    if (moveBy1 != 0)
                    {
                        Point newPoint = CheckNewLocationIsOk(this, this.Location.X, newLocation);
                        this.SetLocation(new Point(this.Location.X, newPoint.Y));
                    }
                    break;
            }
            return moveBy1 != 0;
        }

        /// <summary>
        /// Arrow keys nudge the element and Back or Delete run DeleteElement; both mark the event
        /// handled even when nothing happens. Ctrl+C copies every element type except track and
        /// picture-in-picture.
        /// </summary>
        protected internal virtual void OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                    Move(e.Key);
                    e.Handled = true;
                    break;
                case Key.Back:
                case Key.Delete:
                    if (DeleteElement.CanExecute(null))
                    {
                        DeleteElement.Execute(null);
                    }
                    e.Handled = true;
                    break;
                case Key.C:
                    if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control &&
                        ElementType != ElementType.Track &&
                        ElementType != ElementType.PiP)
                    {
                        Copy.Execute(null);
                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Holding an arrow repeats KeyDown and moves the element several times. The release
        /// records one undo step for the whole run, and only when a move actually happened.
        /// </summary>
        protected internal virtual void OnKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                    if (HasMoved)
                    {
                        RaiseOnHasChanged(nameof(Location));
                        HasMoved = false;
                    }
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Removes itself first, so the image picker opens only for the release that follows the
        /// click that attached this handler.
        /// </summary>
        protected virtual void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.MouseLeftButtonUp -= new MouseButtonEventHandler(OnMouseLeftButtonUp);
            ExecuteSetBackgroundImage(null);
            e.Handled = true;
        }

        /// <summary>
        /// Transparent elements otherwise draw nothing, so a dashed 1-pixel frame marks their
        /// bounds when both the element flag and the user setting allow it.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (IsBackgroundTransparent && ShowOutlineWhenBackgroundIsTransparent && MySettings.ShowTransparentElements)
            {
                Pen p = new Pen(Brushes.Black, 1.0);
                p.DashStyle = DashStyles.Dash;
                drawingContext.DrawRectangle(null, p, new Rect(new Point(), new Size(ActualWidth, ActualHeight)));
            }
        }

        /// <summary>
        /// Does nothing until the first layout pass sets HasBeenRendered; earlier notifications are
        /// dropped, not queued.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string param = null)
        {
            if (PropertyChanged != null && HasBeenRendered)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(param));
            }
        }

        /// <summary>
        /// Group lists hold WeakReferences, and membership is tested by comparing each Target with
        /// this element. A member gets a non-temporary group adorner; a non-member loses its
        /// adorner unless the caller passes false.
        /// </summary>
        internal void CheckForGroup(List<WeakReference> group, bool removeGroupAdornerIfNotFound = true)
        {
            bool found = false;
            if (group != null)
            {
                foreach (var e in group.Where(e => (Element)e.Target == this))
                {
                    found = true;
                    break;
                }
            }
            if (found)
                AddGroupAdorner(false);
            else if (removeGroupAdornerIfNotFound)
            {
                RemoveGroupAdorner();
            }
        }

        /// <summary>
        /// Compares with OldSize, captured on selection or by SaveOldSize, so it reports any resize
        /// made since then. Track elements report only TemporarySize.
        /// </summary>
        internal void CheckForSizeChanged()
        {
            if (!this.Size.Equals(OldSize))
            {
                if (ElementType != ElementType.Track)
                    RaiseOnHasChanged(nameof(Size));
                RaiseOnHasChanged(nameof(TemporarySize));
            }
        }

        /// <summary>
        /// The element joins the temporary group only when it lies strictly inside the rectangle
        /// from startPoint to endPoint, with startPoint as the top-left corner. Example: with start
        /// (10, 10) and end (200, 200), an element at (20, 20) sized 100x50 is inside; one at (10,
        /// 20) is not, because its left edge must be greater than 10.
        /// </summary>
        internal bool CheckForTemporaryGroup(Point? startPoint, Point? endPoint)
        {
            bool addToTemporaryGroup = false;

            if (startPoint != null && endPoint != null && location.X > startPoint.Value.X && location.Y > startPoint.Value.Y &&
                 (location.X + Size.Width < endPoint.Value.X) && (location.Y + Size.Height < endPoint.Value.Y))
            {
                addToTemporaryGroup = true;
            }

            if (addToTemporaryGroup)
                AddGroupAdorner(true);
            else
                RemoveGroupAdorner();

            return addToTemporaryGroup;
        }

        /// <summary>
        /// Clears both the element's flag and the parameter's, since HasChanged reads true if
        /// either is set.
        /// </summary>
        internal virtual void ClearHasChanged()
        {
            HasChanged = false;
            parameter.ClearHasChanged();
        }

        /// <summary>
        /// Returns null for an unhandled type, for a picture-in-picture request without an int
        /// index, and for an Image or Carousel element whose image picker is cancelled. Bar
        /// elements take an optional bool that defaults to true, and Carousel elements are built as
        /// RangeElement with the Carousel type.
        /// </summary>
        internal static Element CreateNewElement(ElementType elementType, object param)
        {
            Element element = null;
            string imageName = "";
            switch (elementType)
            {
                case ElementType.Bar:
                    element = param is bool ? new BarElement((bool)param) : new BarElement(true);
                    break;
                case ElementType.Gauge:
                    element = new GaugeElement("");
                    break;
                case ElementType.GBall:
                    element = new GBallElement("");
                    break;
                case ElementType.Graph:
                    element = new GraphElement();
                    break;
                case ElementType.HeartRate:
                    element = new HeartRateElement();
                    break;
                case ElementType.Image:
                    imageName = param as string;
                    // A parameter naming an existing file skips the picker; otherwise the file
                    // dialog supplies the path.
                    if (File.Exists(imageName) || LoadBackgroundImage(Properties.Resources.SelectBackgroundImage, out imageName))
                    {
                        element = new ImageElement(imageName);
                    }
                    break;
                case ElementType.PiP:
                    if (param is int)
                    {
                        element = new PictureInPictureElement((int)param);
                    }
                    else
                    {
                        ActiproSoftware.Windows.Controls.ThemedMessageBox.Show("Pip element requires index.");
                    }
                    break;
                case ElementType.Range:
                    element = new RangeElement(ElementType.Range, null);
                    break;
                case ElementType.Carousel:
                    imageName = param as string;
                    if (File.Exists(imageName) || LoadBackgroundImage(Properties.Resources.SelectBackgroundImage, out imageName))
                    {
                        element = new RangeElement(ElementType.Carousel, imageName);
                    }
                    break;
                case ElementType.Shape:
                    element = new ShapeElement(param);
                    break;
                case ElementType.Text:
                    element = new TextElement();
                    break;
                case ElementType.Track:
                    element = new TrackElement();
                    break;
                case ElementType.ColourBlock:
                    element = new ColourBlockElement();
                    break;
                default:
                    ActiproSoftware.Windows.Controls.ThemedMessageBox.Show("Element type not handled.");
                    break;
            }
            // An undo snapshot is requested only for elements added outside scene loading, other
            // than picture-in-picture, that are already saveable. ElementLayoutUpdated takes the
            // snapshot after the element's first layout.
            if (!((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene &&
                elementType != ElementType.PiP &&
                element != null &&
                element.IsOkToSave)
            {
                SaveSettingsRequired = true;
            }

            return element;
        }

        internal virtual void GetAvailableParameterSources()
        {
            Parameter.GetAvailableParameterSources();
        }

        internal bool IsInGroup(List<WeakReference> group)
        {
            bool found = false;
            if (group != null)
            {
                foreach (var e in group.Where(e => (Element)e.Target == this))
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// The dialog opens in the last folder used, or in the library's Default Images folder for
        /// the current video format when none is stored. The start folder is applied only if it
        /// exists. On success the chosen folder is stored for next time and the path returned; on
        /// cancel newImage stays empty and the result is false.
        /// </summary>
        internal static bool LoadBackgroundImage(string title, out string newImage)
        {
            bool returnValue = false;
            newImage = "";

            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Title = title;
            fileDialog.Filter = Properties.Resources.ImageFilesFilter;
            string initialDir = ((UserSettings)Application.Current.Resources["UserSettings"]).BackgroundImageFolder;

            if (string.IsNullOrEmpty(initialDir))
                initialDir = Path.Combine(LibraryElement.FolderLocation, LibraryElement.VideoFormatFolder, "Default Images");
            if (Directory.Exists(initialDir))
                fileDialog.InitialDirectory = initialDir;
            if (fileDialog.ShowDialog().Value)
            {
                newImage = fileDialog.FileName;

                ((UserSettings)Application.Current.Resources["UserSettings"]).BackgroundImageFolder = Path.GetDirectoryName(newImage);

                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Copies source, parameter, units and performance-test display either from the given
        /// properties or, when those are null, from VVBHD.LoadDataSource. A null result from that
        /// load leaves the current settings as they are. The parameter's change flag is then
        /// cleared so loading does not count as an edit.
        /// </summary>
        internal void LoadParameterProperties(string dataSource, List<VciBin> vciBins, ParameterProperties properties, string obdPid = null)
        {
            if (properties != null)
            {
                Parameter.ParameterSource = properties.ParameterSource;
                Parameter.Parameter = properties.Parameter;
                Parameter.AccelerationUnits = properties.AccelerationUnits;
                Parameter.DistanceUnits = properties.DistanceUnits;
                Parameter.SpeedUnits = properties.SpeedUnits;
                Parameter.PerformanceTestDisplay = properties.PerformanceTestDisplay;
            }
            else
            {
                ParameterProperties tempParameter = VVBHD.LoadDataSource(dataSource, ElementType, vciBins, obdPid);

                if (tempParameter != null)
                {
                    Parameter.ParameterSource = tempParameter.ParameterSource;
                    Parameter.Parameter = tempParameter.Parameter;
                    Parameter.AccelerationUnits = tempParameter.AccelerationUnits;
                    Parameter.DistanceUnits = tempParameter.DistanceUnits;
                    Parameter.SpeedUnits = tempParameter.SpeedUnits;
                    Parameter.PerformanceTestDisplay = tempParameter.PerformanceTestDisplay;
                }
            }

            parameter.ClearHasChanged();
        }

        internal void LoadDefaultProperties(Point location, string backgroundImage, bool isTransparent, string dataSource, System.Xml.Linq.XAttribute group, List<VciBin> vciBins, Size? size = null, string obdPid = null)
        {
            // While set, the BackgroundImage setter skips its size limits, so saved images load
            // whatever their size.
            IsInitialising = true;
            if (!string.IsNullOrEmpty(backgroundImage) && File.Exists(backgroundImage))
            {
                // The saved or measured size is applied at once and also kept as RequiredSize. The
                // BackgroundImage setter below then keeps that size instead of resetting to the
                // image's pixel size. If the element is transparent, the first layout pass applies
                // RequiredSize instead.
                if (size != null)
                {
                    RequiredSize = new Size(size.Value.Width, size.Value.Height);
                    Size = new Size(size.Value.Width, size.Value.Height);
                }
                else
                {
                    ZenveTec.Settings.Helper.GetImageSize(backgroundImage, out double width, out double height);
                    Size = new Size(width, height);
                    RequiredSize = new Size(width, height);
                }

                // A transparent element keeps its size but does not assign the image path here.
                if (isTransparent)
                {
                    IsBackgroundTransparent = true;
                }
                else
                {
                    IsBackgroundTransparent = false;
                    BackgroundImage = backgroundImage;
                }
            }
            else
            {
                IsBackgroundTransparent = isTransparent;
                if (size != null)
                {
                    RequiredSize = new Size(size.Value.Width, size.Value.Height);
                    Size = new Size(size.Value.Width, size.Value.Height);
                }
            }

            // The attribute holds a group index, and text that does not parse counts as 0. When
            // the index is beyond the canvas's current group count, the canvas's AddToGroup
            // command runs first; the element is then added to the temporary group.
            if (group != null)
            {
                int groupIndex;
                if (!int.TryParse(group.Value, out groupIndex))
                    groupIndex = 0;

                SceneCanvas sc = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]);

                if (groupIndex > sc.Groups.Count)
                    sc.AddToGroup.Execute(null);

                ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AddToTemporaryGroup(this);
            }
            LoadParameterProperties(dataSource, vciBins, null, obdPid);

            // Assigned through the property so it is rounded, and the rounded value is written to
            // the canvas attached properties.
            this.Location = new Point(location.X, location.Y);
            Canvas.SetLeft(this, Location.X);
            Canvas.SetTop(this, Location.Y);

            IsInitialising = false;

            // A disabled element cannot take keyboard focus, so ElementIsEnabledChanged focuses it
            // once it becomes enabled and then unsubscribes.
            if (IsEnabled)
            {
                Keyboard.Focus(this);
            }
            else
            {
                IsEnabledChanged += this.ElementIsEnabledChanged;
            }
            // Discards the HasChanged flags raised by all the assignments above, so a freshly
            // loaded element starts unchanged.
            ClearHasChanged();
        }

        internal void SaveOldSize()
        {
            OldSize = new Size(Size.Width, Size.Height);
        }

        /// <summary>
        /// Stores the rounded point in Location when it differs, then writes the stored value to
        /// Canvas.Left and Canvas.Top, which positions the element on its canvas.
        /// </summary>
        internal virtual void SetLocation(Point newLocation)
        {
            if (!double.IsInfinity(newLocation.X) || !double.IsInfinity(newLocation.Y))
            {
                if (!newLocation.Equals(Location))
                {
                    Location = new Point(Math.Round(newLocation.X), Math.Round(newLocation.Y));
                }
                Canvas.SetLeft(this, location.X);
                Canvas.SetTop(this, location.Y);
            }
        }

        #region Static Methods

        /// <summary>
        /// Clamps a requested position to the canvas and applies it. When the element belongs to
        /// the temporary group or a saved group, every member is moved by the same offset, and that
        /// offset is shrunk until no member leaves the canvas. The returned point is the position
        /// applied.
        /// </summary>
        internal static Point CheckNewLocationIsOk(FrameworkElement element, double x, double y)
        {
            Point newLocation = new Point(x, y);

            SceneCanvas sceneCanvas = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]);
            double xMin = 0;
            double xMax = 0;
            double yMin = 0;
            double yMax = 0;

            xMax = sceneCanvas.CanvasSize.Width;
            yMax = sceneCanvas.CanvasSize.Height;
            List<WeakReference> groupToUse = null;
            // The temporary group is searched first; only when the element is not in it are the
            // saved groups searched.
            foreach (WeakReference move in sceneCanvas.TemporaryGroup.Where(e => (Element)e.Target == (Element)element))
            {
                groupToUse = sceneCanvas.TemporaryGroup;
                break;
            }
            if (groupToUse == null)
            {
                foreach (var group in sceneCanvas.Groups)
                {
                    foreach (WeakReference add in group.Where(e => (Element)e.Target == (Element)element))
                    {
                        groupToUse = group;
                        break;
                    }
                }
            }
            // Every member is checked against its own limits, and the shared offset is cut back to
            // what that member allows. Example: the element at X 100 asks for X 80, an offset of
            // -20, while another member sits at X 10 with xMin 0. The offset becomes -10 and every
            // member moves 10 left.
            if (groupToUse != null)
            {
                double xDiff = x - ((Element)element).location.X;
                double yDiff = y - ((Element)element).location.Y;

                foreach (WeakReference referenceElement in groupToUse)
                {
                    GetMinAndMax((Element)referenceElement.Target, sceneCanvas.CanvasSize, out xMin, out xMax, out yMin, out yMax);
                    if (((Element)referenceElement.Target).location.X + xDiff < xMin)
                    {
                        xDiff = xMin - ((Element)referenceElement.Target).location.X;
                    }
                    else if (((Element)referenceElement.Target).location.X + ((Element)referenceElement.Target).Size.Width + xDiff > xMax)
                    {
                        xDiff = xMax - (((Element)referenceElement.Target).location.X + ((Element)referenceElement.Target).Size.Width);
                    }

                    if (((Element)referenceElement.Target).location.Y + yDiff < yMin)
                    {
                        yDiff = yMin - ((Element)referenceElement.Target).location.Y;
                    }
                    else if (((Element)referenceElement.Target).location.Y + ((Element)referenceElement.Target).Size.Height + yDiff > yMax)
                    {
                        yDiff = yMax - (((Element)referenceElement.Target).location.Y + ((Element)referenceElement.Target).Size.Height);
                    }
                }
                // The other members move first. The element itself is placed last with the final
                // offset, and that position is returned.
                foreach (WeakReference referenceElement in groupToUse.Where(e => (Element)e.Target != (Element)element))
                {
                    ((Element)referenceElement.Target).SetLocation(new Point(((Element)referenceElement.Target).location.X + xDiff, ((Element)referenceElement.Target).location.Y + yDiff));
                }
                newLocation = new Point(((Element)element).location.X + xDiff, ((Element)element).location.Y + yDiff);
                ((Element)element).SetLocation(newLocation);
            }
            else
            {
                // Without a group, each axis is clamped on its own, so an element 300 wide asking
                // for X 1800 on a canvas 1920 wide lands at X 1620.
                GetMinAndMax((Element)element, sceneCanvas.CanvasSize, out xMin, out xMax, out yMin, out yMax);
                if (x < xMin)
                {
                    x = xMin;
                }
                else if (x + ((Element)element).Size.Width > xMax)
                {
                    x = xMax - ((Element)element).Size.Width;
                }
                if (y < yMin)
                {
                    y = yMin;
                }
                else if (y + ((Element)element).Size.Height > yMax)
                {
                    y = yMax - ((Element)element).Size.Height;
                }
                newLocation = new Point(x, y);
                ((Element)element).SetLocation(newLocation);
            }
            return newLocation;
        }

        /// <summary>
        /// Returns the canvas edges inset by a margin. The margin is zero except for a G-ball,
        /// where it is half the position indicator plus one, rounded up. Example: an indicator 20
        /// wide on a canvas 1920 wide gives minX 11 and maxX 1909.
        /// </summary>
        internal static void GetMinAndMax(Element target, Size canvasSize, out double minX, out double maxX, out double minY, out double maxY)
        {
            GBallElement gBallElement = target as GBallElement;
            if (gBallElement != null)
            {
                minX = Math.Ceiling(gBallElement.PositionIndicator.ActualWidth / 2 + 1);
                minY = Math.Ceiling(gBallElement.PositionIndicator.ActualHeight / 2 + 1);
            }
            else
            {
                minX = 0;
                minY = 0;
            }
            maxX = canvasSize.Width - minX;
            maxY = canvasSize.Height - minY;
        }

        #endregion

        internal virtual Size MinimumSize => new Size(0, 0);

        internal virtual Size MaximumSize => new Size(double.NaN, double.NaN);

        protected virtual bool CanSelectBackgroundImage
        {
            get
            {
                return true;
            }
        }

        protected internal bool IsInitialising
        {
            get;
            set;
        }

        internal bool IsDefaultElement
        {
            get;
            set;
        }

        /// <summary>
        /// True for top-level elements. An override that returns false changes the context menu,
        /// snapping, undo routing and the selection colour.
        /// </summary>
        protected internal virtual bool IsParentElement
        {
            get
            {
                return true;
            }
        }

        protected internal virtual bool IsMoveable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Defaults to the canvas size, so the BackgroundImage setter rejects images larger than
        /// the output frame.
        /// </summary>
        protected internal virtual Size MaximumImageSize
        {
            get
            {
                return ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).CanvasSize;
            }
        }

        protected internal virtual Size MinimumImageSize
        {
            get
            {
                return new Size(0, 0);
            }
        }

        /// <summary>
        /// The getter never returns null: without a stored value it returns the current Size. The
        /// setter refreshes commands whose CanExecute compares against it.
        /// </summary>
        protected internal virtual Size? OriginalSize
        {
            get
            {
                return originalSize ?? Size;
            }
            set
            {
                originalSize = value;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// WeakReference to the containing element, or null for elements placed directly on the
        /// canvas. RaiseOnHasChanged follows it upward, and Move uses it to choose its bounds.
        /// </summary>
        protected internal WeakReference ParentElement
        {
            get;
            set;
        }

        protected internal ResizingBoxAdorner SelectedAdorner
        {
            get;
            set;
        }

        /// <summary>
        /// Red for top-level elements and light salmon for children, used by the selection adorner.
        /// </summary>
        protected virtual SolidColorBrush SelectedBrush
        {
            get
            {
                return IsParentElement ? Brushes.Red : Brushes.LightSalmon;
            }
        }

        internal virtual bool CanResize
        {
            get
            {
                return true;
            }
        }

        internal virtual bool CanSelect
        {
            get
            {
                return true;
            }
        }

        internal virtual Element ChildElement
        {
            get
            {
                return null;
            }
        }

        protected internal DynamicAdorner DynamicLayerAdorner
        {
            get;
            set;
        }

        protected internal bool HasBeenRendered
        {
            get;
            set;
        }

        private ResizingBoxAdorner GroupAdorner
        {
            get;
            set;
        }

        /// <summary>
        /// Set by the Location setter for every element except markers. The mouse-up and key-up
        /// handlers use it to decide whether to snap and whether to record an undo step.
        /// </summary>
        private bool HasMoved
        {
            get;
            set;
        }

        /// <summary>
        /// The position at the start of the current selection or press. Comparing with it tells
        /// whether a move still has to be reported; it is null once a deselection has reported its
        /// move.
        /// </summary>
        private Point? OldLocation
        {
            get;
            set;
        }

        private Size OldSize
        {
            get;
            set;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Stops the automatic test value, strips every adorner from the element and removes it
        /// from the canvas, in that order.
        /// </summary>
        private static void DeleteElementFromScene(Element element)
        {
            if (MySettings.AutoUpdateElements)
            {
                if (element is ISupportsAutoTestValue supportsTest)
                {
                    supportsTest.AutomaticTestValue.Deactivate();
                }
            }

            AdornerLayer myAdornerLayer = AdornerLayer.GetAdornerLayer(element);
            if (myAdornerLayer != null)
                myAdornerLayer.RemoveAllAdorners(element);

            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).DeleteElement(element);

            // Removing the heart-rate element also turns off the Bluetooth heart-rate monitor
            // setting.
            if (element.ElementType == ElementType.HeartRate)
            {
                ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).BlueTooth.IsHeartRateMonitorEnabled = false;
            }
        }

        /// <summary>
        /// Adds at most one group adorner per element, coloured by the canvas for either the
        /// temporary group or a saved group.
        /// </summary>
        private void AddGroupAdorner(bool isTemporaryGroup = false)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null && GroupAdorner == null)
            {
                GroupAdorner = new ResizingBoxAdorner(this, ParentElement, ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).GetGroupColour(this, isTemporaryGroup), null, true);
                layer.Add(GroupAdorner);
            }
        }

        /// <summary>
        /// Adding to the library needs a saveable element and is disabled while the view reports it
        /// is busy.
        /// </summary>
        private bool CanAddToLibrary(object param)
        {
            bool ok = false;
            if (IsOkToSave && !((ViewProperties)Application.Current.Resources["ViewProperties"]).Busy.IsBusy)
            {
                ok = true;
            }
            return ok;
        }

        /// <summary>
        /// Enabled unless this is already the last entry in AvailableElements. An element missing
        /// from the list gives index -1, so the command stays enabled for it.
        /// </summary>
        private bool CanBringToFront(object param)
        {
            SceneCanvas sc = ((SceneCanvas)Application.Current.Resources["SceneCanvas"]);
            return sc.AvailableElements.IndexOf(this) < (sc.AvailableElements.Count - 1);
        }

        private bool CanCopyDeleteElement(object param)
        {
            return true;
        }

        /// <summary>
        /// Needs a SaveName. The command is enabled only when the matching user-library file exists
        /// under the video-format and element-type folders with the product's extension, and that
        /// file is not read-only.
        /// </summary>
        private bool CanDeleteFromLibrary(object param)
        {
            bool canDelete = false;
            if (!string.IsNullOrEmpty(SaveName))
            {
                string TempSelectedFile = Path.Combine(
                    new string[]
                    {
                        LibraryElement.FolderLocation,
                        LibraryElement.VideoFormatFolder,
                        Racelogic.Core.Extensions.LocalisedString(ElementType, false),
                        "User",
                        SaveName 
                    });

                if (File.Exists(TempSelectedFile + VVBHD.ElementFileExtension(UserSettings.SelectedProduct)))
                {
                    if ((File.GetAttributes(TempSelectedFile + VVBHD.ElementFileExtension(UserSettings.SelectedProduct)) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                    {
                        canDelete = true;
                    }
                }
            }
            return canDelete;
        }

        private bool CanGroupElement(object param)
        {
            return ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements.Count > 1;
        }

        private bool CanReturnToOriginalSize(object param)
        {
            // We want to allow the heart rate element to be restored to its original size, even though it believes it's background is transparent
            if ((!this.IsBackgroundTransparent || this.ElementType == ElementType.HeartRate) && OriginalSize.HasValue)
            {
                return Size.Width != OriginalSize.Value.Width || Size.Height != OriginalSize.Value.Height;
            }
            return false;
        }

        /// <summary>
        /// Enabled only when the element's index in AvailableElements is above 2.
        /// </summary>
        private bool CanSendToBack(object param)
        {
            return ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements.IndexOf(this) > 2;
        }

        private bool CanSetBackgroundImage(object param)
        {
            return true;
        }

        private void ElementIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsEnabled)
            {
                this.IsEnabledChanged -= this.ElementIsEnabledChanged;
                Keyboard.Focus(this);
            }
        }

        /// <summary>
        /// Fires for layout-driven resizes as well as user ones, so any size change marks the
        /// element changed.
        /// </summary>
        protected virtual void ElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RaisePropertyChanged("Size");
            RaisePropertyChanged("TemporarySize");
            HasChanged = true;
        }

        private void ExecuteAddToLibrary(object param)
        {
            ((AddToLibraryViewModel)Application.Current.Resources["AddToLibraryViewModel"]).Show(Properties.Resources.AddToLibrary, this, null, false);
        }

        private void ExecuteBringForward(object param)
        {
            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).MoveElementUpZOrder(this, false);
        }

        private void ExecuteBringToFront(object param)
        {
            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).MoveElementUpZOrder(this, true);
        }

        private void ExecuteCopyElement(object param)
        {
            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).CopyElement(this);
        }

        /// <summary>
        /// Builds the same user-library path that CanDeleteFromLibrary checks.
        /// </summary>
        private void ExecuteDeleteFromLibrary(object param)
        {
            string fileName = Path.Combine(LibraryElement.FolderLocation, LibraryElement.VideoFormatFolder, Racelogic.Core.Extensions.LocalisedString(ElementType, false), "User", SaveName) + VVBHD.ElementFileExtension(UserSettings.SelectedProduct);
            ((SavedLibrary)Application.Current.Resources["Library"]).RemoveElement(fileName);
        }

        /// <summary>
        /// A bool true parameter deletes without asking. An element in the temporary group or a
        /// saved group is deleted together with its whole group, and the confirmation then names a
        /// group instead of the element type.
        /// </summary>
        private void ExecuteDeleteElement(object param)
        {
            bool force = false;
            if (param is bool)
            {
                force = (bool)param;
            }

            SceneCanvas sc = (SceneCanvas)Application.Current.Resources["SceneCanvas"];

            List<WeakReference> groupToUse = null;
            foreach (WeakReference mov in sc.TemporaryGroup.Where(i => (Element)i.Target == this))
            {
                groupToUse = sc.TemporaryGroup;
                break;
            }
            if (groupToUse == null)
            {
                foreach (var gr in sc.Groups)
                {
                    foreach (WeakReference add in gr.Where(i => (Element)i.Target == this))
                    {
                        groupToUse = gr;
                        break;
                    }
                }
            }

            if (force || ActiproSoftware.Windows.Controls.ThemedMessageBox.Show(string.Format(Properties.Resources.DeleteElementType, (groupToUse != null ? Racelogic.Core.Extensions.LocalisedString(ElementType.Group) : Racelogic.Core.Extensions.LocalisedString(this.ElementType))), Properties.Resources.Confirmation, System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                bool hideTrack = ElementType == ElementType.Track;
                bool isHeartRateMonitor = ElementType == ElementType.HeartRate;

                List<Element> elementsToDelete = new List<Element>();

                // Deleting the heart-rate element first offers to delete every other element that
                // reads from the heart-rate monitor. Declining leaves force false, so nothing is
                // deleted at all. With no dependent elements, the deletion simply goes ahead.
                if (isHeartRateMonitor)
                {
                    // Build list of elements using heart rate
                    foreach (Element e in ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements.Where(e => e.Parameter.ParameterSource == ParameterSourceType.HeartRateMonitor && e.ElementType != ElementType.HeartRate))
                    {
                        elementsToDelete.Add(e);
                    }

                    if (elementsToDelete.Count > 0)
                    {
                        if (force || ActiproSoftware.Windows.Controls.ThemedMessageBox.Show(ZenveTec.Properties.NotTranslated.AllHeartRateElementsWillBeDeleted + Environment.NewLine + ZenveTec.Properties.NotTranslated.ContinueQuery, Properties.Resources.Information, System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            force = true;

                            while (elementsToDelete.Count > 0)
                            {
                                DeleteElementFromScene(elementsToDelete[0]);
                                elementsToDelete.Remove(elementsToDelete[0]);
                            }
                        }
                    }
                    else
                    {
                        force = true;
                    }
                }
                else
                {
                    force = true;
                }

                if (force)
                {
                    if (groupToUse == null)
                    {
                        DeleteElementFromScene(this);
                    }
                    else
                    {
                        // Each pass deletes whichever member is first in the list until the list
                        // is empty. The group is then removed from the canvas's group list. A
                        // track anywhere in the group turns off the lap-timing track display.
                        while (groupToUse.Count > 0)
                        {
                            if (((Element)groupToUse[0].Target).ElementType == ElementType.Track)
                                hideTrack = true;

                            DeleteElementFromScene((Element)groupToUse[0].Target);
                        }
                        sc.Groups.Remove(groupToUse);
                    }

                    if (hideTrack)
                        ((LapTimingProperties)Application.Current.Resources["LapTimingProperties"]).ShowTrack = false;

                    // Reported after the element has been removed from the scene.
                    RaiseOnHasChanged("ElementDeleted");
                }
            }
        }

        private void ExecuteSendBackward(object param)
        {
            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).MoveElementDownZOrder(this, false);
        }

        private void ExecuteSendToBack(object param)
        {
            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).MoveElementDownZOrder(this, true);
        }

        /// <summary>
        /// The group submenu is active if any of the canvas's add, remove or add-group-to-library
        /// commands could run for this element.
        /// </summary>
        private bool IsGroupMenuActive(object param)
        {
            SceneCanvas sc = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
            return
                (sc.AddToGroup.CanExecute(this) ||
                sc.RemoveFromGroup.CanExecute(this) ||
                sc.AddGroupToLibrary.CanExecute(this));
        }

        private bool IsLayerMenuActive(object param)
        {
            return (this.BringToFront.CanExecute(null) || this.SendToBack.CanExecute(null));
        }

        private bool IsLibraryMenuActive(object param)
        {
            return (this.AddToLibrary.CanExecute(null) || this.DeleteFromLibrary.CanExecute(null));
        }

        private void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            switch (this.ElementType)
            {
                case ElementType.Track:
                case ElementType.PiP:
                    ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView = this.ElementType == ElementType.Track ? ViewType.LapTiming : ViewType.PictureInPicture;
                    break;
                default:
                    ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView = ViewType.Scene;
                    break;
            }

            ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveButton = ActiveButtonType.None;

            Element currentSelectedElement = null;

            SceneCanvas sc = (SceneCanvas)Application.Current.Resources["SceneCanvas"];

            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control || (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                currentSelectedElement = sc.SelectedElement;

            sc.SelectedElement = this;

            bool foundInGroup = false;
            if (currentSelectedElement != null)
            {
                if (sc.AddToTemporaryGroup(currentSelectedElement))
                {
                    foreach (List<WeakReference> grp in sc.Groups)
                    {
                        foreach (WeakReference search in grp.Where(i => (Element)i.Target == currentSelectedElement))
                        {
                            foundInGroup = true;
                            foreach (WeakReference add in grp.Where(i => (Element)i.Target != currentSelectedElement))
                            {
                                sc.AddToTemporaryGroup(add);
                            }
                            break;
                        }
                        if (foundInGroup)
                        {
                            break;
                        }
                    }
                }
                if (sc.AddToTemporaryGroup(this))
                {
                    foreach (List<WeakReference> grp in sc.Groups)
                    {
                        foreach (WeakReference search in grp.Where(i => (Element)i.Target == this))
                        {
                            foundInGroup = true;
                            foreach (WeakReference add in grp.Where(i => (Element)i.Target != this))
                            {
                                sc.AddToTemporaryGroup(add);
                            }
                            break;
                        }
                        if (foundInGroup)
                        {
                            break;
                        }
                    }
                }

                sc.CheckForGroup(sc.TemporaryGroup, false);
            }

            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (CanSelectBackgroundImage && !IsBackgroundTransparent && !(File.Exists(BackgroundImage) || string.Equals(BackgroundImage, "RedDot")))
                    MouseLeftButtonUp += OnMouseLeftButtonUp;
                else
                    HandleMouseDoubleClick();
            }

            e.Handled = true;
        }

        private void RemoveGroupAdorner()
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null && GroupAdorner != null)
            {
                layer.Remove(GroupAdorner);
                GroupAdorner = null;
            }
        }

        /// <summary>
        /// Returns the smallest shift that puts either the left or the right edge on a grid line.
        /// Example with spacing 10: location 23 and width 50 give -3. Location 26 and width 41
        /// first give +4 for the left edge; the right edge at 67 needs only +3, so +3 is returned
        /// and the right edge lands on 70.
        /// </summary>
        private static double GetMinimumDistanceToGrid(double location, double dimension, int gridSpacing)
        {
            double amountToMove = 0;
            if (location % gridSpacing <= (gridSpacing - location % gridSpacing))
            {
                amountToMove = -(location % gridSpacing);
            }
            else
            {
                amountToMove = gridSpacing - location % gridSpacing;
            }
            if ((location + dimension) % gridSpacing <= (gridSpacing - (location + dimension) % gridSpacing))
            {
                if (Math.Abs(amountToMove) > Math.Abs((location + dimension) % gridSpacing))
                {
                    amountToMove = -((location + dimension) % gridSpacing);
                }
            }
            else
            {
                if (Math.Abs(amountToMove) > Math.Abs(gridSpacing - (location + dimension) % gridSpacing))
                {
                    amountToMove = gridSpacing - (location + dimension) % gridSpacing;
                }
            }
            return amountToMove;
        }

        /// <summary>
        /// Only top-level elements on a snapping canvas are adjusted. The shift goes through
        /// CheckNewLocationIsOk, so group members follow and the canvas limits still apply.
        /// </summary>
        private void SnapToGrid()
        {
            SceneCanvas sc = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
            if (IsParentElement && sc.SnapToGrid)
            {
                int gridSpacing = (int)sc.GridSpacing;
                double moveX = 0;
                double moveY = 0;

                moveX = GetMinimumDistanceToGrid(location.X, Size.Width, gridSpacing);
                moveY = GetMinimumDistanceToGrid(location.Y, Size.Height, gridSpacing);

                CheckNewLocationIsOk(this, location.X + moveX, location.Y + moveY);
            }
        }

        #endregion

        #region Undo and Redo

        /// <summary>
        /// Every path that records an undo step ends here.
        /// </summary>
        public void SaveChangesForUndo()
        {
            Undo.SaveSettings();
        }

        /// <summary>
        /// Takes an undo snapshot when this element implements IUndo, is not suppressed and can be
        /// saved. A child element follows ParentElement upward to the first top-level element and
        /// applies the same test to it.
        /// </summary>
        protected void RaiseOnHasChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (this is IUndo && !this.SupressIHasChanged)
            {
                if (this.IsOkToSave)
                {
                    SaveChangesForUndo();
                }
            }
            else if (!this.IsParentElement)
            {
                Element parentElement = this;
                while (!parentElement.IsParentElement)
                {
                    parentElement = (Element)parentElement.ParentElement.Target;
                }
                if (parentElement is IUndo)
                {
                    if (!parentElement.SupressIHasChanged && parentElement.IsOkToSave)
                    {
                        SaveChangesForUndo();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when suppression was off before this call, so a caller can clear it
        /// afterwards only if it was the one that turned it on.
        /// </summary>
        public static bool SetSupressIHasChanged(Element element)
        {
            bool turnedOn = !element.SupressIHasChanged;
            element.SupressIHasChanged = true;
            return turnedOn;
        }

        public static void ClearSupressIHasChanged(Element element)
        {
            element.SupressIHasChanged = false;
        }

        #endregion

    }
}
