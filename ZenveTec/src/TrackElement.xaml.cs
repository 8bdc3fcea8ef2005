/*
 * Shows a circuit map as a scene element in one of two modes. In automatic mode (AutoDetect) a
 * fixed placeholder is drawn. In manual mode a track is loaded from a database circuit, a user CIR
 * file or a KML file. GetTrackData turns the latitude and longitude samples into metre coordinates
 * measured from the shared BasePoint and downsamples them. RenderTrack then has the nested
 * SelectedTrack size the element, work out scale and pixel offsets, and build the outline, filled
 * track and split markers into a Grid, which is rendered to a bitmap. Settings such as the static
 * default country and circuit and the application resources TrackMapDataBase, LapTimingProperties
 * and SceneCanvas are shared with other code, and a position indicator can be animated along the
 * track path during automatic testing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ActiproSoftware.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Core;
using Racelogic.Core.Win;
using Racelogic.DataSource;
using Racelogic.FileRoutines;
using Racelogic.LapTiming;
using Racelogic.Utilities;
using Racelogic.Utilities.Win;
using ZenveTec.Settings;
using ZenveTec.Settings.Messages;
using ZenveTec.Properties;
using Microsoft.Win32;
using System.Windows.Input;

namespace ZenveTec
{
    #region Public Class TrackElement

    /// <summary>
    /// Class for handling the creation and expansion of track elements
    /// </summary>
    public partial class TrackElement : Element, ISupportsAutoTestValue, IUndo, ITrackElement
    {
        #region Properties

        /// <summary>
        /// Counter used for creating unique save names
        /// </summary>  
        internal static int Count = 0;

        /// <summary>
        /// Property for supporting automatic testing. This property is not directly bound to View
        /// </summary>         
        private AutoTestValue automaticTestValue;

        /// <summary>
        /// Property for saving default country
        /// </summary> 
        private static Country DefaultCountry;

        /// <summary>
        /// Property for saving default circuit
        /// </summary> 
        private static Circuit DefaultCircuit;

        /// <summary>
        /// Property for flagging selecting track automatically
        /// </summary>         
        private bool autoDetect = true;

        /// <summary>
        /// Property to hold the selected country
        /// </summary>
        private Country country;

        /// <summary>
        /// Property to hold the selected circuit
        /// </summary>
        private Circuit circuit;

        /// <summary>
        /// Property for selecting track colour
        /// </summary> 
        private Color colour = Colors.Orange;

        /// <summary>
        /// Auto test index
        /// </summary>
        private int AutomaticTestIndex { get; set; }

        /// <summary>
        /// Property for saving selected track details
        /// </summary>
        public SelectedTrack TrackDetails { get; set; } = new SelectedTrack();

        /// <summary>
        /// Property for loading track
        /// </summary> 
        private bool isUserTrack;

        /// <summary>
        /// Property for showing outline
        /// </summary>         
        private bool isOutlineVisible = true;

        /// <summary>
        /// Property for filling colour
        /// </summary>         
        private bool isFilled = true;

        /// <summary>
        /// Property for outline colour
        /// </summary >         
        private Color outlineColour = Colors.Orange;

        /// <summary>
        /// Property for track width
        /// </summary>
        private int outlineWidth = 2;

        /// <summary>
        /// Property for position indicator colour
        /// </summary>         
        private Color positionColour = Colors.Red;

        /// <summary>
        /// Property for position indicator image
        /// </summary>         
        private string positionIndicatorImage = "";

        /// <summary>
        /// Property for showing Splits
        /// </summary>         
        private bool showSplits = true;

        /// <summary>
        /// Property for setting USerDefinedPosition
        /// </summary>
        private bool userDefinedPositionImage;

        /// <summary>
        /// Stores the old size of the display
        /// </summary>
        private Size OldSize = new Size(0, 0);

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the TrackElement class
        /// </summary>
        public TrackElement() : base(ElementType.Track)
        {
            // Change notifications stay suppressed for the whole constructor, so picking defaults
            // and loading the default circuit does not mark the scene as modified. They are
            // switched back on as the last step.
            this.SupressIHasChanged = true;
            // The static Count is passed by reference to the base helper with the "Map_" prefix,
            // so every new instance moves the shared counter on.
            this.SaveName = this.GetUniqueSaveName();
            this.SetPositionIndicatorImage = new Racelogic.Core.Win.RacelogicCommand(this.ExecuteSetPositionIndicatorImage, this.CanSetPositionIndicatorImage);

            // Sets the default square size from the canvas width. SetTrackSize throws
            // ArgumentException for any width other than 1280 or 1920, so construction fails on
            // other canvas sizes.
            this.SetTrackSize();

            TrackMapDataBase tmdb = (TrackMapDataBase)Application.Current.Resources["TrackMapDataBase"];

            if (tmdb != null && tmdb.Countries != null && tmdb.Countries.Count > 0)
            {
                // Only the first instance picks the defaults. Later instances start from the
                // statics, which the Country and Circuit setters overwrite, so a new map opens on
                // the last circuit chosen anywhere. Without a "United Kingdom" entry the first
                // country is used, together with its first circuit.
                if (TrackElement.DefaultCountry == null)
                {
                    TrackElement.DefaultCountry = tmdb.Countries.FirstOrDefault(c => string.Equals(c.Name, "United Kingdom")) ?? tmdb.Countries[0];
                    TrackElement.DefaultCircuit = DefaultCountry.Circuits[0];
                }

                // The backing fields are assigned directly rather than through the Country and
                // Circuit setters. This skips HasChanged, the static updates and
                // DisplayDataBaseCircuit, and the circuit file is then loaded explicitly.
                this.country = DefaultCountry;
                ((TrackMapDataBase)Application.Current.Resources["TrackMapDataBase"]).SelectedCountry = this.country;
                this.circuit = DefaultCircuit;
                // Loads the default circuit's CIR file if it exists. That fills TrackSizeInMetres
                // and TrackPositionInMetres and reloads splits, so a new element shows a track as
                // soon as it is switched to manual mode.
                this.LoadCirFile();
            }

            // The IsBackgroundTransparent override ignores assignments and its getter returns
            // false, so this line has no lasting effect on the value read back.
            this.IsBackgroundTransparent = true;
            this.Parameter.ParameterSource = ParameterSourceType.None;

            this.LoadUserTrack = new Racelogic.Core.Win.RacelogicCommand(this.ExecuteLoadUserTrack, this.CanLoadUserTrack);

            // Rebuilds only the SelectedTrack layer affected by the changed property, using the
            // current Size. Size and Location changes skip InvalidateVisual. Any other property
            // name, including ones not listed, still invalidates the visual.
            this.PropertyChanged += (s, e) =>
            {
                bool invalidateVisual = true;
                switch (e.PropertyName)
                {
                    case "Size":
                    case "Location":
                        invalidateVisual = false;
                        break;

                    case "IsFilled":
                    case "Colour":
                        this.TrackDetails.GetTrack(this.Size, this.TrackPositionInMetres, this.Colour, this.IsFilled);
                        break;

                    case "OutlineColour":
                    case "OutlineWidth":
                    case "IsOutlineVisible":
                        this.TrackDetails.GetOutline(this.Size, this.TrackPositionInMetres, this.IsOutlineVisible, this.OutlineColour, this.OutlineWidth);
                        break;

                    case "ShowSplits":
                        this.TrackDetails.GetSplits(this.Size, this.ShowSplits);
                        break;
                }

                if (invalidateVisual)
                {
                    this.InvalidateVisual();
                }
            };

            LapTimingProperties laptimingproperties = (LapTimingProperties)Application.Current.Resources["LapTimingProperties"];

            // The weak event manager keeps the long-lived shared LapTimingProperties from holding
            // this element alive. The empty property name subscribes to every property change,
            // which LapTimingProperties_PropertyChanged then filters.
            PropertyChangedEventManager.AddHandler(laptimingproperties, this.LapTimingProperties_PropertyChanged, string.Empty);

            this.InitializeComponent();

            // Reading AutomaticTestValue here creates it lazily, so the subscription is attached
            // to the same instance later used by the test machinery.
            this.AutomaticTestValue.PropertyChanged += (s, e) =>
            {
                if (string.Equals(e.PropertyName, "IsActive"))
                {
                    // The indicator runs only while the test is active, the element is not
                    // selected and a real track is shown (not AutoDetect). A null image path makes
                    // RenderPosition draw a coloured ellipse instead. StartStopAnimation removes
                    // any existing indicator first, so a false value just stops it.
                    this.TrackDetails.StartStopAnimation(this.AutomaticTestValue.IsActive && !this.IsSelected && !this.AutoDetect, this.Size, this.PositionColour, this.UserDefinedPositionImage ? this.PositionIndicatorImage : null, this.PositionIndicatorImageSize);
                }
            };

            // Notifications are re-enabled only after every default and handler is in place. Later
            // property changes then mark the scene modified as usual.
            this.SupressIHasChanged = false;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the AutoDetect property
        /// </summary>
        public bool AutoDetect
        {
            get
            {
                return this.autoDetect;
            }

            set
            {
                // Runs its side effects only on a real change, so assigning the same mode twice
                // does not reload splits or move the element.
                if (value != this.autoDetect)
                {
                    this.autoDetect = value;
                    // Setting IsSelected to false and then true re-runs the selection setter. That
                    // switches the active view to lap timing and lets selection-dependent UI read
                    // the new mode.
                    this.IsSelected = false;
                    this.IsSelected = true;

                    if (value)
                    {
                        // Only switching into automatic mode resets the size to the canvas
                        // default, because CanResize is false there and the placeholder needs a
                        // fixed size.
                        this.SetTrackSize();
                    }

                    this.RaisePropertyChanged();
                    // Splits follow the mode: automatic mode clears them, and manual mode copies
                    // the circuit's splits when AutoDetectSplits is on.
                    this.AutoLoadSplits();

                    // KeepTrackWithinLimits is started on the thread pool but marshals back to the
                    // dispatcher at Background priority. The clamp therefore runs after the
                    // pending size and layout work rather than during this setter.
                    Task.Run(() => KeepTrackWithinLimits());
                    this.HasChanged = true;
                    this.RaiseOnHasChanged();
                    // Broadcasts the new mode on the weak-reference messenger so that other views
                    // can react without holding a reference to this element.
                    WeakReferenceMessenger.Default.Send(LapTimingModeChangedMessage.Create(autoDetect));
                }
            }
        }

        /// <summary>
        /// Refers to the Automatic TestValue of this element
        /// </summary>
        public AutoTestValue AutomaticTestValue
        {
            get
            {
                // Created on first access with CustomAutoUpdateTestValue as its callback, which
                // only invalidates the visual. The position indicator is moved by the path
                // animations instead.
                return this.automaticTestValue ?? (this.automaticTestValue = new AutoTestValue(this.CustomAutoUpdateTestValue, 0));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this element can be added to a group.
        /// </summary>
        public override bool CanGroup
        {
            get
            {
                // Track maps cannot be grouped with other elements.
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the circuit selected from the database
        /// </summary>
        public Circuit Circuit
        {
            get
            {
                return this.circuit;
            }

            set
            {
                // Compares references, so a different Circuit object with the same name still
                // counts as a change.
                if (value != this.circuit)
                {
                    this.circuit = value;
                    // Updates the static default as well, so the next TrackElement created starts
                    // on this circuit.
                    DefaultCircuit = value;
                    this.RaisePropertyChanged();
                    this.HasChanged = true;
                    // Resets the size, loads the circuit's CIR file and clamps the element inside
                    // the canvas.
                    this.DisplayDataBaseCircuit();

                    // The "Circuit" change is not raised here. It is deferred to the next
                    // RenderTrack, which raises it once the new circuit has been drawn. While
                    // notifications are suppressed, nothing is deferred.
                    if (!this.SupressIHasChanged)
                    {
                        this.SaveChangeRequired = true;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the element left or up so that its right and bottom edges stay inside the canvas.
        /// With a canvas 1280 wide and an element 480 wide at X = 900, the right edge 1380 exceeds
        /// 1280, so X becomes 800. Dispatcher.Invoke lets it be called from Task.Run.
        /// </summary>
        private void KeepTrackWithinLimits()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                SceneCanvas sceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
                Point currentLocation = new Point(this.Location.X, this.Location.Y);
                if (this.Location.X + this.Size.Width > sceneCanvas.CanvasSize.Width)
                {
                    currentLocation.X = sceneCanvas.CanvasSize.Width - Size.Width;
                }

                if (this.Location.Y + this.Size.Height > sceneCanvas.CanvasSize.Height)
                {
                    currentLocation.Y = sceneCanvas.CanvasSize.Height - Size.Height;
                }

                // SetLocation is called only when a coordinate actually changed, which avoids a
                // redundant move and its notifications.
                if (currentLocation.X != this.Location.X || currentLocation.Y != this.Location.Y)
                {
                    this.SetLocation(currentLocation);
                }
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Gets or sets the TrackColour property
        /// </summary>
        public Color Colour
        {
            get
            {
                return this.colour;
            }

            set
            {
                if (value != this.colour)
                {
                    // The PropertyChanged raised next reaches the constructor's handler, which
                    // rebuilds the filled track polygon in the new colour.
                    this.colour = value;
                    this.RaisePropertyChanged();
                    this.HasChanged = true;
                    this.RaiseOnHasChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the country selected from the database
        /// </summary>
        public Country Country
        {
            get
            {
                return this.country;
            }

            set
            {
                // The value must not be null, because its Circuits list is read. It must also hold
                // at least one circuit, since the first one becomes the selected circuit.
                if (value != this.country)
                {
                    this.country = value;
                    ((TrackMapDataBase)Application.Current.Resources["TrackMapDataBase"]).SelectedCountry = value;
                    TrackElement.DefaultCountry = value;
                    this.RaisePropertyChanged();
                    // Going through the Circuit setter triggers DisplayDataBaseCircuit, so a
                    // country change always loads that country's first circuit.
                    this.Circuit = value.Circuits[0];
                    this.HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether error exists or not
        /// </summary>
        public override string ErrorString
        {
            get
            {
                // Reports the missing position image first. In every other case the circuit
                // message is returned; the getter does not itself check whether an error exists.
                if (this.userDefinedPositionImage && !File.Exists(this.PositionIndicatorImage))
                {
                    return Properties.Resources.PositionIndicatorNotSet;
                }

                return Properties.Resources.CircuitInformationNotSet;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether background of the element is Transparent.
        /// </summary>
        public override bool IsBackgroundTransparent
        {
            get
            {
                // Always false, and the setter discards its value, so the map is never treated as
                // transparent.
                return false;
            }

            set
            {
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the outline is visible
        /// </summary>
        public bool IsOutlineVisible
        {
            get
            {
                return this.isOutlineVisible;
            }

            set
            {
                if (value != this.isOutlineVisible)
                {
                    // The constructor's handler rebuilds the outline polyline, or removes it when
                    // it is hidden.
                    this.isOutlineVisible = value;
                    this.RaisePropertyChanged();
                    this.HasChanged = true;
                    this.RaiseOnHasChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the circuit is filled
        /// </summary>
        public bool IsFilled
        {
            get
            {
                return this.isFilled;
            }

            set
            {
                // Compares against the property rather than the field; both hold the same value,
                // so the effect is the same.
                if (value != this.IsFilled)
                {
                    this.isFilled = value;
                    this.RaisePropertyChanged();
                    this.HasChanged = true;
                    this.RaiseOnHasChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether IsOkToSave is enabled
        /// </summary>
        public override bool IsOkToSave
        {
            get
            {
                // Returns false when a user image is selected but its file is missing. Otherwise
                // automatic mode can be saved, while manual mode needs a loaded track with
                // non-zero width and height in metres.
                bool isOkToSave = false;

                {
                    if (this.userDefinedPositionImage)
                    {
                        if (!File.Exists(this.PositionIndicatorImage))
                        {
                            return false;
                        }
                    }

                    if (this.autoDetect)
                    {
                        isOkToSave = true;
                    }
                    else if (this.TrackSizeInMetres.X != 0)
                    {
                        if (TrackSizeInMetres.Y != 0)
                        {
                            isOkToSave = true;
                        }
                    }
                }

                return isOkToSave;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }

            set
            {
                // Selecting the element switches the application's active view to lap timing.
                // Deselecting leaves the view unchanged.
                base.IsSelected = value;

                if (value)
                {
                    ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView = ViewType.LapTiming;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a user track is used
        /// </summary>
        public bool IsUserTrack
        {
            get
            {
                return this.isUserTrack;
            }

            set
            {
                if (value != this.isUserTrack)
                {
                    // The user track flag change marks the scene modified. Loading a
                    // scene sets this flag without opening the file dialog.
                    this.isUserTrack = value;
                    // Resets to the canvas default size before any new track is loaded. The later
                    // OldSize reset then makes RenderTrack fit the element to the new track.
                    this.SetTrackSize();
                    this.RaisePropertyChanged();
                    this.HasChanged = true;
                    this.RaiseOnHasChanged();

                    if (value && !((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene)
                    {
                        // The command's CanExecute reads IsUserTrack, which is already true at
                        // this point. If the dialog is cancelled, ExecuteLoadUserTrack sets this
                        // property back to false, re-entering the setter.
                        this.LoadUserTrack.Execute(null);
                    }

                    if (!value)
                    {
                        // Switching back from a user track reloads the selected database circuit.
                        // TrackSizeInMetres and TrackPositionInMetres would otherwise still hold
                        // the user file's data.
                        this.DisplayDataBaseCircuit();
                    }

                    // An empty OldSize never equals the current size, so the next RenderTrack
                    // recomputes size, scale, outline, track and splits.
                    this.OldSize = new Size();
                    this.InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether LoadUserTrack is enabled
        /// </summary>
        public ICommand LoadUserTrack { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether if aspect ratio is to be maintained.
        /// </summary>
        public override bool MaintainAspectRatio
        {
            get
            {
                // Track maps always keep their aspect ratio. The setter stores the base field, but
                // this getter does not read it.
                return true;
            }

            set
            {
                this.maintainAspectRatio = value;
            }
        }

        /// <summary>
        /// Gets or sets the colour of outline
        /// </summary> 
        public Color OutlineColour
        {
            get
            {
                return this.outlineColour;
            }

            set
            {
                if (value != this.outlineColour)
                {
                    this.outlineColour = value;
                    this.RaisePropertyChanged();
                    this.HasChanged = true;
                    this.RaiseOnHasChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of outline
        /// </summary> 
        public int OutlineWidth
        {
            get
            {
                return this.outlineWidth;
            }

            set
            {
                // As with IsFilled, the comparison uses the property. The handler then rebuilds
                // the outline with the new width.
                if (value != this.OutlineWidth)
                {
                    this.outlineWidth = value;
                    this.RaisePropertyChanged();
                    this.HasChanged = true;
                    this.RaiseOnHasChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the colour of position indicator
        /// </summary> 
        public Color PositionColour
        {
            get
            {
                return this.positionColour;
            }

            set
            {
                if (value != this.positionColour)
                {
                    // Only affects the indicator created by the next StartStopAnimation. A running
                    // indicator keeps its colour until the animation restarts.
                    this.positionColour = value;
                    this.RaisePropertyChanged();
                    this.HasChanged = true;
                    this.RaiseOnHasChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the User defined Position Image
        /// </summary>
        public string PositionIndicatorImage
        {
            get
            {
                return this.positionIndicatorImage;
            }

            set
            {
                if (value != this.positionIndicatorImage)
                {

                    // Values are stored unchecked while initialising, or when the path does not
                    // exist (including null). A readable image larger than the marker maximum is
                    // stored after a warning and is scaled down by PositionIndicatorImageSize.
                    if (File.Exists(value) && !IsInitialising)
                    {
                        if (Helper.GetImageSize(value, out double width, out double height))
                        {
                            Size maxSize = MarkerElement.RedDotSize;

                            if (width > maxSize.Width || height > maxSize.Height)
                            {
                                ActiproSoftware.Windows.Controls.ThemedMessageBox.Show(Application.Current.MainWindow, string.Format(Properties.Resources.ImageExceedsMaximumSizeResizingToFit, maxSize.Width, maxSize.Height) ?? "");
                            }

                            this.positionIndicatorImage = value;
                        }
                        else
                        {
                            // An unreadable image leaves the old path in place. The change
                            // notifications below still run, so the element is marked changed
                            // anyway.
                            ActiproSoftware.Windows.Controls.ThemedMessageBox.Show(Application.Current.MainWindow, Properties.Resources.ErrorOccuredReadingFile + Environment.NewLine + Properties.Resources.UnableToSetAsMarkerImage);

                        }
                    }
                    else
                    {
                        this.positionIndicatorImage = value;
                    }

                    this.RaisePropertyChanged();
                    this.HasChanged = true;
                    // The modification is reported under the name "UserDefinedPositionImage"
                    // rather than this property's name.
                    this.RaiseOnHasChanged("UserDefinedPositionImage");
                }
            }
        }

        /// <summary>
        /// Gets the size of the image to display
        /// </summary>
        internal Size PositionIndicatorImageSize
        {
            get
            {
                double width, height;

                // Without a user image, the size comes from the built-in marker image matching the
                // video format: one for 1920x1080 output, the other for everything else.
                if (!this.UserDefinedPositionImage || string.IsNullOrEmpty(this.PositionIndicatorImage))
                {
                    Helper.GetImageSize((((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Video.Format == VideoFormatType.Hd1920x1080 ? new Uri("pack://application:,,,/VBOXVideo;component/Images/Red Dot 1080.png") : new Uri("pack://application:,,,/VBOXVideo;component/Images/Red Dot 720.png")), out width, out height);
                }
                else
                {
                    // new Uri needs an absolute file path here. A relative path would make the
                    // constructor throw.
                    Helper.GetImageSize(new Uri(this.PositionIndicatorImage), out width, out height);

                    Size maxSize = MarkerElement.RedDotSize;

                    // Scales uniformly to fit within the marker maximum and never enlarges. If the
                    // maximum were 32x32, a 64x16 image gives scale = min(0.5, 2) = 0.5 and a size
                    // of 32x8. A 20x20 image stays 20x20.
                    if (width > maxSize.Width || height > maxSize.Height)
                    {
                        double scale = Math.Min(maxSize.Width / width, maxSize.Height / height);
                        width *= scale;
                        height *= scale;
                    }
                }

                return new Size(width, height);
            }
        }

        /// <summary>
        /// ResetTestValue
        /// </summary>
        /// <param name="elementIsSelected">Is the element selected</param>
        public void ResetTestValue(bool elementIsSelected)
        {
            // Resets the test index only when the element is selected. With false the index is
            // left as it is.
            if (elementIsSelected)
            {
                this.AutomaticTestIndex = 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether SetPositionImage is enabled
        /// </summary>
        public ICommand SetPositionIndicatorImage { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether splits are shown
        /// </summary>
        public bool ShowSplits
        {
            get
            {
                return this.showSplits;
            }

            set
            {
                if (value != this.showSplits)
                {
                    this.showSplits = value;
                    this.RaisePropertyChanged();
                    this.HasChanged = true;
                    this.RaiseOnHasChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the visual brush to be used as the Track image
        /// </summary>
        public VisualBrush TrackImage { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use user defined position.
        /// </summary>  
        public bool UserDefinedPositionImage
        {
            get
            {
                return this.userDefinedPositionImage;
            }

            set
            {
                if (value != this.userDefinedPositionImage)
                {
                    // Invalidates immediately so the next render uses the new indicator choice.
                    this.userDefinedPositionImage = value;
                    this.RaisePropertyChanged();
                    this.HasChanged = true;
                    this.InvalidateVisual();

                    // Also raised for PositionIndicatorImage, because which image is shown depends
                    // on both properties.
                    this.RaisePropertyChanged("PositionIndicatorImage");

                    // During Initialise the caller sets PositionIndicatorImage itself, so the
                    // dialog and the clearing below are skipped.
                    if (!this.IsInitialising)
                    {
                        if (!value)
                        {
                            // Turning the image off clears the path to null, so ErrorString and
                            // IsOkToSave no longer check for a file.
                            this.PositionIndicatorImage = null;
                        }
                        else
                        {
                            string fileName;

                            if (Element.LoadBackgroundImage(Properties.Resources.SelectPositionIndicatorImage, out fileName))
                            {
                                this.PositionIndicatorImage = fileName;
                            }
                            else
                            {
                                // Cancelling the picker turns the flag off again through this same
                                // setter, which then clears the path. The element never ends up
                                // flagged for an image without a chosen file.
                                this.UserDefinedPositionImage = false;
                            }
                        }
                    }
                }
            }
        }
        #endregion Public Properties

        #region Protected Properties

        /// <summary>
        /// Gets a value indicating whether CanSelectBackgroundImage is enabled
        /// </summary>
        protected override bool CanSelectBackgroundImage
        {
            get
            {
                // The map has no background image, so the background image command is unavailable
                // for it.
                return false;
            }
        }

        #endregion Protected Properties

        #region Internal Properties
        internal override bool CanResize
        {
            get
            {
                // Only manual tracks can be resized. The automatic placeholder keeps the size set
                // by SetTrackSize.
                return !this.autoDetect;
            }
        }

        /// <summary>
        /// Holds the name under which the position image is saved. It is reached through the
        /// ITrackElement implementation below.
        /// </summary>
        internal string PositionIndicatorSaveName { get; set; }
        #region ITrackElement


        /// <summary>
        /// Explicit interface members forward to the internal ones, so callers typed as
        /// ITrackElement see the same values.
        /// </summary>
        string ITrackElement.PositionIndicatorSaveName { get => this.PositionIndicatorSaveName; set => this.PositionIndicatorSaveName = value; }
        Size ITrackElement.PositionIndicatorImageSize => this.PositionIndicatorImageSize;

        #endregion
        #endregion 

        #region Private Methods
        /// <summary>
        /// Set by GetTrackData to the largest latitude and smallest longitude, in minutes, among
        /// the valid samples. It is not set when a saved user track is restored.
        /// </summary>
        internal Point TrackBasePoint { get; private set; }

        /// <summary>
        /// Gets the track position in metres
        /// </summary>
        public Point[] TrackPositionInMetres { get; private set; }

        /// <summary>
        /// Gets the track size in metres
        /// </summary>
        public Point TrackSizeInMetres { get; private set; }

        /// <summary>
        /// Set by the Circuit setter and cleared by RenderTrack after it raises the deferred
        /// "Circuit" change.
        /// </summary>
        private bool SaveChangeRequired { get; set; } = false;
        #endregion

        #region Public Methods
        /// <summary>
        /// Draws the thumbnail image to the drawing context
        /// </summary>
        /// <param name="ctx">The DrawingContext to draw to</param> 
        /// <param name="addDynamicLayer">Whether or not to draw the dynamic layer</param>
        ///  <param name="width">The element's width</param>
        /// <param name="height">The element's height</param>
        /// <param name="location">The location at which to draw the thumbnail</param>
        protected internal override void GetThumbnailImage(DrawingContext ctx, bool addDynamicLayer, out double width, out double height, Point location = default(Point))
        {
            // Automatic mode draws the placeholder at the integer-truncated location. Manual mode
            // draws the rendered track bitmap into a rectangle at the element's size.
            if (this.autoDetect)
            {
                Helper.RenderAutoTrack(ctx, this.Size, (int)location.X, (int)location.Y);
            }
            else
            {
                // RenderTrack may resize the element to the track's aspect ratio before it
                // returns. The out width and height are therefore read after the drawing.
                ctx.DrawImage(this.RenderTrack(), new Rect(location, this.Size));
            }

            width = this.Size.Width;
            height = this.Size.Height;
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Event handler for when the layout is updated.
        /// </summary>
        /// <param name="sender">The Sender object</param>
        /// <param name="e">An EventArgs object which specifies the event arguments</param>
        protected override void ElementLayoutUpdated(object sender, EventArgs e)
        {
            base.ElementLayoutUpdated(sender, e);
            // After every layout pass, AutoDetect is re-announced so that bindings depending on it
            // read it again.
            this.RaisePropertyChanged("AutoDetect");
        }

        /// <summary>
        /// Returns name to save when creating a new element that doesn't already have a name
        /// </summary>
        /// <param name="elements">List of similar elements</param>
        /// <returns>A string containing new name</returns>
        protected internal override string GetUniqueSaveName(List<Element> elements = null)
        {
            // Names come from the shared static Count, so unique names are produced across all map
            // elements.
            return Element.GetUniqueSaveName("Map_", ref TrackElement.Count, elements);
        }

        /// <summary>
        /// Override of On Render
        /// </summary>
        /// <param name="drawingContext">The DrawingContext to draw to</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Automatic mode draws the placeholder straight into the drawing context. Manual mode
            // assigns the bitmap to the track image control. That bitmap is null when no track
            // size is known, which leaves the image blank.
            if (this.autoDetect)
            {
                Helper.RenderAutoTrack(drawingContext, this.Size, 0, 0);
            }
            else
            {
                this.track.Source = this.RenderTrack();
            }
        }

        #endregion Protected Methods

        #region Internal Methods
        /// <summary>
        /// Restores a saved automatic-mode map on the UI thread via Dispatcher.Invoke, so scene
        /// loading may call it from another thread. Note that the private overload takes the image
        /// and colour arguments in a different order.
        /// </summary>
        internal void Initialise(Point location, string image, Color? positionColour, int? ignoreStartLineCount = null, int? ignoreFinishLineCount = null)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.Initialise(location, positionColour, image);
                // Setting AutoDetect true also clears splits and clamps the position, as the
                // AutoDetect setter does on any change.
                this.AutoDetect = true;
                this.SetIgnoreCount(ignoreStartLineCount, ignoreFinishLineCount);
            }));
        }

        /// <summary>
        /// Restores a saved manual map. A non-empty countryName selects a database circuit.
        /// Otherwise a non-zero base point together with the saved points and size rebuilds a user
        /// track. The saved appearance is then applied and the change flags are cleared.
        /// </summary>
        internal void Initialise(Point location, string image, Size size, Color colour, Color? positionColour, bool isFilled, Color outlineColour, bool isOutlineVisible, int outlineWidth, bool showSplits, string countryName, string circuitName, Tuple<double, double> basepoint, Size trackSizeMetres, Point[] points, int? ignoreStartLineCount = null, int? ignoreFinishLineCount = null)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The suppression helper reports whether it set suppression here. Only in that
                // case is it cleared again at the end, so an outer caller's suppression is left in
                // place.
                bool setsupressIHasChanged = Element.SetSupressIHasChanged(this);
                this.Initialise(location, positionColour, image);

                // Names are matched exactly and case-sensitively. Assigning Country selects that
                // country's first circuit before the loop looks for the saved one.
                if (!string.IsNullOrEmpty(countryName))
                {
                    foreach (Country c in ((TrackMapDataBase)Application.Current.Resources["TrackMapDataBase"]).Countries)
                    {
                        if (string.Equals(c.Name, countryName))
                        {
                            this.Country = c;
                            foreach (Circuit current in c.Circuits)
                            {
                                if (string.Equals(current.Name, circuitName))
                                {
                                    this.Circuit = current;
                                    // Switching to manual mode runs AutoLoadSplits, which may copy
                                    // the circuit's splits, before the comparison below decides
                                    // AutoDetectSplits.
                                    this.AutoDetect = false;
                                    LapTimingProperties laptimingproperties = ((LapTimingProperties)Application.Current.Resources["LapTimingProperties"]);


                                    // If AutoDetectSplits is already on, or the split counts
                                    // differ, the flag is left as it is.
                                    if (laptimingproperties.AutoDetectSplits || current.Splits.Count != laptimingproperties.Splits.Count)
                                    {
                                        break;
                                    }

                                    bool isEqual = true;

                                    // With equal counts, AutoDetectSplits becomes true only when
                                    // every saved split equals the circuit's split at the same
                                    // index, compared by Equals with argument 7. For three
                                    // matching splits the result is true; one mismatch makes it
                                    // false.
                                    for (int i = 0; i < laptimingproperties.Splits.Count; i++)
                                    {
                                        if (!laptimingproperties.Splits[i].Equals(current.Splits[i], 7))
                                        {
                                            isEqual = false;
                                            break;
                                        }
                                    }

                                    laptimingproperties.AutoDetectSplits = isEqual;
                                    break;
                                }
                            }

                            break;
                        }
                    }

                    // Country and Circuit are null here only when no defaults existed. In that
                    // case the saved size is replaced by the element's current size.
                    if (this.Country == null || this.Circuit == null)
                    {
                        size = new Size(this.Width, this.Height);
                    }
                }
                else if (!(basepoint.Item1 == 0 && basepoint.Item2 == 0))
                {
                    if (points != null && trackSizeMetres.Width > 0 && trackSizeMetres.Height > 0)
                    {
                        this.AutoDetect = false;
                        // A scene load is in progress at this point, so IsUserTrack skips the file
                        // dialog, as its own comment describes.
                        this.IsUserTrack = true;
                        this.TrackPositionInMetres = new Point[points.Length];
                        this.TrackSizeInMetres = new Point(trackSizeMetres.Width, trackSizeMetres.Height);

                        // The saved points are copied into a new array and, unlike GetTrackData,
                        // are not downsampled again.
                        for (int i = 0; i < points.Length; i++)
                        {
                            this.TrackPositionInMetres[i] = new Point(points[i].X, points[i].Y);
                        }
                    }
                }

                // The shared BasePoint is recomputed from the saved base point. For a database
                // circuit this overrides the one computed while its CIR file loaded, so splits
                // line up with the saved track.
                if (!(basepoint.Item1 == 0 && basepoint.Item2 == 0))
                {
                    BasePoint.Clear();
                    BasePoint.Calculate(basepoint.Item1, basepoint.Item2);
                }

                // The saved size is applied before the appearance setters, whose change handler
                // rebuilds each layer at the current Size.
                this.Width = size.Width;
                this.Height = size.Height;
                this.Colour = colour;
                this.IsFilled = isFilled;
                this.OutlineColour = outlineColour;
                this.IsOutlineVisible = isOutlineVisible;
                this.OutlineWidth = outlineWidth;
                this.ShowSplits = showSplits;
                this.SetIgnoreCount(ignoreStartLineCount, ignoreFinishLineCount);

                if (setsupressIHasChanged)
                {
                    Element.ClearSupressIHasChanged(this);
                }
            }));
            // Runs after the dispatcher call returns, so all the setters above leave the restored
            // element unmodified.
            this.ClearHasChanged();
        }

        /// <summary>
        /// Shared restore step: applies default properties at the location and chooses between a
        /// colour and an image indicator. IsInitialising stops the image setters from showing
        /// dialogs or checking the file.
        /// </summary>
        private void Initialise(Point location, Color? positionColour, string image)
        {
            this.LoadDefaultProperties(location, null, true, string.Empty, null, null);

            this.IsInitialising = true;

            // A given colour wins. So does a missing image file, in which case the indicator uses
            // red. For example, a null colour with an existing image path selects image mode.
            if (positionColour.HasValue || !File.Exists(image))
            {
                this.UserDefinedPositionImage = false;
                this.PositionColour = positionColour ?? Colors.Red;
            }
            else
            {
                this.UserDefinedPositionImage = true;
                this.PositionIndicatorImage = image;
            }

            this.IsInitialising = false;
            // Clears the flags raised by the setters above, so the restored indicator does not
            // count as a user edit.
            this.ClearHasChanged();
        }
        #endregion

        #region Private Event Handlers
        private void LapTimingProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Switching AutoDetectSplits on or off re-applies the circuit's splits through
                // AutoLoadSplits.
                case "AutoDetectSplits":
                    this.AutoLoadSplits();
                    break;

                case "Splits":
                case "GateWidthMetres":
                    {
                        // While a scene is loading, split markers are not rebuilt on each split
                        // change; the full render after loading redraws them.
                        if (!((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene)
                        {
                            this.TrackDetails.GetSplits(this.Size, this.ShowSplits);
                            this.InvalidateVisual();
                        }
                        break;
                    }

                case "IgnoreStartLineCount":
                case "IgnoreFinishLineCount":
                    // Ignore-count changes are reported as this element's modification under a
                    // "LapTiming." prefix, so they are saved with the map.
                    this.RaiseOnHasChanged("LapTiming." + e.PropertyName);
                    break;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Clears the splits when the track is detected automatically, otherwise loads the circuit splits
        /// </summary>
        private void AutoLoadSplits()
        {
            LapTimingProperties laptimingproperties = ((LapTimingProperties)Application.Current.Resources["LapTimingProperties"]);

            // Automatic mode empties the shared split list. Manual mode replaces it with the
            // database circuit's splits only when AutoDetectSplits is on; otherwise the user's own
            // splits are kept.
            if (this.AutoDetect)
            {
                laptimingproperties.ClearSplits.Execute(null);
            }
            else if (laptimingproperties.AutoDetectSplits)
            {
                laptimingproperties.SetSplits(this.circuit.Splits);
            }
        }

        /// <summary>
        /// returns boolean - returns true if IsUserTrack is enabled
        /// </summary>
        /// <param name="param">the parameter object</param>
        /// <returns>the canExecute value</returns>
        private bool CanLoadUserTrack(object param)
        {
            // The load command can run only while the user track option is on.
            return this.IsUserTrack;
        }

        /// <summary>
        /// Gets a value indicanting whether the command SetPositionIndicatorImage Executes
        /// </summary>
        /// <param name="param">object parameter</param>
        /// <returns>indicates if it can execute</returns>
        private bool CanSetPositionIndicatorImage(object param)
        {
            return true;
        }

        /// <summary>
        /// Called to perform automatic testing
        /// </summary>
        private void CustomAutoUpdateTestValue()
        {
            // Automatic test ticks only invalidate the visual. The indicator's movement comes from
            // the path animations in SelectedTrack.
            this.InvalidateVisual();
        }

        /// <summary>
        /// Refresh image when a new track is selected from database
        /// </summary>
        private void DisplayDataBaseCircuit()
        {
            // Resets to the default size, reloads the circuit file and then clamps asynchronously,
            // in the same way as the AutoDetect setter.
            this.SetTrackSize();
            this.LoadCirFile();
            Task.Run(() => KeepTrackWithinLimits());
        }

        /// <summary>
        /// Executes LoadUserTrack
        /// </summary>
        /// <param name="param">the parameter object</param>
        private void ExecuteLoadUserTrack(object param)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Filter = Properties.Resources.CircuitFilesFilter
            };

            // ShowDialog returns a nullable bool, and Value treats only an explicit OK as success.
            if (openFileDialog.ShowDialog().Value)
            {
                // Files ending in .KML in any letter case go to the KML reader. Every other
                // extension is read as a CIR file.
                if (string.Equals(System.IO.Path.GetExtension(openFileDialog.FileName), ".KML", StringComparison.OrdinalIgnoreCase))
                {
                    this.LoadKmlFile(openFileDialog.FileName);
                }
                else
                {
                    this.LoadCirFile(openFileDialog.FileName);
                }

                this.AutoLoadSplits();
                // Forces RenderTrack to fit the element to the newly loaded track's size at the
                // next render.
                this.OldSize = new Size();
                this.InvalidateVisual();
            }
            else
            {
                // Cancelling turns the user track option off again, which reloads the database
                // circuit through the IsUserTrack setter.
                this.IsUserTrack = false;
            }
        }

        /// <summary>
        /// Executes the command SetPositionIndicatorImage
        /// </summary>
        /// <param name="param">The object parameter</param>
        private void ExecuteSetPositionIndicatorImage(object param)
        {
            {
                string fileName;

                // Cancelling the picker leaves the current image. This command does not change
                // UserDefinedPositionImage.
                if (Element.LoadBackgroundImage(Properties.Resources.SelectPositionIndicatorImage, out fileName))
                {
                    this.PositionIndicatorImage = fileName;
                }
            }
        }

        /// <summary>
        /// Loads processed selected from the database and displayes on the track element
        /// </summary>
        private void LoadCirFile()
        {
            // The file is looked up at CirBaseFolder/country name/circuit name.CIR. When it is
            // missing, the previous track data stays and splits are not reloaded.
            if (this.Country != null && this.circuit != null)
            {
                string pathName = System.IO.Path.Combine(TrackMapDataBase.CirBaseFolder, this.country.Name, this.circuit.Name + ".CIR");

                if (File.Exists(pathName))
                {
                    this.LoadCirFile(pathName);
                }
            }
        }

        /// <summary>
        /// Loads processed selected CIR fileName and displayes on the track element
        /// </summary>
        /// <param name="fileName">the filename</param>
        private void LoadCirFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                // Latitude and longitude are always read. The satellites channel is added only
                // when there is exactly one header section and its lines contain "satellites".
                RacelogicDataFile.RequiredChannel req = RacelogicDataFile.RequiredChannel.LatitudeMinutes | RacelogicDataFile.RequiredChannel.LongitudeMinutes;

                var sections = RacelogicDataFile.ReadFileSection(fileName, "[header]");
                if (sections.Count == 1)
                {
                    if (sections[0].Lines?.Contains("satellites") == true)
                    {
                        req |= RacelogicDataFile.RequiredChannel.Satellites;
                    }
                }

                RacelogicDataFile.ParsedData cirData = RacelogicDataFile.LoadSynchronously(req, RacelogicDataFile.RequiredCalculatedChannel.None, fileName);

                // Samples are converted only when both coordinate lists are present and non-empty;
                // otherwise the previous track data is kept. Splits are reloaded and the visual is
                // refreshed in every case.
                if (cirData != null && cirData.Data.LatitudeMinutes != null && cirData.Data.LatitudeMinutes.Count != 0 && cirData.Data.LongitudeMinutes != null && cirData.Data.LongitudeMinutes.Count != 0)
                {
                    this.GetTrackData(cirData);
                }
            }

            this.AutoLoadSplits();

            this.InvalidateVisual();
        }

        /// <summary>
        /// Loads processed selected KML fileName and displayes on the track element
        /// </summary>
        /// <param name="filename">the filename</param>
        private void LoadKmlFile(string filename)
        {
            if (File.Exists(filename))
            {
                List<KmlData> cirData = KmlFile.LoadSynchronously(filename);

                // Accepts only a file that yields exactly one data set with at least one point.
                // The distance in each tuple is dropped.
                if (cirData != null && cirData.Count == 1 && cirData[0].Data.Count > 0)
                {
                    // Packing the KML points into the same parsed form as a CIR file lets
                    // GetTrackData handle both. With no satellites channel, every point counts as
                    // valid.
                    RacelogicDataFile.ParsedData parsedData = new RacelogicDataFile.ParsedData() { Data = new RacelogicDataFile.File.Data() { LatitudeMinutes = new List<LatitudeMinutes>(cirData[0].Data.Count), LongitudeMinutes = new List<LongitudeMinutes>(cirData[0].Data.Count) } };

                    foreach (Tuple<LatitudeMinutes, LongitudeMinutes, DistanceMetres> point in cirData[0].Data)
                    {
                        parsedData.Data.LatitudeMinutes.Add(point.Item1);
                        parsedData.Data.LongitudeMinutes.Add(point.Item2);
                    }

                    this.GetTrackData(parsedData);
                }
            }

            this.AutoLoadSplits();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Gets track from cirFile
        /// </summary>
        /// <param name="cirData">Referance to processed cir file</param>
        private void GetTrackData(RacelogicDataFile.ParsedData cirData)
        {
            // X is longitude in minutes and Y is negated latitude. The bounds are seeded with the
            // first sample before the loop scans all samples.
            System.Windows.Point minLatLonDegrees = new System.Windows.Point((double)cirData.Data.LongitudeMinutes[0], -(double)cirData.Data.LatitudeMinutes[0]);
            System.Windows.Point maxLatLonDegrees = new System.Windows.Point((double)cirData.Data.LongitudeMinutes[0], -(double)cirData.Data.LatitudeMinutes[0]);
            // Resetting to a zero size and no points means data without valid samples leaves
            // IsOkToSave false and makes RenderTrack return null.
            this.TrackSizeInMetres = new System.Windows.Point();
            this.TrackPositionInMetres = new System.Windows.Point[0];
            int validSatellites = 0;

            int length;

            // The loop length comes from the satellites count when that channel exists. All
            // channels are indexed with the same i, so they are expected to have equal lengths.
            if (cirData.Data.Satellites != null)
            {
                length = cirData.Data.Satellites.Count;
            }
            else
            {
                length = cirData.Data.LatitudeMinutes.Count;
            }

            bool satValid;
            bool checkSatellite = false;

            // Satellite filtering applies only if at least one sample has 4 or more satellites.
            // With counts 3, 3, 3 every sample is kept; with 3, 5, 6 the first is dropped.
            if (cirData.Data.Satellites != null)
            {
                for (int i = 0; i < cirData.Data.Satellites.Count; i++)
                {
                    if ((int)cirData.Data.Satellites[i] >= 4)
                    {
                        checkSatellite = true;
                        break;
                    }
                }
            }

            for (int i = 0; i < length; i++)
            {
                // Latitude is negated in place in cirData. Every later read in this method,
                // including the second pass, sees the negated value.
                cirData.Data.LatitudeMinutes[i] = (LatitudeMinutes)((double)cirData.Data.LatitudeMinutes[i] * -1.0);

                if (cirData.Data.Satellites != null && checkSatellite)
                {
                    satValid = (int)cirData.Data.Satellites[i] >= 4;
                }
                else
                {
                    satValid = true;
                }

                if (satValid)
                {
                    validSatellites++;
                    minLatLonDegrees.X = Math.Min(minLatLonDegrees.X, (double)cirData.Data.LongitudeMinutes[i]);
                    maxLatLonDegrees.X = Math.Max(maxLatLonDegrees.X, (double)cirData.Data.LongitudeMinutes[i]);
                    minLatLonDegrees.Y = Math.Min(minLatLonDegrees.Y, (double)cirData.Data.LatitudeMinutes[i]);
                    maxLatLonDegrees.Y = Math.Max(maxLatLonDegrees.Y, (double)cirData.Data.LatitudeMinutes[i]);
                }
            }

            if (validSatellites > 0)
            {
                // The shared BasePoint is rebuilt from the largest latitude (the negated minimum
                // Y) and the smallest longitude. Split markers rendered later are placed from the
                // same point.
                BasePoint.Clear();
                BasePoint.Calculate(-minLatLonDegrees.Y, minLatLonDegrees.X);
                // The width is the longitude span times BasePoint.Ratio times 1853.0. With a span
                // of 0.5 minutes and a Ratio of 0.6 that gives 555.9 m. The height is the latitude
                // span times 1853.0.
                double longitudeM = (((double)BasePoint.Longitude - minLatLonDegrees.X) * BasePoint.Ratio) * 1853.0;
                double trackWidthM = Math.Abs((((double)BasePoint.Longitude - maxLatLonDegrees.X) * BasePoint.Ratio) * 1853.0 - longitudeM);
                longitudeM = ((double)BasePoint.Latitude - minLatLonDegrees.Y) * 1853.0;
                double trackHeightM = Math.Abs(((double)BasePoint.Latitude - maxLatLonDegrees.Y) * 1853.0 - longitudeM);

                this.TrackBasePoint = new System.Windows.Point(-minLatLonDegrees.Y, minLatLonDegrees.X);
                this.TrackSizeInMetres = new System.Windows.Point(trackWidthM, trackHeightM);
                // The array is sized to the valid count. The second pass repeats exactly the same
                // validity test, so indices line up.
                this.TrackPositionInMetres = new System.Windows.Point[validSatellites];

                validSatellites = 0;
                for (int i = 0; i < length; i++)
                {
                    if (cirData.Data.Satellites != null && checkSatellite)
                    {
                        satValid = (int)cirData.Data.Satellites[i] >= 4;
                    }
                    else
                    {
                        satValid = true;
                    }

                    if (satValid)
                    {
                        // X is the distance east of the base longitude. Y compares the negated
                        // base latitude with the negated sample latitude. A base latitude of
                        // 3000.5 and a sample at 3000.2 give |-3000.5 + 3000.2| × 1853.0 = 555.9.
                        this.TrackPositionInMetres[validSatellites].X = Math.Abs(((double)BasePoint.Longitude - (double)cirData.Data.LongitudeMinutes[i]) * BasePoint.Ratio * 1853.0);
                        this.TrackPositionInMetres[validSatellites].Y = Math.Abs((-(double)BasePoint.Latitude - (double)cirData.Data.LatitudeMinutes[i]) * 1853.0);
                        validSatellites++;
                    }
                }
            }

            // Limits the track to about 1000 points with maximum tolerance 0.1. Shorter arrays,
            // including an empty one, are returned unchanged.
            this.TrackPositionInMetres = SelectedTrack.DownSampleTrackPositionInMetres(this.TrackPositionInMetres, 1000, 0.1);
        }

        /// <summary>
        /// Renders the track
        /// </summary>
        /// <returns>render target bitmap</returns>
        private ImageSource RenderTrack()
        {
            // With no track size there is nothing to scale, so null is returned and the image
            // stays blank.
            if (this.TrackSizeInMetres.X == 0 || TrackSizeInMetres.Y == 0)
            {
                return null;
            }

            // Layout is recomputed only when the size differs from the last fitted size. OldSize
            // is stored after the element snaps to the track's aspect ratio, so the snapped size
            // does not trigger a second recompute.
            if (this.Width != this.OldSize.Width || this.Height != this.OldSize.Height)
            {
                // Runs first because it sets the adjusted size, scale and offsets that the
                // outline, track and split builders read.
                Size elementSize = this.TrackDetails.GetElementSize(this.Size, this.TrackSizeInMetres, FileRoutines.Save.TrackPercentageOffset);
                this.Width = elementSize.Width;
                this.Height = elementSize.Height;
                this.OldSize = new Size(this.Width, this.Height);

                this.TrackDetails.GetOutline(elementSize, this.TrackPositionInMetres, this.isOutlineVisible, this.outlineColour, this.outlineWidth);
                this.TrackDetails.GetTrack(elementSize, this.TrackPositionInMetres, this.colour, this.isFilled);
                this.TrackDetails.GetSplits(elementSize, this.ShowSplits);
                this.TrackDetails.SetGridSize(elementSize);
            }

            // The bitmap uses 96 DPI, so pixels equal device-independent units. Fractional sizes
            // are truncated to whole pixels.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)this.Size.Width, (int)this.Size.Height, 96d, 96d, PixelFormats.Pbgra32);
            rtb.Render(this.TrackDetails.TrackGrid);

            // The circuit change deferred by the Circuit setter is raised only once the new
            // circuit has been drawn, and only once.
            if (this.SaveChangeRequired)
            {
                this.RaiseOnHasChanged("Circuit");
                this.SaveChangeRequired = false;
            }

            return BitmapFrame.Create(rtb);
        }

        private void SetIgnoreCount(int? ignoreStartLineCount, int? ignoreFinishLineCount)
        {
            // Each null count keeps the current lap-timing value. If both are null, the shared
            // properties are not touched at all.
            if (ignoreStartLineCount.HasValue || ignoreFinishLineCount.HasValue)
            {
                LapTimingProperties laptimingproperties = ((LapTimingProperties)Application.Current.Resources["LapTimingProperties"]);
                laptimingproperties.IgnoreStartLineCount = ignoreStartLineCount ?? laptimingproperties.IgnoreStartLineCount;
                laptimingproperties.IgnoreFinishLineCount = ignoreFinishLineCount ?? laptimingproperties.IgnoreFinishLineCount;
            }
        }

        /// <summary>
        /// Gives you the width and height of track, depeding on which video fromat you have chosen.
        /// </summary>
        private void SetTrackSize()
        {
            // The canvas width is truncated to an integer: 1280 gives a 270x270 map and 1920 gives
            // 480x480. Any other width throws.
            switch ((int)((SceneCanvas)Application.Current.Resources["SceneCanvas"]).CanvasSize.Width)
            {
                case 1280:
                    this.Width = 270;
                    this.Height = 270;
                    break;

                case 1920:
                    this.Width = 480;
                    this.Height = 480;
                    break;

                default:
                    throw new ArgumentException("Canvas size not supported.");
            }
        }
        #endregion Private Methods

        #region Public Class SelectedTrack

        /// <summary>
        /// Class for handling the creation of track
        /// </summary>
        public class SelectedTrack : BasePropertyChanged
        {
            #region Private Properties
            /// <summary>
            /// Property for storing the canvas of the track
            /// </summary>
            public Canvas TrackPositionCanvas { get; private set; } = new Canvas();

            /// <summary>
            /// Property for saving track size
            /// </summary>
            public Grid TrackGrid { get; set; } = new Grid();

            /// <summary>
            /// Property to save the adjusted track size in metres
            /// </summary>
            private Point AdjustedTrackSizeInMetres { get; set; }

            /// <summary>
            /// Property to store the outline of the track
            /// </summary>
            private Polyline Outline { get; set; }

            /// <summary>
            /// Property to store animation on the left
            /// </summary>
            private DoubleAnimationUsingPath AnimateLeft { get; set; }

            /// <summary>
            /// Property to store animation on the top
            /// </summary>
            private DoubleAnimationUsingPath AnimateTop { get; set; }

            /// <summary>
            /// Property for storing the poistion image
            /// </summary>
            private UIElement Position { get; set; }
            /// <summary>
            /// Property for storing the track
            /// </summary>
            private Polyline Track { get; set; }

            /// <summary>
            /// Property for storing the LapTimingProperties
            /// </summary>
            private LapTimingProperties LapTiming = ((LapTimingProperties)Application.Current.Resources["LapTimingProperties"]);

            /// <summary>
            /// Property for letting us know the pixel offset of gate detection in X axis
            /// </summary>
            private double XPixelOffset { get; set; }

            /// <summary>
            /// Property for for letting us know the pixel offset of gate detection in Y axis
            /// </summary>
            private double YPixelOffset { get; set; }

            /// <summary>
            /// Property for saving scale of the track in X axix
            /// </summary>
            private double ScaleX { get; set; } = 1;

            /// <summary>
            /// Property for saving scale of the track in Y axix
            /// </summary>
            private double ScaleY { get; set; } = 1;

            /// <summary>
            /// Property for saving splits on the track
            /// </summary>
            private List<UIElement> Splits { get; set; } = new List<UIElement>();
            #endregion Private Properties

            #region Internal Methods
            /// <summary>
            /// Gets the size of the element
            /// </summary>
            /// <param name="elementSize">the size of the element</param>
            /// <param name="trackSizeInMetres">the track size in metres</param>
            /// <param name="percentageOffset">the percetage offset</param>
            /// <returns>the size of the elements</returns>
            internal Size GetElementSize(Size elementSize, Point trackSizeInMetres, int percentageOffset)
            {
                // Adds a margin of percentageOffset percent of the longer side on each side of
                // both dimensions. For a track of 800x400 m and 5 percent, offset = 800/100×2×5 =
                // 80 m, so the adjusted size is 880x480.
                double scale = 1;
                double offset = Math.Max(trackSizeInMetres.X, trackSizeInMetres.Y) / 100d * 2 * percentageOffset;
                this.AdjustedTrackSizeInMetres = new Point(trackSizeInMetres.X + offset, trackSizeInMetres.Y + offset);

                // Wide tracks scale to the element width and tall or square ones to its height,
                // always dividing by the longer adjusted side. With width 480, scale = 480/880 ≈
                // 0.545, giving about (480, 261).
                if (trackSizeInMetres.X > trackSizeInMetres.Y)
                {
                    scale = elementSize.Width / Math.Max(this.AdjustedTrackSizeInMetres.X, this.AdjustedTrackSizeInMetres.Y);
                }
                else
                {
                    scale = elementSize.Height / Math.Max(this.AdjustedTrackSizeInMetres.X, this.AdjustedTrackSizeInMetres.Y);
                }

                // Both dimensions are truncated to whole pixels, which is why the example height
                // becomes 261.
                Size size = new Size((int)(this.AdjustedTrackSizeInMetres.X * scale), (int)(this.AdjustedTrackSizeInMetres.Y * scale));
                // Offsets and scale depend on the adjusted size set just above. GetTrack,
                // GetOutline and GetSplits all read them, so GetElementSize must run before those.
                this.GetScale(size, trackSizeInMetres, this.AdjustedTrackSizeInMetres);

                return size;
            }

            /// <summary>
            /// Gets the splits of the track
            /// </summary>
            /// <param name="elementSize">size of the element</param>
            /// <param name="showSplits">shows if the splits can be shown</param>
            internal void GetSplits(Size elementSize, bool showSplits)
            {
                // The marker list is rebuilt from the shared splits with the current scale and
                // offsets. When splits are hidden it is simply left empty.
                this.Splits.Clear();

                if (showSplits)
                {
                    foreach (SplitPoint split in this.LapTiming.Splits)
                    {
                        this.Splits.Add(this.RenderSplit(elementSize, split, this.LapTiming.GateWidthMetres, this.ScaleX, this.ScaleY, this.XPixelOffset, this.YPixelOffset, this.AdjustedTrackSizeInMetres));
                    }
                }

                this.GetTrackContent();
            }

            /// <summary>
            /// Gets the route of the track
            /// </summary>
            /// <param name="elementSize">size of element</param>
            /// <param name="trackPositionInMetres">position of point in track</param>
            /// <param name="colour">colour of track</param>
            /// <param name="isFilled">should track be filled</param>
            internal void GetTrack(Size elementSize, Point[] trackPositionInMetres, Color colour, bool isFilled)
            {
                PathGeometry geometry = new PathGeometry();
                // A single pass builds the animation path in pixels and sums the straight-line
                // distances in metres. The closing segment back to the start is not counted.
                List<LineSegment> segments = new List<LineSegment>(trackPositionInMetres.Length - 2);
                double trackLengthM = 0;

                for (int i = 1; i < trackPositionInMetres.Length; i++)
                {
                    segments.Add(new LineSegment(new Point(trackPositionInMetres[i].X * this.ScaleX + this.XPixelOffset, trackPositionInMetres[i].Y * this.ScaleY + this.YPixelOffset), true));
                    trackLengthM += Math.Sqrt(((trackPositionInMetres[i].X - trackPositionInMetres[i - 1].X) * (trackPositionInMetres[i].X - trackPositionInMetres[i - 1].X)) + ((trackPositionInMetres[i].Y - trackPositionInMetres[i - 1].Y) * (trackPositionInMetres[i].Y - trackPositionInMetres[i - 1].Y)));
                }

                geometry.Figures.Add(new PathFigure(new Point(trackPositionInMetres[0].X * this.ScaleX + this.XPixelOffset, trackPositionInMetres[0].Y * this.ScaleY + this.YPixelOffset), segments, true));
                // The indicator moves at 500 m/s along the track. Points (0,0), (300,0) and
                // (300,400) give 700 m, so one lap lasts 1.4 s and repeats forever.
                double speedMps = 500;
                double durationSeconds = trackLengthM / speedMps;
                this.AnimateLeft = new DoubleAnimationUsingPath() { Source = PathAnimationSource.X, RepeatBehavior = RepeatBehavior.Forever, Duration = new Duration(TimeSpan.FromSeconds(durationSeconds)), PathGeometry = geometry };
                this.AnimateTop = new DoubleAnimationUsingPath() { Source = PathAnimationSource.Y, RepeatBehavior = RepeatBehavior.Forever, Duration = new Duration(TimeSpan.FromSeconds(durationSeconds)), PathGeometry = geometry };

                // No stroke is set, so the track shows only through its fill. When it is not
                // filled, the fill is transparent and only the outline, if any, is visible.
                this.Track = new Polyline()
                {
                    FillRule = FillRule.EvenOdd,
                    StrokeLineJoin = PenLineJoin.Round,
                    Fill = isFilled ? new SolidColorBrush(colour) : new SolidColorBrush(Colors.Transparent)
                };

                for (int i = 0; i < trackPositionInMetres.Length; i++)
                {
                    this.Track.Points.Add(new Point(this.XPixelOffset + (trackPositionInMetres[i].X * this.ScaleX), this.YPixelOffset + (trackPositionInMetres[i].Y * this.ScaleY)));
                }

                // The polyline is laid out by hand at the element size because TrackGrid is
                // rendered straight to a bitmap rather than laid out by a window.
                this.Track.Measure(elementSize);
                this.Track.Arrange(new Rect(new Point(0, 0), elementSize));
                this.GetTrackContent();
            }

            /// <summary>
            /// Starts the animation of position indicator
            /// </summary>
            /// <param name="startAnimation">if should start animation</param>
            /// <param name="elementSize">the size of the element</param>
            /// <param name="positionColour">the position indicator colours</param>
            /// <param name="positionIndicatorImage">the image of the indicator</param>
            /// <param name="positionIndicatorImageSize">the size of the image to be shown</param>
            internal void StartStopAnimation(bool startAnimation, Size elementSize, Color positionColour, string positionIndicatorImage, Size positionIndicatorImageSize)
            {
                // Passing null to BeginAnimation stops both animations before the old indicator is
                // removed, so at most one indicator is on the canvas.
                if (this.Position != null)
                {
                    this.Position.BeginAnimation(Canvas.LeftProperty, null, HandoffBehavior.SnapshotAndReplace);
                    this.Position.BeginAnimation(Canvas.TopProperty, null, HandoffBehavior.SnapshotAndReplace);
                    this.TrackPositionCanvas.Children.Remove(this.Position);
                    this.Position = null;
                }

                if (startAnimation)
                {
                    this.Position = this.RenderPosition(elementSize, positionColour, positionIndicatorImage, positionIndicatorImageSize);

                    // The indicator is added only when GetTrack has built the path animations.
                    // Before any track exists, nothing is shown even if startAnimation is true.
                    if (this.Position != null && this.AnimateLeft != null && this.AnimateTop != null)
                    {
                        this.TrackPositionCanvas.Children.Add(this.Position);
                        this.Position.BeginAnimation(Canvas.LeftProperty, this.AnimateLeft, HandoffBehavior.SnapshotAndReplace);
                        this.Position.BeginAnimation(Canvas.TopProperty, this.AnimateTop, HandoffBehavior.SnapshotAndReplace);
                    }
                }
            }

            /// <summary>
            /// Renders the position on the track
            /// </summary>
            /// <param name="elementSize">the size of the elements</param>
            /// <param name="positionColour">the colour of the position indictor</param>
            /// <param name="positionIndicatorImage">the imag eof the indicator</param>
            /// <param name="positionIndicatorImageSize">the size of the image indicator</param>
            /// <returns>the position indicator</returns>
            private UIElement RenderPosition(Size elementSize, Color positionColour, string positionIndicatorImage, Size positionIndicatorImageSize)
            {
                FrameworkElement shape;
                double width;
                double height;

                // A non-empty path loads that image. Otherwise a filled ellipse in the indicator
                // colour is used. Both take their size from the supplied image size.
                if (!string.IsNullOrEmpty(positionIndicatorImage))
                {
                    width = positionIndicatorImageSize.Width;
                    height = positionIndicatorImageSize.Height;

                    shape = new System.Windows.Controls.Image()
                    {
                        Source = Element.GetImageSource(positionIndicatorImage, false)
                    };
                }
                else
                {
                    Brush brush = new SolidColorBrush(positionColour);

                    shape = new Ellipse()
                    {
                        Fill = brush
                    };

                    width = positionIndicatorImageSize.Width;
                    height = positionIndicatorImageSize.Height;
                }

                shape.Width = width;
                shape.Height = height;

                shape.VerticalAlignment = VerticalAlignment.Top;
                shape.HorizontalAlignment = HorizontalAlignment.Left;
                // The negative margin of half the size centres the indicator on the animated
                // point: a 20x20 marker gets margins of -10, -10.
                shape.Margin = new Thickness(-(width / 2), -(height / 2), 0, 0);

                return shape;
            }

            /// <summary>
            /// Gets the outline of the track
            /// </summary>
            /// <param name="elementSize">the size of the element</param>
            /// <param name="trackPositionInMetres">the position of the track in metres</param>
            /// <param name="isVisible">is it visible</param>
            /// <param name="colour">the colour of outline</param>
            /// <param name="width">the width of outine</param>
            internal void GetOutline(Size elementSize, Point[] trackPositionInMetres, bool isVisible, Color colour, int width)
            {
                if (isVisible)
                {
                    this.Outline = new Polyline()
                    {
                        FillRule = FillRule.EvenOdd,
                        StrokeLineJoin = PenLineJoin.Round,
                        Fill = new SolidColorBrush(Colors.Transparent),
                        Stroke = new SolidColorBrush(colour),
                        StrokeThickness = width + (width % 2)
                    };

                    for (int i = 0; i < trackPositionInMetres.Length; i++)
                    {
                        // Uses the same metre-to-pixel mapping as GetTrack, so the outline lies
                        // exactly on the track polygon.
                        this.Outline.Points.Add(new Point(this.XPixelOffset + (trackPositionInMetres[i].X * this.ScaleX), this.YPixelOffset + (trackPositionInMetres[i].Y * this.ScaleY)));
                    }

                    this.Outline.Measure(elementSize);
                    this.Outline.Arrange(new Rect(new Point(0, 0), elementSize));
                }
                else
                {
                    // A null outline is skipped by GetTrackContent, so hiding the outline removes
                    // it from the grid.
                    this.Outline = null;
                }

                this.GetTrackContent();
            }

            /// <summary>
            /// Sets the size of canvas and grid, based on overall element, once track is loaded
            /// </summary>
            /// <param name="size">the size of the element</param>
            internal void SetGridSize(Size size)
            {
                // The indicator canvas and the grid get the same size as the fitted element, so
                // animated positions and drawn layers share one coordinate space.
                this.TrackPositionCanvas.Width = size.Width;
                this.TrackPositionCanvas.Height = size.Height;
                this.TrackGrid.Width = size.Width;
                this.TrackGrid.Height = size.Height;
            }
            #endregion

            #region Private Methods
            /// <summary>
            /// Gets the content of the track
            /// </summary>
            private void GetTrackContent()
            {
                // The grid is rebuilt on the UI thread because its children are UI elements.
                // Dispatcher.Invoke blocks until this is done.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The grid is fully rebuilt on each call. Drawing order is outline, then
                    // track, then splits, so split markers sit on top.
                    this.TrackGrid.Children.Clear();

                    if (this.Outline != null)
                    {
                        this.TrackGrid.Children.Add(this.Outline);
                    }

                    if (this.Track != null)
                    {
                        this.TrackGrid.Children.Add(this.Track);
                    }

                    foreach (UIElement split in this.Splits)
                    {
                        this.TrackGrid.Children.Add(split);
                    }
                }));
            }

            /// <summary>
            /// Gets the scale of the track
            /// </summary>
            /// <param name="elementSize">the size of the element</param>
            /// <param name="trackSizeInMetres">the track size in metres</param>
            /// <param name="adjustedTrackSizeInMetres">the adjusted track size in metres</param>
            private void GetScale(Size elementSize, Point trackSizeInMetres, Point adjustedTrackSizeInMetres)
            {
                // Centres the real track inside the margin. For an element of 480x261, a track of
                // 800x400 and an adjusted size of 880x480: X offset = (480 − 480×800/880)/2 ≈ 21.8
                // and Y offset = (261 − 261×400/480)/2 = 21.75.
                this.XPixelOffset = (elementSize.Width * trackSizeInMetres.X) / adjustedTrackSizeInMetres.X;
                this.YPixelOffset = (elementSize.Height * trackSizeInMetres.Y) / adjustedTrackSizeInMetres.Y;

                this.XPixelOffset = (elementSize.Width - this.XPixelOffset) / 2;
                this.YPixelOffset = (elementSize.Height - this.YPixelOffset) / 2;

                // Pixels per metre: 480/880 ≈ 0.545 and 261/480 ≈ 0.544 in the example. The aspect
                // snapping in GetElementSize keeps the two nearly equal.
                this.ScaleX = elementSize.Width / adjustedTrackSizeInMetres.X;
                this.ScaleY = elementSize.Height / adjustedTrackSizeInMetres.Y;

                // A scale that compares equal to zero within 1e-11 is replaced by 0.00001, so the
                // scales used afterwards are never exactly zero.
                if (Maths.Compare(this.ScaleX, 0, 0.00000000001) == ValueIs.Equal)
                {
                    this.ScaleX = 0.00001;
                }

                if (Maths.Compare(this.ScaleY, 0, 0.00000000001) == ValueIs.Equal)
                {
                    this.ScaleY = 0.00001;
                }
            }

            /// <summary>
            /// Gets the splits of the track
            /// </summary>
            /// <param name="elementSize">the size of the element</param>
            /// <param name="split">the split</param>
            /// <param name="gatewidthMetres">the gat width in metres</param>
            /// <param name="scaleX">the scale in X</param>
            /// <param name="scaleY">the scale in Y</param>
            /// <param name="xPixelOffset">the offset in X</param>
            /// <param name="yPixelOffset">the offset in Y</param>
            /// <param name="adjustedTrackSizeInMetres">the adjusted track size in metres</param>
            /// <returns>the rendered split as UI element</returns>
            private UIElement RenderSplit(Size elementSize, SplitPoint split, double gatewidthMetres, double scaleX, double scaleY, double xPixelOffset, double yPixelOffset, Point adjustedTrackSizeInMetres)
            {
                Brush brush = Brushes.Transparent;

                // Start and in-out gates are lime, finish and out-in gates are red, and split-time
                // gates are blue. Any other type produces no marker.
                switch (split.Type)
                {
                    case SplitType.Start:
                    case SplitType.InOut:
                        brush = Brushes.Lime;
                        break;

                    case SplitType.Finish:
                    case SplitType.OutIn:
                        brush = Brushes.Red;
                        break;

                    case SplitType.SplitTime:
                        brush = Brushes.Blue;
                        break;

                    default:
                        return null;
                }

                // X coordinate                
                double x = Math.Abs(((double)BasePoint.Longitude - (double)split.LongitudeMinutes) * BasePoint.Ratio * 1853.0);
                // Uses the same BasePoint formula as the track's X coordinate, so a marker sits on
                // the matching track point.
                x = xPixelOffset + (x * scaleX);

                // Y coordinate                    
                double y = Math.Abs(((double)BasePoint.Latitude - (double)split.LatitudeMinutes) * 1853.0);
                // The split latitude is not negated here. The absolute difference from the base
                // latitude equals the track's Y distance for the same position.
                y = yPixelOffset + (y * scaleY);

                // The marker's diameter is the gate width scaled to pixels, with a minimum of 12
                // pixels. A 10 m gate at scale 0.545 gives 5.45, which becomes 12.
                Ellipse ellipse = new Ellipse()
                {
                    Fill = brush,
                    Height = gatewidthMetres * scaleY,
                    Width = gatewidthMetres * scaleX
                };

                if (ellipse.Height < 12)
                {
                    ellipse.Height = 12;
                }

                if (ellipse.Width < 12)
                {
                    ellipse.Width = 12;
                }

                ellipse.HorizontalAlignment = HorizontalAlignment.Left;
                ellipse.VerticalAlignment = VerticalAlignment.Top;
                // The top-left margin centres the ellipse on (x, y) inside a grid whose children
                // align top-left.
                ellipse.Margin = new Thickness(x - (ellipse.Width / 2), y - (ellipse.Height / 2), 0, 0);

                ellipse.Measure(new Size(elementSize.Width, elementSize.Height));
                ellipse.Arrange(new Rect(0, 0, elementSize.Width, elementSize.Height));

                return ellipse;
            }
            #endregion Private Methods

            #region Private Static Methods

            /// <summary>
            /// Downsamples the track position in metres
            /// </summary>
            /// <param name="trackPositionInMetres">the position of the track in metres</param>
            /// <param name="maxCount">the maximum count</param>
            /// <param name="maximumTolerance">the maximum tolerenace</param>
            /// <returns>the downsampled metres as an array</returns>
            internal static Point[] DownSampleTrackPositionInMetres(Point[] trackPositionInMetres, int maxCount, double maximumTolerance)
            {
                // Returns the input array itself when it already has maxCount points or fewer; no
                // copy is made.
                if (trackPositionInMetres.Length <= maxCount)
                {
                    return trackPositionInMetres;
                }

                List<Point> listOut = null;
                int lastCount = trackPositionInMetres.Length;
                // Starts from a small tolerance. RunDownsample doubles it until the result fits
                // and hands back the tolerance that worked.
                double tolerance = 0.001;
                double lowerTolerance = 0;
                double lastTolerance = tolerance;

                do
                {
                    lastTolerance = tolerance;

                    if (listOut != null)
                    {
                        lastCount = listOut.Count;
                    }

                    listOut = SelectedTrack.RunDownsample(trackPositionInMetres, maxCount, maximumTolerance, ref tolerance);

                    // When the returned tolerance did not shrink, the tolerance tried before
                    // becomes the lower bound. The next try is the midpoint. For example, 0.001
                    // grows to 0.016, giving a lower bound of 0.001 and a next try of 0.0085.
                    if (Maths.Compare(tolerance, lastTolerance, 1e-11) != ValueIs.Less)
                    {
                        lowerTolerance = lastTolerance;
                    }

                    tolerance = ((tolerance - lowerTolerance) / 2) + lowerTolerance;
                }
                while (listOut.Count != lastCount);

                // Appends the last input point when it is missing, so the simplified track ends
                // where the original did.
                if (listOut[listOut.Count - 1].X != trackPositionInMetres[trackPositionInMetres.Length - 1].X || listOut[listOut.Count - 1].Y != trackPositionInMetres[trackPositionInMetres.Length - 1].Y)
                {
                    listOut.Add(trackPositionInMetres[trackPositionInMetres.Length - 1]);
                }

                return listOut.ToArray();
            }

            /// <summary>
            /// Runs downsampling for the track
            /// </summary>
            /// <param name="data">the data</param>
            /// <param name="maxCount">the maximum count</param>
            /// <param name="maxTolerance">the maximum acceptable tolerance</param>
            /// <param name="tolerance">the tolerance</param>
            /// <returns>the list of points using down sampling</returns>
            private static List<Point> RunDownsample(Point[] data, int maxCount, double maxTolerance, ref double tolerance)
            {
                int count = data.Length;
                double maxError = 0;
                int i, curr, prev;
                Point currentPoint, startPoint, point;
                List<Point> acceptedPoints = new List<Point>();

                // Each pass restarts from the first point. Passes repeat with a doubled tolerance
                // until the accepted count is at most maxCount.
                while (count > maxCount)
                {
                    prev = 0;
                    i = 2;
                    acceptedPoints.Clear();
                    startPoint = data[prev];
                    acceptedPoints.Add(startPoint);

                    for (; i < data.Length; i++)
                    {
                        point = data[i];
                        double chordLength, chordDy;
                        double chordDx = point.X - startPoint.X;
                        chordDy = point.Y - startPoint.Y;

                        // Only every tenth intermediate point, counting back from i − 1 towards
                        // the current start, is checked against the chord.
                        for (curr = i - 1; curr > prev; curr -= 10)
                        {
                            currentPoint = data[curr];
                            double pointDx, pointDy;
                            pointDx = currentPoint.X - startPoint.X;
                            pointDy = currentPoint.Y - startPoint.Y;

                            // The error is the perpendicular distance from the chord: |cross
                            // product| / chord length. Start (0,0), end (10,0) and point (5,0.2)
                            // give 2/10 = 0.2. When the start and end coincide the result is NaN,
                            // which fails the comparison.
                            double crossProductZElement = (chordDx * pointDy) - (chordDy * pointDx);
                            double doubleArea = Math.Sqrt(crossProductZElement * crossProductZElement);
                            chordLength = Math.Sqrt((chordDx * chordDx) + (chordDy * chordDy));
                            double error = doubleArea / chordLength;

                            if (error > tolerance)
                            {
                                // The point just before i becomes a kept vertex and the new chord
                                // start, so no checked point lies farther than the tolerance from
                                // its chord.
                                acceptedPoints.Add(data[i - 1]);
                                prev = i - 1;
                                startPoint = data[prev];
                            }
                            else if (error > maxError)
                            {
                                maxError = error;
                            }
                        }
                    }

                    count = acceptedPoints.Count;

                    if (count <= maxCount)
                    {
                        // A fitting result with fewer than two points gets the last input point
                        // added, so the caller always has a start and an end.
                        if (acceptedPoints.Count < 2)
                        {
                            acceptedPoints.Add(data[data.Length - 1]);
                        }
                    }
                    else
                    {
                        // Doubling the tolerance allows larger deviations on the next pass, so
                        // fewer points are kept.
                        tolerance *= 2;
                    }
                }

                return acceptedPoints;
            }
            #endregion
        }
        #endregion Public Class SelectedTrack
    }
    #endregion Public Class TrackElement
}
