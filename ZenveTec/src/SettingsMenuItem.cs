/*
 * Code-behind for the main menu's items and their sub-menu panels. Each top-level item toggles its
 * own entry in the shared ViewProperties active button. The software options panel drives the UI
 * language through a localization manager: SetInitialLanguage fills the list of seven cultures and
 * restores the saved one, and later changes are written back to user settings. The file also holds
 * a converter from product type to its icon, plus helpers that measure the main window's monitor
 * work area in device-independent units and centre a window within that size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Racelogic.WPF.Utilities;
using ZenveTec.Settings;

namespace ZenveTec
{
    public partial class SettingsMenuItem : MenuItem
    {
        #region Constructor

        public SettingsMenuItem() { InitializeComponent(); }

        #endregion Constructor

        /// <summary>
        /// Makes Settings the active button, so the main menu shows its sub-menu; a second click
        /// clears it.
        /// </summary>
        private void root_Click(object sender, RoutedEventArgs e)
        {
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).ToggleActiveButton(ActiveButtonType.Settings);
        }
    }

    public partial class SettingsSubMenuItem : UserControl
    {

        #region Constructor
        public SettingsSubMenuItem()
        {
            InitializeComponent();
        }

        #endregion Constructor
    }

    public partial class ShapeMenuItem : MenuItem
    {
        #region Constructor
        public ShapeMenuItem() { InitializeComponent(); }
        #endregion Constructor

        /// <summary>
        /// Makes Shape the active button, so the main menu shows its sub-menu; a second click
        /// clears it.
        /// </summary>
        private void root_Click(object sender, RoutedEventArgs e)
        {
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).ToggleActiveButton(ActiveButtonType.Shape);
        }

    }

    public partial class ShapeSubMenuItem : UserControl
    {
        #region Constructor
        public ShapeSubMenuItem() { InitializeComponent(); }
        #endregion Constructor
    }

    public partial class SoftwareOptionsMenuItem : MenuItem
    {
        #region Constructor

        public SoftwareOptionsMenuItem()
        {
            InitializeComponent();
        }

        #endregion Constructor

        /// <summary>
        /// Makes SoftwareOptions the active button, so the main menu shows its sub-menu; a second click
        /// clears it.
        /// </summary>
        private void root_Click(object sender, RoutedEventArgs e)
        {
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).ToggleActiveButton(ActiveButtonType.SoftwareOptions);
        }
    }

    public partial class SoftwareOptionsSubMenuItem : UserControl
    {
        /// <summary>
        /// Read once from application resources when the control is constructed, so the resource
        /// must exist by then.
        /// </summary>
        private UserSettings Settings { get; } = (UserSettings)Application.Current.Resources["UserSettings"];

        public SoftwareOptionsSubMenuItem()
        {
            InitializeComponent();
            LanguageComboBox.SelectionChanged += Language_SelectionChanged;
        }

        /// <summary>
        /// Compares the manager's current culture, not the event arguments, with the saved
        /// language. Only a non-null, different culture is saved, the menu closed by setting the
        /// active button to None, and logging told of the change. Restoring the culture that is
        /// already saved therefore writes nothing.
        /// </summary>
        private void Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LocalizationManager.CurrentCulture != null && Settings.Language != LocalizationManager.CurrentCulture)
            {
                Settings.Language = LocalizationManager.CurrentCulture;
                Settings.Save();
                ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveButton = ActiveButtonType.None;
                ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Logging.LanguageChanged();
            }
        }

        // The manager is a resource of the language panel, so the generated code has no field for it.
        private LocalizationManager LocalizationManager => (LocalizationManager)LanguageComboBox.FindResource(nameof(LocalizationManager));

        /// <summary>
        /// Offers seven cultures by two-letter name; a saved language becomes current, otherwise
        /// the manager keeps its culture. Each call replaces the list, so repeated calls are
        /// harmless.
        /// </summary>
        internal void SetInitialLanguage()
        {
            LocalizationManager.AvailableCultures = new List<System.Globalization.CultureInfo> { new System.Globalization.CultureInfo("en"),
                                                                                                new System.Globalization.CultureInfo("zh"),
                                                                                                new System.Globalization.CultureInfo("fr"),
                                                                                                new System.Globalization.CultureInfo("de"),
                                                                                                new System.Globalization.CultureInfo("it"),
                                                                                                new System.Globalization.CultureInfo("ja"),
                                                                                                new System.Globalization.CultureInfo("ko")};
            LocalizationManager.CurrentCulture = Settings.Language != null ? Settings.Language : LocalizationManager.CurrentCulture;
        }

        /// <summary>
        /// Sends ProductChangeRequestMessage through the default messenger for whichever recipient
        /// is registered to handle it.
        /// </summary>
        private async void selectProductMenuItem_Click(object sender, RoutedEventArgs e)
        {
          CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Send(CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default, ZenveTec.Messages.ProductChangeRequestMessage.Create());
        }

        /// <summary>
        /// Centres within the size from GetWorkArea: a 1280x720 area and an 800x600 window give
        /// Left 240 and Top 60.
        /// </summary>
        void CentreWindow(Window windowToMove)
        {
            var (width, height) = GetWorkArea();
            windowToMove.Left = (width - windowToMove.Width) / 2;
            windowToMove.Top = (height - windowToMove.Height) / 2;
        }

        (int width, int height) GetWorkArea()
        {
            // Takes the monitor showing the main window; its working area comes in device pixels.
            var monitor = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle);

            var source = PresentationSource.FromVisual(Application.Current.MainWindow);

            // TransformFromDevice.M11 converts device pixels to device-independent units; at 150%
            // scaling it is about 0.667, so a 1920-pixel-wide area becomes 1280. Without a
            // composition target the factor stays 1.
            var dpiScaleFactor = 1.0;
            if (source != null && source.CompositionTarget != null)
            {
                dpiScaleFactor = source.CompositionTarget.TransformFromDevice.M11;
            }

            var workArea = monitor.WorkingArea;

            // Math.Floor drops any fraction before the cast to int.
            var width = (int)Math.Floor(workArea.Width * dpiScaleFactor);

            var height = (int)Math.Floor(workArea.Height * dpiScaleFactor);

            return (width, height);
        }
    }

    /// <summary>
    /// Maps HD2 and HD1 to their packed images; any other product type, or a value that is not a
    /// ProductType, gives null.
    /// </summary>
    class ProductSelectionIconConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ProductType productType)
            {
                switch (productType)
                {
                    case ProductType.HD2:
                        return (BitmapFrame.Create(new Uri("pack://application:,,,/VBOXVideo;component/Images/HD2.png")));
                    case ProductType.HD1:
                        return (BitmapFrame.Create(new Uri("pack://application:,,,/VBOXVideo;component/Images/HD1.png")));
                }
            }

            return null;
        }

        /// <summary>
        /// Throws, so only one-way bindings can use this converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public partial class TextMenuItem : MenuItem
    {
        #region Constructor

        public TextMenuItem() { InitializeComponent(); }

        #endregion Constructor
    }
}
