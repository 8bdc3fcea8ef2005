/*
 * View model behind a save dialog that stores one element, a group of elements or the whole scene
 * in the user library, or exports the scene to a removable drive. Show opens it for an element or
 * group; ExecuteSaveScene first runs the scene, lidar, maths, general and CAN checks, then sets
 * the name, mode and drive and makes the dialog visible. Setters raise notifications for the
 * values that depend on them and ask WPF to requery commands, so CanSave follows the name, mode
 * and drive. ExecuteSave hides the dialog and calls the VVBHD save method chosen by whether
 * Element or Group is set. Closing the dialog starts background work through VVBHD.
 */
using ActiproSoftware.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using Racelogic.Core;
using Racelogic.Core.Win;
using Racelogic.Utilities.Win;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using VBoxVideo.Shared;
using VBoxVideo.Shared.Messages;
using ZenveTec.Settings;
using static ZenveTec.Settings.FileRoutines.Save;
using static ZenveTec.Properties.Resources;
using RacelogicCommand = Racelogic.Core.Win.RacelogicCommand;
using Settings = ZenveTec.Settings;

namespace ZenveTec
{
    public class AddToLibraryViewModel : BasePropertyChanged
    {
        #region Constants

        /// <summary>
        /// Matches the classic Windows path limit; MaximumAllowedNameLength subtracts the
        /// directory, extension and separator lengths from it.
        /// </summary>
        public const int MaximumPathLength = 260;

        #endregion

        #region Member Variables

        /// <summary>
        /// Show and ExecuteSaveScene both set this back to true each time the dialog opens.
        /// </summary>
        private bool createBackup = true;
        private bool isSaveToSd;
        private bool isVisible;
        private string newName;
        private DriveInfo selectedDrive;
        private string title = AddToLibrary;

        #endregion

        #region Constructor

