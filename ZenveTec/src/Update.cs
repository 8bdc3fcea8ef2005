/*
 * Checks for software updates through a single shared instance, either once automatically or again
 * whenever the user asks through a command. An optional override file in common application data
 * can replace the default catalogue address. Each result arrives on a callback that clears the
 * busy flag, raises FinishedCheckingForUpdates, and then either shows a modal updater dialog or
 * silently downloads offline help documents one at a time. Every result path then subscribes to
 * installer exit and requests a circuit database check. When the installer exits, the track
 * database is reloaded and the current track's country and circuit are re-bound by name to the
 * reloaded objects.
 */
using Microsoft.Win32;
using Racelogic.Core;
using Racelogic.Core.Updater;
using Racelogic.Core.Win;
using Racelogic.Licensing;
using Racelogic.WPF.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using ZenveTec.Settings;

namespace ZenveTec
{
    internal sealed class Update : INotifyPropertyChanged
    {
        #region Const

        /// <summary>
        /// Catalogue address used whenever the override file is absent.
        /// </summary>
        private const string CatalogueUrl = @"http://updates.example/Updates/VBOX Video/VBoxVideoHd2Catalogue.xml";
        /// <summary>
        /// The override file's entire text is passed as the catalogue address, without trimming, so
        /// a trailing newline stays part of it.
        /// </summary>
        private const string CustomUpdaterUrlFileName = "CustomUpdateUrl.txt";

        #endregion Const

        #region Variables

        /// <summary>
        /// Created eagerly; together with the private constructor, this is the only instance, and
        /// every method reaches state through it.
        /// </summary>
        private static readonly Update instance = new();
        private bool checkingForUpdates;
        /// <summary>
        /// Set by the first check so that automatic checks run once per process; manual checks
        /// ignore it.
        /// </summary>
        private bool Checked;
        /// <summary>
        /// Work list for silent document installs; entries with CheckedForDownload still false are
        /// the ones left to download.
        /// </summary>
        private List<OfflineHelpContentInstallationEntity> OfflineDocsToBeInstalledSilently;

        #endregion Variables

        #region Constructor

        private Update()
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged;
        /// CanExecuteManualCheckForUpdates reads this flag.
        /// </summary>
        public bool CheckingForUpdates
        {
            get
            {
                return this.checkingForUpdates;
            }
            private set
            {
                this.checkingForUpdates = value;
                RaisePropertyChanged("CheckingForUpdates");
            }
        }

        /// <summary>
        /// Executing goes through the ViewProperties resource rather than calling Instance
        /// directly, and it is only allowed while no check is in flight.
        /// </summary>
        public static ICommand ManualCheckForUpdates { get; private set; } = new Racelogic.Core.Win.RacelogicCommand(new Racelogic.Core.RacelogicCommand.ICommandOnExecute(ExecuteManualCheckForUpdates), new Racelogic.Core.RacelogicCommand.ICommandOnCanExecute(CanExecuteManualCheckForUpdates));

