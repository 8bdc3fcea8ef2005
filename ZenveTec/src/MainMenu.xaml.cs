/*
 * Drives the main menu's highlighted button, active library element and sub-menu area from the
 * shared ViewProperties resource. The constructor subscribes to its PropertyChanged, and each
 * ActiveButton change tells the outgoing sub-menu to stop listening, then sets ActiveMenu,
 * ActiveElement and a new or cached SubMenuControl for that button. The SubMenuControl setter
 * stops WiFi scanning when leaving the preview sub-menu and starts it when entering. After each
 * change, an active element whose AllElements list is null fetches it on a background task.
 * Changes to the three properties are raised through PropertyChanged for the XAML bindings.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Racelogic.Utilities;
using ZenveTec.Comms;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    public partial class MainMenu : INotifyPropertyChanged
    {
        #region Data Members

        /// <summary>
        /// Read from the application resources when the menu is constructed, so "WifiPreview" must
        /// already be registered; only the SubMenuControl setter starts and stops its scanning.
        /// </summary>
        private WiFi _wifi = (WiFi)Application.Current.Resources["WifiPreview"];
        private LibraryElement activeElement;
        private MenuItem activeMenu;
        private UserControl subMenuControl;

        #endregion Data Members

        #region Properties

        /// <summary>
        /// A fixed value with no change notice, so elements bound to it stay collapsed.
        /// </summary>
        public Visibility GraphElementVisibility => Visibility.Collapsed;

        /// <summary>
        /// Built the first time Preview is chosen and reused afterwards, so it keeps its state
        /// between visits.
        /// </summary>
        private PreviewSubMenuItem PreviewSubMenu { get; set; }
        /// <summary>
        /// One instance made with the menu and reused for every SoftwareOptions selection, so
        /// SetInitialLanguage can reach it before it is ever shown.
        /// </summary>
        private SoftwareOptionsSubMenuItem SoftwareOptions {get;} = new SoftwareOptionsSubMenuItem();

        /// <summary>
        /// Gets or sets the active element
        /// </summary>
        public LibraryElement ActiveElement
        {
            get => activeElement;
            // Notifies only when the reference differs, so choosing the same library element again
            // raises nothing.
            private set
            {
                if (value != activeElement)
                {
                    activeElement = value;
                    OnNotify("ActiveElement");
                }
            }
        }

        /// <summary>
        /// Gets or sets the active menu
        /// </summary>
        public MenuItem ActiveMenu
        {
            get => activeMenu;
            // Unlike the other setters this notifies even when the value is unchanged.
            private set
            {
                activeMenu = value;
                OnNotify("ActiveMenu");
            }
        }

        /// <summary>
        /// Gets or sets the subMenuControl which is the additional control shown below the menu item.
        /// </summary>
        public UserControl SubMenuControl
        {
            get => subMenuControl;
            set
            {
                // A reference comparison: reassigning the cached PreviewSubMenu is a no-op and
                // leaves WiFi alone, while a freshly built sub-menu always counts as a change.
                if (value != subMenuControl)
                {
                    if (subMenuControl is PreviewSubMenuItem)
                    {
                        // We only want to use WiFi when the preview menu is visible.
                        // Stop WiFi as we're leaving the preview menu.
                        _wifi.StopScanning();
                    }

                    // Stopping comes before starting, and with the reference check above, scanning
                    // runs only while the preview sub-menu is the one shown.
                    if (value is PreviewSubMenuItem)
                    {
                        _wifi.StartScanning();
                    }

                    subMenuControl = value;
                    OnNotify("SubMenuControl");
                }
            }
        }
        #endregion Properties

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Constructor

        /// <summary>
        /// From here on every ViewProperties change runs MainMenuPropertyChanged.
        /// </summary>
        public MainMenu()
        {
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).PropertyChanged += MainMenuPropertyChanged;
            InitializeComponent();
        }
        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Forwards to the SoftwareOptions instance, which exists from construction, so this works
        /// before the options sub-menu is opened.
        /// </summary>
        internal void SetInitialLanguage()
        {
            SoftwareOptions.SetInitialLanguage();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Called when menu properties have been changed, for example when any of the buttons have been pressed.
        /// Shows the appropriate sub menu, which host the available selection controls for the element
        /// </summary>
        private void MainMenuPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ActiveButton changes rebuild the menu state; other property names go straight
            // to the element check below.
            if (string.Equals(e.PropertyName, "ActiveButton"))
            {
                // Runs before the switch replaces SubMenuControl, so it is the outgoing control
                // that stops listening.
                if (SubMenuControl is IListenForLibraryPropertyChanged)
                {
                    (SubMenuControl as IListenForLibraryPropertyChanged).StopListeningForLibraryPropertyChanged();
                }

                var viewProperties = (ViewProperties)Application.Current.Resources["ViewProperties"];
                // Element buttons get a fresh sub-menu bound to the element taken from the shared
                // "Library" resource; Help and Settings build a new control each time, while
                // Preview and SoftwareOptions reuse one instance.
                switch (viewProperties.ActiveButton)
                {
                    case ActiveButtonType.Bar:
                        ActiveMenu = barMenuItem;
                        ActiveElement = ((SavedLibrary)Application.Current.Resources["Library"]).MultiBar;
                        SubMenuControl = new ElementMenuItem { DataContext = ActiveElement };
                        break;
                    case ActiveButtonType.Carousel:
                        ActiveMenu = carouselMenuItem;
                        ActiveElement = ((SavedLibrary)Application.Current.Resources["Library"]).Carousel;
                        SubMenuControl = new ElementMenuItem { DataContext = ActiveElement };
                        break;
                    case ActiveButtonType.ColourBlock:
                        ActiveMenu = colourBlockMenuItem;
                        ActiveElement = ((SavedLibrary)Application.Current.Resources["Library"]).ColourBlock;
                        SubMenuControl = new ElementMenuItem { DataContext = ActiveElement };
                        break;
                    // The File button works on the library's Scene and uses FileSubMenuItem
                    // instead of ElementMenuItem.
                    case ActiveButtonType.File:
                        ActiveMenu = fileMenuItem;
                        ActiveElement = ((SavedLibrary)Application.Current.Resources["Library"]).Scene;
                        SubMenuControl = new FileSubMenuItem { DataContext = ActiveElement };
                        break;
                    case ActiveButtonType.Gauge:
                        ActiveMenu = gaugeMenuItem;
                        ActiveElement = ((SavedLibrary)Application.Current.Resources["Library"]).Gauge;
                        SubMenuControl = new ElementMenuItem { DataContext = ActiveElement };
                        break;
                    // The GBall button maps to the library's GPlot element.
                    case ActiveButtonType.GBall:
                        ActiveMenu = gBallMenuItem;
                        ActiveElement = ((SavedLibrary)Application.Current.Resources["Library"]).GPlot;
                        SubMenuControl = new ElementMenuItem { DataContext = ActiveElement };
                        break;
                    case ActiveButtonType.Group:
                        ActiveMenu = groupMenuItem;
                        ActiveElement = ((SavedLibrary)Application.Current.Resources["Library"]).Group;
                        SubMenuControl = new ElementMenuItem { DataContext = ActiveElement };
                        break;
                    case ActiveButtonType.Help:
                        // ActiveElement is cleared, so the background fetch below is skipped for
                        // this button.
                        ActiveElement = null;
                        ActiveMenu = helpMenuItem;
                        SubMenuControl = new HelpSubMenuItem();
                        break;
                    case ActiveButtonType.Image:
                        ActiveMenu = imageMenuItem;
                        ActiveElement = ((SavedLibrary)Application.Current.Resources["Library"]).Image;
                        SubMenuControl = new ElementMenuItem { DataContext = ActiveElement };
                        break;
                    // ActiveMenu is left unchanged here, and in the None and default cases, so it
                    // still holds the previously chosen menu item; only the element and sub-menu
                    // are cleared.
                    case ActiveButtonType.LapTiming:
                        SubMenuControl = null;
                        ActiveElement = null;
                        break;
                    case ActiveButtonType.None:
                        ActiveElement = null;
                        SubMenuControl = null;
                        break;
                    // For example, pressing Preview while Bar is active: the Bar sub-menu stops
                    // listening if it implements the interface, ActiveMenu becomes
                    // previewMenuItem, ActiveElement becomes null, PreviewSubMenu is built if
                    // needed, and assigning it starts WiFi scanning.
                    case ActiveButtonType.Preview:
                        ActiveMenu = previewMenuItem;
                        ActiveElement = null;
                        if (PreviewSubMenu == null)
                        {
                            // This is expensive. So only do it once
                            PreviewSubMenu = new PreviewSubMenuItem();
                        }

                        SubMenuControl = PreviewSubMenu;
                        break;
                    case ActiveButtonType.Range:
                        ActiveMenu = rangeMenuItem;
                        ActiveElement = ((SavedLibrary)Application.Current.Resources["Library"]).DisplayRange;
                        SubMenuControl = new ElementMenuItem { DataContext = ActiveElement };
                        break;
                    // Shape uses its own ShapeSubMenuItem rather than the generic ElementMenuItem.
                    case ActiveButtonType.Shape:
                        ActiveMenu = shapeMenuItem;
                        ActiveElement = ((SavedLibrary)Application.Current.Resources["Library"]).Shape;
                        SubMenuControl = new ShapeSubMenuItem { DataContext = ActiveElement };
                        break;
                    case ActiveButtonType.SoftwareOptions:
                        ActiveElement = null;
                        ActiveMenu = softwareOptionsMenuItem;
                        SubMenuControl = SoftwareOptions;
                        break;
                    case ActiveButtonType.Settings:
                        ActiveElement = null;
                        ActiveMenu = settingsMenuItem;
                        SubMenuControl = new SettingsSubMenuItem();
                        break;
                    default:
                        ActiveElement = null;
                        SubMenuControl = null;
                        break;
                }
            }

            // Checked on every ViewProperties change, not only ActiveButton, so while AllElements
            // stays null each change starts another fetch.
            if (ActiveElement != null)
            {
                if (ActiveElement.AllElements == null)
                {
                    // Runs on a thread-pool task that is not awaited, so the handler returns at
                    // once; the lambda reads ActiveElement when the task runs, not when it is
                    // queued.
                    Task.Factory.StartNew(() => ActiveElement.GetAvailableElements());
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given name; with no subscribers nothing happens.
        /// </summary>
        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        #endregion Private Methods
    }
}