        /// <summary>
        /// SceneCanvas is read once from application resources here, so that resource must exist
        /// before the view model is built.
        /// </summary>
        public AddToLibraryViewModel()
        {
            Title = AddToLibrary;
            Cancel = new RacelogicCommand(ExecuteCancel, CanCancel);
            UpgradeUnit = new RacelogicCommand(ExecuteUpgradeUnit, CanUpgradeUnit);
            Save = new RacelogicCommand(ExecuteSave, CanSave);
            SaveScene = new RacelogicCommand(ExecuteSaveScene, CanSaveScene);
            SceneCanvas = (SceneCanvas)(App.Current.Resources[nameof(SceneCanvas)]);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null until GetAvailableDrives runs; each call swaps in a new collection and raises the
        /// change itself, because the setter does not.
        /// </summary>
        public ReadOnlyCollection<DriveInfo> AvailableDrives { get; private set; }

        public ICommand Cancel { get; private set; }

        public bool CreateBackup
        {
            get { return createBackup; }
            set
            {
                createBackup = value;
                RaisePropertyChanged(nameof(CreateBackup));
            }
        }

        /// <summary>
        /// Changing the mode changes the destination directory used by
        /// GetLongestDestinationDirectory, so the name length notifications are raised too.
        /// </summary>
        public bool IsSaveToSd
        {
            get { return isSaveToSd; }
            private set
            {
                isSaveToSd = value;
                RaisePropertyChanged(nameof(IsSaveToSd));
                RaisePropertyChanged(nameof(IsNameTooLong));
                RaisePropertyChanged(nameof(NameLengthMessage));
            }
        }

        public bool IsVisible
        {
            [DebuggerStepThrough]
            get { return isVisible; }
            private set
            {
                // The guard makes the update check and the background task run only on a real open
                // or close, not on repeated sets.
                if (value != isVisible)
                {
                    // The check runs before isVisible changes, so bound content is current when
                    // the dialog appears.
                    if (value)
                    {
                        //Make sure auto elements are up to date before showing
                        VVBHD.CheckForAutoElementUpdate();
                    }
                    isVisible = value;
                    RaisePropertyChanged(nameof(IsVisible));
                    if (!value)
                    {
                        //Now we are closed, check for any changes to auto elements
                        _ = Task.Factory.StartNew(() =>
                        {
                            VVBHD.IsAutoElementUpdateRequired();

                            //Adorner bug fix:
                            //Must be done on a background thread as the dialog is not yet closed (this is an issue on XP)
                            //Still have to do it twice to make sure it gets disposed (on windows 7)
                            VVBHD.RunFixForAdornerLayerBug(false);
                        });
                    }
                }
            }
        }

        public string NewName
        {
            [DebuggerStepThrough]
            get { return newName; }
            set
            {
                newName = value;
                RaisePropertyChanged(nameof(NewName));
                RaisePropertyChanged(nameof(IsNameTooLong));
                RaisePropertyChanged(nameof(NameLengthMessage));
                // Makes WPF re-evaluate CanSave, so the Save button is enabled or disabled as the
                // user types.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Reads the field. The test is &gt;=, so a name exactly at the limit counts as too long. A
        /// null or empty name is never too long, and CanSave rejects it separately. When the limit
        /// is zero or less, every non-empty name is too long.
        /// </summary>
        public bool IsNameTooLong => !string.IsNullOrEmpty(newName) && newName.Length >= MaximumAllowedNameLength;

        public string NameLengthMessage
        {
            get
            {
                int maxLength = MaximumAllowedNameLength;
                // When no characters are left for the name, the message reports that the
                // destination path is too long instead of quoting a length.
                return maxLength <= 0
                    ? FileNameDestinationPathTooLong
                    : string.Format(FileNameMaximumLength, maxLength);
            }
        }

        private int MaximumAllowedNameLength
        {
            get
            {
                // Uses the element or group extension when either is set, else the scene
                // extension, but never less than the four characters of ".BAK". Example: longest
                // directory 60 characters, extension 4 gives 260 - 60 - 4 - 1 = 195, and
                // IsNameTooLong then accepts names of up to 194 characters.
                int longestExtension = Math.Max(
                    (Element != null || Group != null ? VVBHD.ElementFileExtension(UserSettings.SelectedProduct) : VVBHD.SceneFileExtension(UserSettings.SelectedProduct)).Length,
                    ".BAK".Length);
                string longestDestinationDirectory = GetLongestDestinationDirectory();
                return MaximumPathLength - longestDestinationDirectory.Length - longestExtension - 1; // -1 for path separator (if destination path ends with a '/' or '\', it will backup with a double separator)
            }
        }

        /// <summary>
        /// The branches follow the same order as ExecuteSave: element, then group, then SD drive,
        /// then scene library. The result is whichever is longer of that destination and the Save
        /// folder under App.TempFolder; on equal length the destination is returned.
        /// </summary>
        private string GetLongestDestinationDirectory()
        {
            string destinationFolder;
            string libraryPath = Path.Combine(LibraryElement.FolderLocation, LibraryElement.VideoFormatFolder);
            if (Element is not null)
            {
                destinationFolder = Path.Combine(libraryPath, Element.ElementType.LocalisedString(), "User");
            }
            else if (Group is not null)
            {
                destinationFolder = Path.Combine(libraryPath, Settings.ElementType.Group.LocalisedString(), "User");
            }
            else if (IsSaveToSd && SelectedDrive is not null)
            {
                // A drive root such as "E:\", usually much shorter than the library folders.
                destinationFolder = SelectedDrive.Name;
            }
            else
            {
                destinationFolder = Path.Combine(libraryPath, Settings.ElementType.Scene.LocalisedString(), "User");
            }

            string backupFolder = Path.Combine(App.TempFolder, "Save");

            return destinationFolder.Length < backupFolder.Length ? backupFolder : destinationFolder; // Returns the path with the longest length
        }

        public ICommand Save { get; private set; }

        public ICommand SaveScene { get; private set; }

        /// <summary>
        /// The drive root is the destination for SD saves, so the length notifications are raised,
        /// and requerying updates CanSave's drive check.
        /// </summary>
        public DriveInfo SelectedDrive
        {
            get { return selectedDrive; }
            set
            {
                selectedDrive = value;
                RaisePropertyChanged(nameof(SelectedDrive));
                RaisePropertyChanged(nameof(IsNameTooLong));
                RaisePropertyChanged(nameof(NameLengthMessage));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public string Title
        {
            [DebuggerStepThrough]
            get
            {
                return title;
            }
            private set
            {
                // Raises the notification only when the text really changes.
                if (!string.Equals(value, title))
                {
                    title = value;
                    RaisePropertyChanged(nameof(Title));
                }
            }
        }

        public ICommand UpgradeUnit { get; private set; }

        /// <summary>
        /// Element is checked before Group everywhere; with both null the dialog saves the scene
        /// (see IsScene).
        /// </summary>
        private Element Element { get; set; }

        private List<WeakReference> Group { get; set; }

        private bool IsAutoUpdateElement { get; set; }

        private bool IsExport { get; set; }

        private bool IsScene => Element == null && Group == null;

        /// <summary>
        /// Set from OnlineSceneCreator.IsOk in ExecuteSaveScene and passed unchanged to
        /// VVBHD.SaveScene.
        /// </summary>
        private bool OnlineSceneCreatorImagesRequired { get; set; }

        private SceneCanvas SceneCanvas { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Clears the selection first so a drive from an earlier call does not remain. Only
        /// removable drives that report ready are listed. The drive whose name matches
        /// UserSettings.RemovableDrive, stored by ExecuteSave, is selected again; failing that, the
        /// only drive if there is exactly one; otherwise none, and CanSave blocks an SD save until
        /// the user picks one.
        /// </summary>
        internal void GetAvailableDrives()
        {
            SelectedDrive = null;
            List<DriveInfo> availableDrives = new List<DriveInfo>();
            foreach (var removableDrive in DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Removable && d.IsReady))
            {
                availableDrives.Add(removableDrive);
            }

            AvailableDrives = new ReadOnlyCollection<DriveInfo>(availableDrives);
            RaisePropertyChanged(nameof(AvailableDrives));
            var lastDrive = AvailableDrives.FirstOrDefault(d => string.Equals(d.Name, ((UserSettings)App.Current.Resources[nameof(UserSettings)]).RemovableDrive));
            if (lastDrive != null)
            {
                SelectedDrive = lastDrive;
            }
            else if (AvailableDrives.Count == 1)
            {
                SelectedDrive = AvailableDrives[0];
            }
        }

        /// <summary>
        /// With a null group, element is dereferenced and must not be null. For a group the name
        /// starts empty. A null or empty title keeps the previous title.
        /// </summary>
        internal void Show(string title, Element element, List<WeakReference> group, bool isExport)
        {
            if (group == null)
            {
                // Default elements get "_" plus the New resource string appended to their save
                // name.
                NewName = element.SaveName + (element.IsDefaultElement ? "_" + Properties.Resources.New : "");
            }
            else
            {
                NewName = "";
            }

            if (!string.IsNullOrEmpty(title))
            {
                Title = title;
            }

            CreateBackup = true;
            Element = element;
            Group = group;
            IsExport = isExport;
            // Set after Element and Group, so its setter re-raises the length notifications
            // against the new target. Element and group saves never go to SD.
            IsSaveToSd = false;
            // Set last so every field is ready before the open check and the bindings run.
            IsVisible = true;
        }

        /// <summary>
        /// Captures the selected element before switching to the scene view and assigns it again
        /// afterwards. The message box runs through Dispatcher.Invoke, so it is shown on the UI
        /// thread.
        /// </summary>
        internal static void ShowElementHasErrorMessage()
        {
            SceneCanvas sc = (SceneCanvas)App.Current.Resources[nameof(SceneCanvas)];
            Element element = sc.GetSelectedElement();
            ViewProperties vp = (ViewProperties)App.Current.Resources[nameof(ViewProperties)];
            if (vp.ActiveView != ViewType.Scene)
            {
                vp.SetActiveViewToScene.Execute(null);
                sc.SelectedElement = element;
            }

            App.Current.Dispatcher.Invoke(() =>
            {
                ThemedMessageBox.Show(App.Current.MainWindow, SelectedElementHasErrors + Environment.NewLine + Environment.NewLine + sc.SelectedElement.ErrorString, Information);
            });
        }

        private bool CanCancel(object param)
        {
            return true;
        }

        /// <summary>
        /// A scene cannot be named "default" in any case or with surrounding spaces; " Default " is
        /// refused for a scene but allowed for an element or group. An SD save also needs a
        /// selected drive.
        /// </summary>
        private bool CanSave(object param)
        {
            return !string.IsNullOrEmpty(NewName) && !IsNameTooLong && (!IsSaveToSd || SelectedDrive != null) &&
                   (!IsScene || !string.Equals(NewName.Trim(), "default", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Two uses: when param is not a bool the method returns true without checking, so the
        /// command stays enabled; ExecuteSaveScene calls CanExecute(true) for the real check. In
        /// the designer or without App, valid stays false, so that explicit check fails.
        /// </summary>
        private bool CanSaveScene(object param)
        {
            bool canExecuteCheck = param is bool;
            bool valid = false;
            if (!((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) && App.Current != null)
            {
                valid = true;
                // Either way the loop stops at the first element that is not OK to save; only the
                // explicit check also selects it on the canvas.
                foreach (var elm in SceneCanvas.AvailableElements.Where(e => !e.IsOkToSave))
                {
                    valid = false;
                    if (!canExecuteCheck)
                    {
                        break;
                    }
                    SceneCanvas.SelectedElement = elm;
                    break; //just do the first one - takes time to draw the screen
                }
            }

            return !canExecuteCheck || valid;
        }

        private bool CanUpgradeUnit(object param)
        {
            return UserSettings.SelectedProduct == Settings.ProductType.HD1;
        }

        /// <summary>
        /// Clearing the name before hiding keeps the old text out of the next opening; hiding
        /// starts the close-time background task.
        /// </summary>
        private void ExecuteCancel(object param)
        {
            NewName = "";
            IsVisible = false;
        }

        private void ExecuteSave(object param)
        {
            // Validates the newName field for restricted characters. On failure the dialog stays
            // open and only a message is shown.
            if (CheckNameOk(newName, null, true, true))
            {
                // The dialog is hidden before saving, so an SD write failure below is reported
                // after it has closed.
                IsVisible = false;
                if (Element != null)
                {
                    VVBHD.SaveElement(Element, NewName, CreateBackup);
                }
                else if (Group != null)
                {
                    VVBHD.SaveGroup(Group, NewName, CreateBackup);
                }
                else
                {
                    bool checkOk = true;
                    if (IsSaveToSd)
                    {
                        // Writes the field directly, so there is no notification or requery; the
                        // NewName getter now returns the full path on the drive root, which is
                        // what SaveScene receives. CanSave requires SelectedDrive here.
                        IsExport = true;
                        newName = Path.Combine(SelectedDrive.Name, NewName);

                        try
                        {
                            // Tests write access by creating and deleting a file with an unused
                            // random name. Only access and I/O errors are caught; they show a
                            // message and skip the save, and other exceptions propagate.
                            string tempFileName = Path.Combine(SelectedDrive.Name, Path.GetRandomFileName());
                            while (System.IO.File.Exists(tempFileName))
                            {
                                tempFileName = Path.Combine(SelectedDrive.Name, Path.GetRandomFileName());
                            }

                            System.IO.File.WriteAllText(tempFileName, "write test");
                            System.IO.File.Delete(tempFileName);
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            checkOk = false;
                            MessageBox.Show(ex.Message);
                        }
                        catch (IOException ex)
                        {
                            checkOk = false;
                            MessageBox.Show(ex.Message);
                        }
                    }

                    // The drive is remembered whenever one is selected, even for a library save or
                    // after a failed write test; GetAvailableDrives uses it to preselect next
                    // time.
                    if (SelectedDrive != null)
                    {
                        ((UserSettings)App.Current.Resources[nameof(UserSettings)]).RemovableDrive = SelectedDrive.Name;
                    }

                    if (checkOk)
                    {
                        VVBHD.SaveScene(IsExport, NewName, CreateBackup, OnlineSceneCreatorImagesRequired);
                    }
                }
            }
            else
            {
                _ = Application.Current.Dispatcher.Invoke(() => ThemedMessageBox.Show(Application.Current.MainWindow, FileNameCannotContainFollowingCharacters, Information));
            }
        }

        private void ExecuteSaveScene(object param)
        {
            ViewProperties vp = (ViewProperties)App.Current.Resources[nameof(ViewProperties)];
            // If OnlineSceneCreator.IsOk fails nothing more happens here. The checks short-circuit
            // in the order lidar, maths, general, CAN, so only the first failing group shows its
            // message.
            if (OnlineSceneCreator.IsOk(SceneCanvas.AvailableElements, out bool aerialImageRequired))
            {
                if (SaveScene.CanExecute(true))
                {
                    if (LidarSettingsOK() && MathsSettingsOK() && GeneralSettingsOK() && CanSettingsOK())
                    {
                        string mode = param as string;
                        vp.ActiveButton = ActiveButtonType.None;

                        // Any mode other than "SaveToSd", including null, means a library save.
                        Title = string.Equals(mode, "SaveToSd") ? SaveToSd : AddToLibrary;
                        NewName = ((SceneCanvas)App.Current.Resources[nameof(SceneCanvas)]).SceneName;
                        SavedLibrary library = (SavedLibrary)App.Current.Resources["Library"];
                        _ = Path.Combine(LibraryElement.FolderLocation, LibraryElement.VideoFormatFolder, library.Scene.Folder, "Default");
                        if (library.Scene.AllElements != null)
                        {
                            foreach (var scn in library.Scene.AllElements.Where(scn => LibraryElement.IsDefault(scn)))
                            {
                                // The comparison is case-sensitive. A scene named the same as a
                                // default scene file gets "_" plus the New resource appended once.
                                if (string.Equals(Path.GetFileNameWithoutExtension(scn.Key), NewName))
                                {
                                    NewName = NewName + "_" + New;
                                    break;
                                }
                            }
                        }

                        // Clearing both makes IsScene true, so ExecuteSave takes the scene branch.
                        Group = null;
                        Element = null;
                        IsExport = string.Equals(mode, "SaveToSd");
                        IsSaveToSd = string.Equals(mode, "SaveToSd");
                        // Runs after IsSaveToSd so drive changes raise the limits for the right
                        // mode; it runs for library saves too, so a drive can still be remembered.
                        GetAvailableDrives();
                        CreateBackup = true;
                        OnlineSceneCreatorImagesRequired = aerialImageRequired;
                        IsVisible = true;
                    }
                }
                else
                {
                    ShowElementHasErrorMessage();
                }
            }
        }

        private void ExecuteUpgradeUnit(object param)
        {
            // Sends a help request to any recipient registered with the default
            // WeakReferenceMessenger; nothing is shown if none is registered.
            WeakReferenceMessenger.Default.Send(ShowHelpRequestMessage.Create(VBoxVideo.Shared.WillThisWorkWithMyUnit.UnpgradeUnitPage));
        }

        /// <summary>
        /// Static so other code can check names without an instance; the defaults used here allow
        /// extended characters and the degree symbol.
        /// </summary>
        internal static bool CheckNameOk(string value, char[] invalidCharacters = null, bool checkForExtendedCharacters = true, bool allowDegreeSymbol = true)
        {
            return value.CheckForRestrictedCharacters(invalidCharacters, checkForExtendedCharacters, allowDegreeSymbol);
        }

        /// <summary>
        /// Returns true in the designer or without App. A second CAN bus is checked only for HD1.
        /// Checks run in order: collected errors, baud rate warnings per bus, then VBOX Sigma
        /// duplicates per bus, and the first failure returns false.
        /// </summary>
        private bool CanSettingsOK()
        {
            // Is the application running in Visual Studio designer?
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return true;
            }

            if (App.Current == null)
            {
                return true;
            }

            CanSettings canSettings1 = (CanSettings)App.Current.Resources["CanSettings"];
            CanSettings canSettings2 = UserSettings.SelectedProduct == Settings.ProductType.HD1
                ? (CanSettings)App.Current.Resources["CanSettings2"]
                : null;

            // Spaces become underscores. Each bus's CollectErrors gets the other bus's names,
            // which are null when there is a single bus.
            HashSet<string> channelNames1 = new HashSet<string>(canSettings1.Signals?.Select(s => s.Name.Replace(' ', '_')) ?? Enumerable.Empty<string>());
            HashSet<string> channelNames2 = canSettings2 is not null
                ? new HashSet<string>(canSettings2.Signals?.Select(s => s.Name.Replace(' ', '_')) ?? Enumerable.Empty<string>())
                : null;

            // Runs only when AutoDetectVboxSigma is on and the bus has a valid signal. Collects
            // distinct identifier and extended-flag pairs of valid signals that equal a
            // VboxMessages value. Extended IDs print as eight hex digits and standard ones as
            // three, e.g. 0x18FF0001 and 0x301. Answering Yes lets the save go on.
            bool CheckVboxSigmaDuplicates(CanSettings can)
            {
                if (((GeneralSettings)App.Current.Resources[nameof(GeneralSettings)]).VbController.AutoDetectVboxSigma
                    && can.Signals?.Any(s => s.IsValid) == true)
                {
                    List<(uint Id, bool IsExtended)> duplicateId = new List<(uint Id, bool IsExtended)>();
                    var messages = Enum.GetValues(typeof(VboxMessages)).Cast<VboxMessages>();
                    foreach (var item in can.Signals.Where(s => s.IsValid))
                    {
                        foreach (var message in messages.Where(s => s.Identifier() == item.Signal.Identifier && s.IsExtended() == item.Signal.IsExtended))
                        {
                            // The pair is stored only once, even when several signals or messages
                            // match it.
                            if (!duplicateId.Contains((item.Signal.Identifier, item.Signal.IsExtended)))
                            {
                                duplicateId.Add((item.Signal.Identifier, item.Signal.IsExtended));
                            }
                        }
                    }

                    if (duplicateId.Count > 0)
                    {
                        return App.Current.Dispatcher.Invoke(() =>
                        {
                            Window window = App.Current.MainWindow;
                            return ThemedMessageBox.Show(
                                window,
                                $"{VboxSigmaAutoDetectVciWarningPt1}{Environment.NewLine}{Environment.NewLine}{string.Join(Environment.NewLine, duplicateId.Select(x => $"0x{(x.IsExtended ? $"{x.Id:X8}" : $"{x.Id:X3}")}"))}{Environment.NewLine}{Environment.NewLine}{VboxSigmaAutoDetectVciWarningPt2}{Environment.NewLine}{Environment.NewLine}{VboxSigmaAutoDetectVciWarningPt3}",
                                Information,
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question
                            ) == MessageBoxResult.Yes;
                        });
                    }
                }

                return true;
            }

            List<string> errors = new List<string>();
            // All errors from both buses are collected before one combined message, so the user
            // sees every problem at once.
            canSettings1.CollectErrors(errors, channelNames2);
            if (canSettings2 is not null)
            {
                canSettings2.CollectErrors(errors, channelNames1);
            }

            if (errors.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(UnableToSaveScene);
                sb.AppendLine();
                sb.Append(string.Join(Environment.NewLine + Environment.NewLine, errors));
                _ = MessageBox.Show(sb.ToString());
                return false;
            }

            if (!canSettings1.CheckBaudRateWarning())
            {
                return false;
            }

            if (canSettings2?.CheckBaudRateWarning() == false)
            {
                return false;
            }

            if (!CheckVboxSigmaDuplicates(canSettings1))
            {
                return false;
            }

            if (canSettings2 is not null && !CheckVboxSigmaDuplicates(canSettings2))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True in the designer or without App; otherwise GeneralSettings decides.
        /// </summary>
        private bool GeneralSettingsOK()
        {
            bool generalSettingsOK = true;
            if (!((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) && App.Current != null)
            {
                generalSettingsOK = ((GeneralSettings)App.Current.Resources["GeneralSettings"]).IsOkToSave();
            }

            return generalSettingsOK;
        }

        private bool LidarSettingsOK()
        {
            // The loop always breaks after its first pass, so only the first lidar-sourced signal
            // triggers the checks; a bus with no lidar signal passes.
            bool CheckCanBus(CanSettings can)
            {
                bool ok = true;
                foreach (var item in can.Signals.Where(s => s.Source == Settings.CanOrBluetoothSourceType.Lidar))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(UnableToSaveScene);
                    sb.AppendLine();
                    // Recording the header length means the message is shown only when at least
                    // one problem line was appended.
                    int headerLength = sb.Length;

                    if (can.BaudRate != Racelogic.CanGateway.CanBaudRateType._1Mb)
                    {
                        sb.AppendLine(string.Format(BaudRateRequired, Racelogic.CanGateway.CanBaudRateType._1Mb.LocalisedString()));
                    }

                    if (!can.IsTerminated)
                    {
                        sb.AppendLine(TerminationRequired);
                    }

                    if (can.IsLogging)
                    {
                        sb.AppendLine(LogCanCannotBeEnabledWithLidar);
                    }

                    if (can.IsTf099Enabled)
                    {
                        sb.AppendLine(Tf099CannotBeEnabledWithLidar);
                    }

                    if (can.Mode == Settings.CanModeType.RacelogicOutput)
                    {
                        sb.AppendLine(VciModeRequired);
                    }

                    if (sb.Length > headerLength)
                    {
                        Application.Current.Dispatcher.Invoke(() => ThemedMessageBox.Show(Application.Current.MainWindow, sb.ToString()));
                        ok = false;
                    }
                    break;
                }

                return ok;
            }

            // Starts false, so in the designer or without App this returns false, unlike the
            // general and CAN checks. The second bus is checked only if the first passed and the
            // product is HD1.
            bool lidarOk = false;
            if (!((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) && App.Current != null)
            {
                lidarOk = CheckCanBus((CanSettings)App.Current.Resources["CanSettings"]);
                if (lidarOk && UserSettings.SelectedProduct == Settings.ProductType.HD1)
                {
                    lidarOk = CheckCanBus((CanSettings)App.Current.Resources["CanSettings2"]);
                }
            }

            return lidarOk;
        }

        private bool MathsSettingsOK()
        {
            bool mathsSettingsOK = false;
            // When the resource is absent mathsSettingsOK stays false and the save is blocked.
            MathsChannelSettings mathsChannelSettings = (MathsChannelSettings)App.Current.Resources[nameof(MathsChannelSettings)];
            if (mathsChannelSettings != null)
            {
                mathsSettingsOK = mathsChannelSettings.IsOkToSave();
            }

            return mathsSettingsOK;
        }
        #endregion
    }
}
