/*
 * Application object and process-wide services. The constructor runs startup in a fixed order. It
 * registers encodings, hooks exception handlers and sets up logging and culture. It then loads
 * permissions, builds App.xaml resources, registers messenger handlers, merges dictionaries,
 * applies the theme and cleans temp folders. Last, it picks the first main-window control from the
 * command line. Code that reads the "UserSettings" resource must run after InitializeComponent.
 * Messenger handlers answer other components' requests for function registration, host type and
 * signal limits. Each process keeps its own temp folder named by its process ID.
 */
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Licensing;
using Racelogic.Permissions;
using Racelogic.Utilities;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;
using VBoxVideo.Can.Messages;
using VBoxVideo.Shared;
using VBoxVideo.Shared.Messages;
using ZenveTec.Settings;
using ZenveTec.Themes;
using ProductType = ZenveTec.Settings.ProductType;

namespace ZenveTec
{
    using System.Text;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : INotifyPropertyChanged
    {
        /// <summary>
        /// Signal cap reported through RequestMaximumSignalCountsMessage when VBV_MaxChannels is
        /// not registered.
        /// </summary>
        internal const int MaximumCanSignals = 80;

        private readonly static string TempFolderRoot = Path.Combine(Path.GetTempPath(), "VBoxVideo");

        /// <summary>
        /// A per-process subfolder, e.g. "&lt;temp&gt;\VBoxVideo\1234". It lets instances run side
        /// by side, and lets CleanupOrphanedTempFolders tell live folders from dead ones.
        /// </summary>
        public readonly static string TempFolder = Path.Combine(TempFolderRoot, Process.GetCurrentProcess().Id.ToString());

        private MainWindowControl controlToShow;

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public MainWindowControl ControlToShow
        {
            get => this.controlToShow;

            set
            {
                // Raises PropertyChanged only when the control actually changes.
                if (this.controlToShow != value)
                {
                    this.controlToShow = value;
                    RaisePropertyChanged();
                }
            }
        }

        public string CommandLineFile { get; private set; }

        public bool ShowProductSelectionOnStartup
        {
            get
            {
                // Reads straight from the "UserSettings" resource, so it cannot be used before
                // InitializeComponent has created that resource.
                return ((UserSettings)Application.Current.Resources["UserSettings"]).ShowProductSelectionOnStartup;
            }

            set
            {
                // The setter saves settings immediately, so the new value persists even if the app
                // later crashes.
                if (value != this.ShowProductSelectionOnStartup)
                {
                    ((UserSettings)Application.Current.Resources["UserSettings"]).ShowProductSelectionOnStartup = value;
                    ((UserSettings)Application.Current.Resources["UserSettings"]).Save();
                    RaisePropertyChanged();
                }
            }
        }
        
        public bool AllowProductChange => true;

        public App()
        {
            // Makes legacy code-page encodings available; only a few encodings are built into .NET
            // Core without this provider.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            
            // Hooked before the rest of startup so failures later in this constructor still get
            // logged.
            System.AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledException;
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;

            RLLogger logger = RLLogger.GetLogger();
            logger.AddProvider(new ExceptionSerialization());
            logger.Initialize(Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location), true);
            logger.LogUnhandledExceptions();

            // Load the culture based on Windows user language settings, rather than using the culture of the .NET runtime
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            // Ensure that bindings that do not specify a culture use the WPF thread culture to resolve the Culture to find the appropriate language
            // This is obsolete in .Net Core - see https://github.com/dotnet/wpf/issues/691
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentCulture.IetfLanguageTag)));

            // The function IDs read here feed RegisteredFunctions, which the registration and
            // signal-count handlers query later.
            PermissionsFile.LoadCustomerFile(out int[] functions);
            RegisteredFunctions.SetSupportedFunctions(functions);

            UserSettings.PreInitialize();
            // App.xaml's resources, which the code below reads (the generated Main's own call then
            // does nothing).
            InitializeComponent();
            // The handlers get the recipient as a parameter instead of capturing this, so the
            // messenger's weak reference is the only link it keeps to the App.
            WeakReferenceMessenger.Default.Register<App, RegisteredFunctionCheckRequestMessage>(this, (app, message) => app.HandleMessage(message));
            WeakReferenceMessenger.Default.Register<App, RequestHostApplicationTypeMessage>(this, (app, message) => app.OnHostApplicationTypeRequested(message));
            WeakReferenceMessenger.Default.Register<App, RequestMaximumSignalCountsMessage>(this, (app, message) => app.HandleMessage(message));
            
            // Dictionaries are merged in this order; for duplicate keys, a later merged dictionary
            // wins.
            System.Windows.ResourceDictionary converterDictionary = new ResourceDictionary() { Source = new Uri(@"Converters\ConvertersDictionary.xaml", UriKind.Relative) };
            Application.Current.Resources.MergedDictionaries.Add(converterDictionary);

            System.Windows.ResourceDictionary resourceDictionary = new ResourceDictionary() { Source = new Uri(@"ResourcesDictionary.xaml", UriKind.Relative) };
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);

            System.Windows.ResourceDictionary stylesAndTemplatesDictionary = new ResourceDictionary() { Source = new Uri(@"StylesAndTemplatesDictionary.xaml", UriKind.Relative) };
            Application.Current.Resources.MergedDictionaries.Add(stylesAndTemplatesDictionary);

            // Logs the startup with the title and the "V<major>.<minor> b<build>" string built by
            // About's helpers.
            SoftwareUsageLogger.Instance.Log(About.GetProductInfo(Assembly.GetExecutingAssembly()), "Startup", About.GetVersion(Assembly.GetExecutingAssembly()));

            ThemeManager.ApplyTheme((Application.Current.Resources["UserSettings"] as UserSettings).AppTheme);

            // clean up temporary folder created by an old instance that has now finished
            this.DeleteTemporaryFolder();
            // First removes this process's own folder, which can be left over from an earlier
            // process with the same ID. Then it removes folders of processes that are no longer
            // running.
            CleanupOrphanedTempFolders();

            ProductType productType = default;
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            // Element 0 is the executable path, so this accepts exactly one argument, and only if
            // it names an existing file.
            if ((commandLineArgs.Length == 2) && File.Exists(commandLineArgs[1]))
            {
                ProductType type = FileRoutines.GetProductTypeFromSceneName(commandLineArgs[1]);
                // Product types other than HD1 and HD2 leave CommandLineFile unset and productType
                // at its default, so startup takes the else branch.
                if (type == ProductType.HD2)
                {
                    CommandLineFile = commandLineArgs[1];
                    productType = ProductType.HD2;
                }

                if (type == ProductType.HD1)
                {
                    CommandLineFile = commandLineArgs[1];
                    productType = ProductType.HD1;
                }
            }

            if (!string.IsNullOrWhiteSpace(this.CommandLineFile))
            {
                // If the file's product differs from the stored one, the selection screen is
                // re-enabled and saved for later starts. This run still opens the default control
                // with the file's product selected.
                if (productType != UserSettings.SelectedProduct)
                {
                    this.ShowProductSelectionOnStartup = true;
                }

                this.ControlToShow = MainWindowControl.Default;
                UserSettings.SelectedProduct = productType;
            }
            else
            {
                // With no usable file argument, the saved preference decides between the product
                // selection screen and the default control.
                this.ControlToShow = this.ShowProductSelectionOnStartup ? MainWindowControl.ProductSelection : MainWindowControl.Default;
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Skips saving when there is no current application or no UserSettings resource.
            if (Application.Current?.Resources["UserSettings"] is UserSettings settings)
            {
                settings.Save();
            }

            base.OnExit(e);
        }
        
        private void OnHostApplicationTypeRequested(RequestHostApplicationTypeMessage message)
        {
            // Always answers HD2, whatever product is selected.
            message.Reply(HostApplicationType.HD2);
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the App, so its timing is not tied to
        /// application exit.
        /// </summary>
        ~App()
        {
            // Allow theme manager to cleanup its resources
            ThemeManager.Cleanup();

            // clean up temporary folder
            this.DeleteTemporaryFolder();
        }

        private void DeleteTemporaryFolder()
        {
            if (Directory.Exists(App.TempFolder))
            {
                try
                {
                    // Deletes recursively; any failure, such as a file still in use, is swallowed
                    // and leaves the folder for the orphan cleanup on a later run.
                    Directory.Delete(App.TempFolder, true);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Delete temporary folders left behind by crashed instances.
        /// </summary>
        private static void CleanupOrphanedTempFolders()
        {
            if (!Directory.Exists(TempFolderRoot))
            {
                return;
            }

            foreach (var dir in Directory.GetDirectories(TempFolderRoot))
            {
                // A numeric name is taken as a process ID, e.g. "1234".
                if (int.TryParse(Path.GetFileName(dir), out int pid))
                {
                    try
                    {
                        // GetProcessById throws ArgumentException when no process has that ID; a
                        // running process keeps its folder.
                        _ = Process.GetProcessById(pid);
                    }
                    catch (ArgumentException)
                    {
                        // Process no longer exists → orphaned
                        try { Directory.Delete(dir, true); } catch { }
                    }
                }
                else
                {
                    // Not a PID-based folder (legacy layout), clean up too
                    try { Directory.Delete(dir, true); } catch { }
                }
            }
        }

        private void HandleMessage(RegisteredFunctionCheckRequestMessage message)
        {
            bool isRegistered;

            // Special case - a registered VBOX Video is required to use the Stop Watch DLC.
            if (message.Function == RegisteredFunction.VBVHD_StopWatch)
            {
                // The StopWatch function counts as registered only when HD2 is selected and the
                // function is also registered.
                isRegistered = (UserSettings.SelectedProduct == ProductType.HD2) && RegisteredFunctions.IsRegistered(message.Function);
            }
            else
            {
                isRegistered = RegisteredFunctions.IsRegistered(message.Function);
            }

            message.Reply(isRegistered);
        }

        private void HandleMessage(RequestMaximumSignalCountsMessage message)
        {
            bool HasCanSignalLimit()
            {
                return !RegisteredFunctions.IsRegistered(RegisteredFunction.VBV_MaxChannels);
            }

            // The first tuple item is true, meaning a limit applies, only when VBV_MaxChannels is
            // not registered; the cap passed is MaximumCanSignals.
            message.Reply((HasCanSignalLimit(), false, App.MaximumCanSignals, (int?)null));
        }

        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            this.LogException(e.Exception);

            // WPF doesn't initialise the culture (i.e. English / French) if the VBOXPackage version is wrong, and the whole dll load will fail
            // this is unrecoverable, we can't load the main window, so show the error message and shut the application down.
            if (e.Exception is UnhandledPackageVersionException)
            {
                // Leaving Handled false lets WPF treat the exception as unhandled and end the
                // application.
                return;
            }

            // Every other dispatcher exception is marked handled, so the application keeps running
            // after logging it.
            e.Handled = true;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs ex)
        {
            // This handler only logs; the runtime still terminates the process after a
            // domain-level unhandled exception.
            this.LogException(ex.ExceptionObject as Exception);
        }

        internal void LogException(Exception e)
        {
            // Logs the innermost exception, so wrapper exceptions and their messages are not
            // recorded.
            Logger.LogMessage(e.GetBaseException().Message + "\r\n" + e.GetBaseException().StackTrace);
        }
    }
}