        public static Update Instance
        {
            get { return instance; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Reads and writes through Instance, which is the same object as this for the singleton.
        /// For example, an automatic call after any earlier check does nothing, while a manual call
        /// always starts a new one.
        /// </summary>
        internal void CheckForUpdates(bool isManualCheck = false)
        {
            if (isManualCheck || !Instance.Checked)
            {
                Instance.Checked = true;
                Instance.CheckingForUpdates = true;

                string xmlUrlFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ExampleVendor", "VBOX Video", CustomUpdaterUrlFileName);
                // A product version such as "1.2.*" becomes "1.2.0" so that the Version
                // constructor can parse it; a wildcard left in place would make it throw.
                Version currentVersion = new(FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion.Replace("*", "0"));
                SoftwareUpdateChecker updateChecker = new("VBOX Video", currentVersion, ZenveTec.Properties.Resources.ApplicationTitle);
                if (isManualCheck)
                {
                    // The callback chosen here is the only thing that tells the result handler
                    // whether to report "up to date" to the user.
                    updateChecker.CheckUpdatesAsync(Instance.ManualUpdaterCallback, File.Exists(xmlUrlFile) ? File.ReadAllText(xmlUrlFile) : CatalogueUrl);
                }
                else
                {
                    updateChecker.CheckUpdatesAsync(Instance.UpdaterCallback, File.Exists(xmlUrlFile) ? File.ReadAllText(xmlUrlFile) : CatalogueUrl);
                }

                // Runs right after the asynchronous check is started, without waiting for its
                // result.
                SoftwareUsageLogger.Instance.Push(null);
            }
        }

        private static bool CanExecuteManualCheckForUpdates(object parameter)
        {
            return !instance.CheckingForUpdates;
        }

        /// <summary>
        /// Unsubscribes itself first, so one subscription yields exactly one reload.
        /// </summary>
        private void CircuitDatabaseInstallerExited(object sender, EventArgs e)
        {
            UpdaterWindow.InstallerExited -= Instance.CircuitDatabaseInstallerExited;

            TrackMapDataBase trackDataBase = (TrackMapDataBase)Application.Current.Resources["TrackMapDataBase"];
            Country country = null;
            Circuit circuit = null;

            TrackElement track;
            SceneCanvas sceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
            // The current track's country and circuit are captured before the reload, because the
            // reload yields new objects the track must be re-pointed to.
            track = (TrackElement)sceneCanvas.AvailableElements.FirstOrDefault((Element elm) => { return elm.ElementType == ElementType.Track; });
            country = track?.Country;
            circuit = track?.Circuit;

            trackDataBase.ReadDataBaseFile();
            // A failed read only shows a message; the re-binding below still runs afterwards.
            if (trackDataBase.DatabaseReadFailed)
            {
                Application.Current.Dispatcher.Invoke(() => { return MessageBox.Show(ZenveTec.Properties.Resources.ErrorReadingCircuitDatabase); });
            }

            // Matches are by exact, case-sensitive Name. If the country is not found, the track
            // keeps its old objects. The circuit is looked up only inside the matched country.
            Application.Current.Dispatcher.Invoke(() =>
                                                        {
                                                            if (country != null)
                                                            {
                                                                Country countryLocal = trackDataBase.Countries.FirstOrDefault(x => string.Equals(x.Name, country.Name));
                                                                if (countryLocal != null)
                                                                {
                                                                    track.Country = countryLocal;
                                                                    trackDataBase.SelectedCountry = countryLocal;
                                                                    if (circuit != null)
                                                                    {
                                                                        Circuit circuitLocal = countryLocal.Circuits.FirstOrDefault(x => string.Equals(x.Name, circuit.Name));
                                                                        if (circuitLocal != null)
                                                                        {
                                                                            track.Circuit = circuitLocal;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        });
        }

        private static void ExecuteManualCheckForUpdates(object parameter)
        {
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).CheckForUpdates(true);
        }

        private void RaisePropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }

        private void ManualUpdaterCallback(List<SoftwareAndPluginInstallationEntity> mainUpdateResult, List<PluginSettingInstallationEntity> settingsUpdateResult, List<OfflineHelpContentInstallationEntity> documentUpdates)
        {
            ProcessUpdaterCallback(true, mainUpdateResult, settingsUpdateResult, documentUpdates);
        }

        private void UpdaterCallback(List<SoftwareAndPluginInstallationEntity> mainUpdateResult, List<PluginSettingInstallationEntity> settingsUpdateResult, List<OfflineHelpContentInstallationEntity> documentUpdates)
        {
            ProcessUpdaterCallback(false, mainUpdateResult, settingsUpdateResult, documentUpdates);
        }

        /// <summary>
        /// mainUpdateResult must not be null, because its Count is read without a check;
        /// documentUpdates may be null.
        /// </summary>
        private void ProcessUpdaterCallback(bool wasManualCheck, List<SoftwareAndPluginInstallationEntity> mainUpdateResult, List<PluginSettingInstallationEntity> settingsUpdateResult, List<OfflineHelpContentInstallationEntity> documentUpdates)
        {
            this.CheckingForUpdates = false;
            // Raised with a null sender before any dialog is shown, so listeners see the check end
            // even while the dialog is open.
            FinishedCheckingForUpdates?.Invoke(null, EventArgs.Empty);

            if (mainUpdateResult.Count != 0)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Built and shown on the UI thread; ShowDialog blocks this dispatcher call
                    // until the user closes the dialog.
                    UpdaterWindow updaterDialog = new(mainUpdateResult, settingsUpdateResult, documentUpdates, null) { AutomaticShutDown = true, Owner = Application.Current.MainWindow, DisplayCurrentVersionRevision = false };
                    _ = updaterDialog.ShowDialog();

                    UserSettings userSettings = (UserSettings)Application.Current.Resources["UserSettings"];
                    // Copies the dialog's auto-check choice back only when it differs, avoiding a
                    // needless settings write.
                    if (updaterDialog.CheckForUpdatesAutomatically != userSettings.AutomaticallyCheckForUpdates)
                    {
                        userSettings.AutomaticallyCheckForUpdates = updaterDialog.CheckForUpdatesAutomatically;
                    }

                    // Removing the handler before adding it keeps at most one subscription,
                    // however many checks have run.
                    UpdaterWindow.InstallerExited -= Instance.CircuitDatabaseInstallerExited;
                    UpdaterWindow.InstallerExited += Instance.CircuitDatabaseInstallerExited;
                    SoftwareUpdateChecker.CheckCircuitDatabase(UpdaterWindow.CheckCircuitDatabaseCallback);
                });
            }
            else
            {
                if (documentUpdates != null)
                {
                    // Starts the silent download chain; it proceeds asynchronously while the
                    // circuit database check below is requested.
                    this.OfflineDocsToBeInstalledSilently = documentUpdates;
                    this.DownloadAndInstallOfflineDocsSilently();

                    UpdaterWindow.InstallerExited -= Instance.CircuitDatabaseInstallerExited;
                    UpdaterWindow.InstallerExited += Instance.CircuitDatabaseInstallerExited;
                    SoftwareUpdateChecker.CheckCircuitDatabase(UpdaterWindow.CheckCircuitDatabaseCallback);
                }
                else
                {
                    UpdaterWindow.InstallerExited -= Instance.CircuitDatabaseInstallerExited;
                    UpdaterWindow.InstallerExited += Instance.CircuitDatabaseInstallerExited;
                    SoftwareUpdateChecker.CheckCircuitDatabase(UpdaterWindow.CheckCircuitDatabaseCallback);
                }

                // Only manual checks that found no main update get a message. The text depends on
                // the connection test: it is the up-to-date notice when the test passes, or
                // otherwise the unable-to-connect notice plus a prompt to check the connection.
                if (wasManualCheck)
                {
                    Application.Current.Dispatcher.Invoke(() => ActiproSoftware.Windows.Controls.ThemedMessageBox.Show(Application.Current.MainWindow, (Helper.CheckForInternetConnection() ? ZenveTec.Properties.NotTranslated.ApplicationIsUpToDate : ZenveTec.Properties.NotTranslated.UnableToConnectToInternet + Environment.NewLine + ZenveTec.Properties.NotTranslated.PleaseCheckYourConnection), ZenveTec.Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Information));
                }
            }
        }

        /// <summary>
        /// Downloads one entry at a time. Each completion calls DownloadedDoc, which re-enters here
        /// and picks the next entry still unchecked. The chain stops only when no entry has
        /// CheckedForDownload false, or when the list is empty.
        /// </summary>
        private void DownloadAndInstallOfflineDocsSilently()
        {
            OfflineHelpContentInstallationEntity itemToProcess = this.OfflineDocsToBeInstalledSilently.FirstOrDefault(c => !c.CheckedForDownload);
            itemToProcess?.DownloadFileAsynch(DownloadedDoc);
        }

        /// <summary>
        /// Completion callback for a single document download; it continues the sequence.
        /// </summary>
        private void DownloadedDoc()
        {
            this.DownloadAndInstallOfflineDocsSilently();
        }
        #endregion Methods

        #region Event Handlers

        /// <summary>
        /// Raised by the CheckingForUpdates setter, for bindings that track the busy state.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        //Fires when updating has been finished
        internal event EventHandler<EventArgs> FinishedCheckingForUpdates;

        #endregion Event Handlers
    }
}
