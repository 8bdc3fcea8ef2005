/*
 * Loads packaged scene and element files, and undo snapshots, into the shared scene canvas, then
 * reports errors and notices through the LoadUserNotification resource. LoadScene and LoadElement
 * set static state such as FileToLoad, IsSceneLoad and ElementLocation, pause automatic element
 * updates, and hand off to Load. Load runs LoadOnBackgroundThread on a task, which unpacks the
 * file into TempFolder and then calls ProcessExtractedSceneContents. That method parses VBOXHD.XML
 * into a VciBin list through LoadSceneFile and passes the list to LoadSceneGraphicsFile for
 * SCENE.XML. LoadSceneFromUndo runs the same two parsers on streams and then deletes old elements
 * that the snapshot no longer holds. Because the state is static and shared, only one load should
 * run at a time.
 */
using Racelogic.WPF.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using CommunityToolkit.Mvvm.Input;
using ZenveTec.Settings;
using static ZenveTec.Settings.FileRoutines;

namespace ZenveTec
{
    internal static partial class VVBHD
    {
        #region Public properties

        /// <summary>
        /// Path of the file being loaded. After the background load it supplies the scene name, the
        /// candidate save name for a loaded element, and the folder check that sets
        /// IsDefaultElement.
        /// </summary>
        internal static String FileToLoad;

        /// <summary>
        /// When true, the element-load path keeps the loaded element's own save name instead of
        /// replacing it with the file name.
        /// </summary>
        internal static Boolean IsGroupLoad { get; set; }

        /// <summary>
        /// True while a whole scene is loading rather than a single element. LoadScene and
        /// LoadSceneFromUndo set it. LoadElement, a failed folder cleanup and
        /// ProcessExtractedSceneContents clear it. It is passed to unit config loading and chooses
        /// between scene and element error headers.
        /// </summary>
        internal static Boolean IsSceneLoad { get; set; }

        /// <summary>
        /// Canvas position for a single loaded element, copied in LoadElement and reset to null
        /// once extracted contents have been processed.
        /// </summary>
        internal static Point? ElementLocation { get; set; }

        #endregion

        #region Private properties

        /// <summary>
        /// Integer view index applied after an undo load. A value with no ViewType member falls
        /// back to ViewType.Scene.
        /// </summary>
        private static Int32 ActiveView { get; set; }

        private static String SelectedElement { get; set; }

        /// <summary>
        /// Folder returned by UnpackageSceneFile. VBOXHD.XML, SCENE.XML and the images folder are
        /// read from it, and targets are read only when it lies under TempSceneFolder.
        /// </summary>
        private static String TempFolder { get; set; }

        /// <summary>
        /// Records whether the user's AutoUpdateElements setting was on when a load began, so that
        /// the setting can be switched back on when the load ends.
        /// </summary>
        private static Boolean IsAutoUpdateElement { get; set; }
        private static MathsChannelSettings MathsChannels { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Suspends automatic element updating for the length of a load. The setting's value is
        /// captured first. If it was on, the setting is turned off and all elements are
        /// deactivated. IsAutoElementUpdateRequired reverses both steps.
        /// </summary>
        internal static void CheckForAutoElementUpdate()
        {
            IsAutoUpdateElement = ((UserSettings)Application.Current.Resources["UserSettings"]).AutoUpdateElements;
            if (IsAutoUpdateElement)
            {
                ((UserSettings)Application.Current.Resources["UserSettings"]).AutoUpdateElements = false;
                AutoTestValue.DeactivateAllElements();
            }
        }

        /// <summary>
        /// Undoes CheckForAutoElementUpdate. It is called from the background load task, so the
        /// work is marshalled to the UI thread. The flag is cleared first, so a second call does
        /// nothing until the next load captures the setting again.
        /// </summary>
        internal static void IsAutoElementUpdateRequired()
        {
            if (IsAutoUpdateElement)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsAutoUpdateElement = false;
                    ((UserSettings)Application.Current.Resources["UserSettings"]).AutoUpdateElements = true;
                    AutoTestValue.ActivateAllElements();
                });
            }
        }

        /// <summary>
        /// Loads a previously undone or redone scene from the undo stack streams; repopulates graphical elements and settings.
        /// </summary>
        internal static void LoadSceneFromUndo(Stream vboxhdXml, Stream sceneXml, ProductType product)
        {
            // Everything the snapshot repopulates is emptied first (temporary group, groups, both
            // CAN signal lists and the maths channels), so the restored state does not merge with
            // what is on screen now.
            SceneCanvas sc = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
            sc.IsLoadingScene = true;
            IsSceneLoad = true;
            sc.TemporaryGroup.Clear();
            sc.Groups.Clear();
            sc.CanSettings.Signals.Clear();
            sc.CanSettings2.Signals.Clear();
            ((MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"]).Reset();
            var hasError = false;
            var errorMessage = "";
            // The Stream overload parses with isUndo set to true. It returns null when the XML
            // cannot be parsed or a securecfg user lacks permission, and a null result skips the
            // graphics stream and marks the restore as failed.
            List<VciBin> results = LoadSceneFile(vboxhdXml, out var isNoPermissionForScene, ref errorMessage, product);
            List<String> elementsInScene = null;

            // Save names are recorded before the scene file loads. Groups and the cameras (saved as
            // video mappings, not graphics) are left out, so they are never deleted by the removal
            // below.
            List<String> oldList = new List<string>(sc.AvailableElements.Count);
            foreach (Element element in sc.AvailableElements.Where(elm => elm.ElementType != ElementType.Group && elm.ElementType != ElementType.PiP))
            {
                oldList.Add(element.SaveName);
            }

            // Cleared so that a name left by an earlier load cannot reselect an element; the value
            // is read again after the graphics load.
            SelectedElement = null;
            if (results != null)
            {
                // Returns false when SCENE.XML cannot be parsed or the scene lacks permission. It
                // also returns the save names it placed, which decide below which old elements are
                // deleted.
                hasError = !LoadSceneGraphicsFile(sceneXml, results, out isNoPermissionForScene, out elementsInScene, product);
            }
            else
            {
                hasError = true;
            }
            if (!hasError)
            {
                // With a reported name list, only old elements missing from it are deleted. For
                // example, old {A, B, C} against scene {A, C} deletes only B. Without a list,
                // every element whose save name is on the old list is deleted.
                if (elementsInScene != null)
                {
                    List<String> itemsToRemove = new List<string>();
                    foreach (string element in oldList.Where(elm => !elementsInScene.Contains(elm)))
                    {
                        itemsToRemove.Add(element);
                    }
                    for (int i = 0; i < itemsToRemove.Count; i++)
                    {
                        for (int j = 0; j < sc.AvailableElements.Count; j++)
                        {
                            // Only the first element with a matching save name is handled. A group
                            // is left in place. The break after DeleteElement also stops the index
                            // loop from running on over a list that has just shrunk.
                            if ((string.Equals(sc.AvailableElements[j].SaveName, itemsToRemove[i])))
                            {
                                if (sc.AvailableElements[j].ElementType == ElementType.Group) { break; }
                                sc.AvailableElements[j].DeleteElement.Execute(true);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Same first-match deletion as above, applied to every recorded old save name.
                    for (int i = 0; i < oldList.Count; i++)
                    {
                        for (int j = 0; j < sc.AvailableElements.Count; j++)
                        {
                            if ((string.Equals(sc.AvailableElements[j].SaveName, oldList[i])))
                            {
                                if (sc.AvailableElements[j].ElementType == ElementType.Group) { break; }
                                sc.AvailableElements[j].DeleteElement.Execute(true);
                                break;
                            }
                        }
                    }
                }
                // Elements collected into TemporaryGroup during the load are formed into a group
                // on the UI thread.
                if (sc.TemporaryGroup.Count > 0) { Application.Current.Dispatcher.Invoke(() => { sc.AddToGroup.Execute(null); }); }
                sc.SelectedElement = null;
                // Enum.IsDefined guards the cast, so a stored number with no ViewType member
                // selects the Scene view instead of an undefined enum value.
                if (Enum.IsDefined(typeof(ViewType), ActiveView))
                {
                    ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView = (ViewType)ActiveView;
                }
                else
                {
                    ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView = ViewType.Scene;
                }
                // Selects the first element whose save name equals SelectedElement. Later matches
                // are ignored.
                if (!string.IsNullOrEmpty(SelectedElement))
                {
                    foreach (var element in sc.AvailableElements.Where(elm => string.Equals(elm.SaveName, SelectedElement)))
                    {
                        sc.SelectedElement = element;
                        break;
                    }
                }
            }

            // Reset whether or not the restore failed, so the canvas never stays flagged as
            // loading after this method returns.
            IsSceneLoad = false;
            sc.IsLoadingScene = false;
        }

        /// <summary>
        /// Starts a scene load only if the file exists and IsOkToLoadNewScene agrees. Otherwise it
        /// returns silently. The current scene is cleared on the calling thread, and the unpacking
        /// is deferred to a task, so the method returns before loading completes.
        /// </summary>
        internal static void LoadScene(String fileName)
        {
            if (File.Exists(fileName))
            {
                var sc = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
                if (sc.IsOkToLoadNewScene())
                {
                    FileToLoad = fileName;
                    IsSceneLoad = true;
                    CheckForAutoElementUpdate();
                    sc.ExecuteNewScene();
                    Task.Run(() =>
                    {
                        DeleteTemporaryFolders(fileName);
                    });
                }
            }
        }

        /// <summary>
        /// Runs on a worker task: it pauses 500 ms and forces a garbage collection there, then
        /// queues the folder deletion and Load on the UI thread at Background priority.
        /// </summary>
        private static void DeleteTemporaryFolders(string fileName)
        {
            Thread.Sleep(500);
            GC.Collect();
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Both the previous scene folder and all numbered element folders are removed
                    // recursively before the new scene is extracted into TempSceneFolder.
                    if (Directory.Exists(TempSceneFolder))
                    {
                        Directory.Delete(TempSceneFolder, true);
                    }
                    if (Directory.Exists(TempElementFolder))
                    {
                        Directory.Delete(TempElementFolder, true);
                    }

                    Load(fileName, TempSceneFolder);
                }
                catch (Exception ex)
                {
                    // An exception from deleting a folder or from starting Load is shown with
                    // every message along its inner-exception chain, one per line. The scene load
                    // then ends, with both flags cleared.
                    var sb = new StringBuilder();
                    while (ex != null)
                    {
                        sb.AppendLine(ex.Message);
                        ex = ex.InnerException;
                    }
                    ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(sb.ToString());
                    IsSceneLoad = false;
                    IsAutoUpdateElement = false;
                }
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Entry point for adding one element file at a canvas location. IsSceneLoad is set to
        /// false, so processing takes the element path: the new element is renamed and flagged, and
        /// the view is not switched.
        /// </summary>
        internal static void LoadElement(String fileName, Point location)
        {
            IsSceneLoad = false;
            IsAutoUpdateElement = false;
            FileToLoad = fileName;
            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).TemporaryGroup.Clear();

            // Finds the first numbered subfolder that does not exist yet, so each element gets its
            // own extraction folder. For example, with folders 1 and 2 present, it uses 3.
            int i = 1;
            while (Directory.Exists(Path.Combine(TempElementFolder, i.ToString())))
            {
                ++i;
            }

            ElementLocation = new Point(location.X, location.Y);
            CheckForAutoElementUpdate();
            Load(fileName, Path.Combine(TempElementFolder, i.ToString()));
        }

        /// <summary>
        /// The calling thread's UI culture is captured and passed into the task, so localized busy
        /// text and messages follow the user interface language. A missing file starts nothing and
        /// shows no message.
        /// </summary>
        private static void Load(String fileName, String tempFolder)
        {
            CultureInfo uiCulture;
            if (File.Exists(fileName))
            {
                uiCulture = Thread.CurrentThread.CurrentUICulture;
                Task.Factory.StartNew(() => LoadOnBackgroundThread(fileName, tempFolder, uiCulture));
            }
        }

        /// <summary>
        /// Loads a file to the current scene or element.
        /// </summary>
        /// <param name="fileName">The file path, including the file name, of the file to load.</param>
        /// <param name="tempFolder">The temporary folder path to extract loaded file contents to.</param>
        public static Boolean LoadOnBackgroundThread(String fileName, String tempFolder, CultureInfo uiCulture = null)
        {
            // Runs two phases, unpacking and then processing, each with its own catch and error
            // header. A null uiCulture falls back to the current UI culture.
            Thread.CurrentThread.CurrentUICulture = uiCulture ?? CultureInfo.CurrentUICulture;
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Path.GetFileNameWithoutExtension(fileName));
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).Busy.IsBusy = true;
            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene = true;
            // Captured before processing because ProcessExtractedSceneContents clears IsSceneLoad.
            // A failure thrown after that point would otherwise get the element header during a
            // scene load.
            Boolean localIsSceneLoad = IsSceneLoad;
            try
            {
                TempFolder = Settings.FileRoutines.Load.UnpackageSceneFile(fileName, UserSettings.SelectedProduct, tempFolder);
            }
            catch (Exception ex)
            {
                // Any unpacking failure is reported under the decrypting-file header, whatever its
                // cause.
                return HandleLoadFailure(ex, Properties.Resources.ErrorOccurredDecryptingFile);
            }

            try
            {
                return ProcessExtractedSceneContents();
            }
            catch (Exception ex)
            {
                return HandleLoadFailure(ex, localIsSceneLoad ? Properties.Resources.ErrorOccurredLoadingScene : Properties.Resources.ErrorOccurredLoadingElement);
            }
        }

        /// <summary>
        /// Builds the header, a blank line, then each message along the inner-exception chain. For
        /// example, an exception wrapping one inner exception gives four lines: header, blank,
        /// outer message, inner message. The loading and busy flags are cleared on the UI thread.
        /// It always returns false, so callers can return its result directly.
        /// </summary>
        private static Boolean HandleLoadFailure(Exception ex, string header)
        {
            var sb = new StringBuilder().AppendLine(header).AppendLine();
            while (ex != null)
            {
                sb.AppendLine(ex.Message);
                ex = ex.InnerException;
            }
            ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(sb.ToString());
            Application.Current.Dispatcher.Invoke(() =>
            {
                ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene = false;
                ((ViewProperties)Application.Current.Resources["ViewProperties"]).Busy.IsBusy = false;
            });
            RunFixForAdornerLayerBug(IsSceneLoad);
            return false;
        }

        /// <summary>
        /// Needs both VBOXHD.XML and an images folder in TempFolder; if either is missing, the load
        /// fails with the scene error. The three notice lists are emptied first. Parsing fills
        /// them, and they are shown at the end only after a successful load.
        /// </summary>
        private static Boolean ProcessExtractedSceneContents()
        {
            var hasError = false;
            var isNoPermissionForScene = false;
            // Kept because IsSceneLoad is cleared further down, while the error message built on
            // the UI thread still needs to know which kind of load ran.
            Boolean isScene = IsSceneLoad;
            MathsChannelRenameNotices.Clear();
            CrossProductNotices.Clear();
            UnresolvedObdNotices.Clear();

            if (File.Exists(Path.Combine(TempFolder, "VBOXHD.XML")) && Directory.Exists(Path.Combine(TempFolder, "images")))
            {
                SceneCanvas sc = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
                // Compared afterwards to decide whether an element load actually added a new
                // element.
                var elementCountBeforeSceneLoad = sc.AvailableElements.Count;
                // A copy of the thread's culture is kept so the finally block can restore it after
                // parsing under the invariant culture.
                var currentCulture = new CultureInfo(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture; // this needs to be set to avoid crash when load and save file with US culture 
                var errorMessage = "";
                try
                {
                    List<VciBin> results = LoadSceneFile(Path.Combine(TempFolder, "VBOXHD.XML"), out isNoPermissionForScene, ref errorMessage, UserSettings.SelectedProduct);
                    // A null result, or any warning text in errorMessage, counts as failure. A
                    // missing SCENE.XML is not treated as an error and leaves hasError false.
                    if (results != null && string.IsNullOrWhiteSpace(errorMessage))
                    {
                        if (File.Exists(Path.Combine(TempFolder, "SCENE.XML")))
                        {
                            hasError = !LoadSceneGraphicsFile(Path.Combine(TempFolder, "SCENE.XML"), results, out isNoPermissionForScene, out _, UserSettings.SelectedProduct);
                        }
                    }
                    else
                    {
                        hasError = true;
                    }
                }
                finally
                {
                    // The culture is restored and the extracted XML is removed even when parsing
                    // throws. The exception still reaches LoadOnBackgroundThread's catch.
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                    // Remove extracted xml data - these would be overwritten next load but not on cancelled load.
                    DeleteExtractedSceneXml();
                }
                if (IsSceneLoad) { ((ViewProperties)Application.Current.Resources["ViewProperties"]).Busy.BusyText = string.Format(Properties.Resources.LoadingFile, Path.GetFileNameWithoutExtension(FileToLoad)); }
                // Cleared so that a later load does not inherit this element's position.
                ElementLocation = null;
                if (sc.TemporaryGroup.Count > 0) { Application.Current.Dispatcher.Invoke(() => { sc.AddToGroup.Execute(null); }); }

                // Records which path ran, because IsSceneLoad is cleared inside the scene branch
                // but the final UI step still needs the answer.
                var isSceneLoad = false;

                if (IsSceneLoad)
                {
                    IsSceneLoad = false;
                    // The scene takes its name from the file only on success; for example, loading
                    // "Track.x" names the scene "Track".
                    if (!hasError) { sc.SceneName = Path.GetFileNameWithoutExtension(FileToLoad); }
                    Application.Current.Dispatcher.Invoke(() => { ((ViewProperties)Application.Current.Resources["ViewProperties"]).SetActiveViewToScene.Execute((null)); });

                    isSceneLoad = true;
                }
                else
                {
                    // Only when the element count grew is the last element treated as the loaded
                    // one. It is renamed after the file unless this is a group load, and
                    // IsDefaultElement is set when the file's folder name ends with "Default".
                    if (sc.AvailableElements.Count > elementCountBeforeSceneLoad)
                    {
                        if (!IsGroupLoad)
                        {
                            sc.AvailableElements[sc.AvailableElements.Count - 1].SaveName = GetElementSaveName(sc.AvailableElements[sc.AvailableElements.Count - 1].SaveName, Path.GetFileNameWithoutExtension(FileToLoad));
                        }
                        sc.AvailableElements[sc.AvailableElements.Count - 1].IsDefaultElement = Path.GetDirectoryName(FileToLoad).EndsWith("Default");
                    }
                }
                // The final UI step runs synchronously on the dispatcher. On failure, one message
                // is shown, and the permission message takes precedence over errorMessage. On
                // success, an element load refreshes parameter sources, an undo snapshot is saved,
                // and each non-empty notice list is shown as its own message.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene = false;
                    ((ViewProperties)Application.Current.Resources["ViewProperties"]).Busy.IsBusy = false;
                    if (hasError)
                    {
                        var sb = new StringBuilder();
                        sb.AppendLine(isScene ? Properties.Resources.ErrorOccurredLoadingScene : Properties.Resources.ErrorOccurredLoadingElement);
                        if (isNoPermissionForScene)
                        {
                            sb.AppendLine();
                            sb.AppendLine(Properties.NotTranslated.NoPermissionForScene);
                        }
                        else if (!string.IsNullOrWhiteSpace(errorMessage))
                        {
                            sb.AppendLine(errorMessage);
                        }
                        ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(sb.ToString(), Properties.Resources.Information);
                    }
                    else
                    {
                        if (!isSceneLoad)
                        {
                            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).GetAvailableParameterSources();
                        }
                        Undo.SaveSettings();

                        if (MathsChannelRenameNotices.Count > 0)
                        {
                            // Each notice is the header followed by one item per line.
                            var notice = new StringBuilder(Properties.Resources.MathsChannelsRenamedHeader);
                            foreach (var rename in MathsChannelRenameNotices)
                            {
                                notice.AppendLine();
                                notice.Append(rename);
                            }
                            ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(notice.ToString(), Properties.Resources.Information);
                        }

                        if (CrossProductNotices.Count > 0)
                        {
                            // Any product other than ProductType.HD2 gets the second label.
                            var currentProduct = UserSettings.SelectedProduct == ProductType.HD2 ? "VBOX Video HD2" : "VBOX Video HD1";
                            var notice = new StringBuilder(string.Format(Properties.Resources.CrossProductHeader, currentProduct));
                            foreach (var item in CrossProductNotices)
                            {
                                notice.AppendLine();
                                notice.Append(item);
                            }
                            ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(notice.ToString(), Properties.Resources.Information);
                        }

                        if (UnresolvedObdNotices.Count > 0)
                        {
                            var notice = new StringBuilder(Properties.Resources.UnresolvedObdHeader);
                            foreach (var item in UnresolvedObdNotices)
                            {
                                notice.AppendLine();
                                notice.Append(item);
                            }
                            ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(notice.ToString(), Properties.Resources.Information);
                        }
                    }
                });
                // Dispatcher.Invoke above is synchronous, so the UI updates have finished before
                // automatic updating resumes.
                IsAutoElementUpdateRequired();
                RunFixForAdornerLayerBug(isSceneLoad);
            }
            else
            {
                // Reached when VBOXHD.XML or the images folder is missing. The flags are cleared
                // here directly, and automatic element updating is not restored on this path.
                hasError = true;
                // Remove leftover extracted xml data on failure to avoid stale files interfering with next load.
                DeleteExtractedSceneXml();
                ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene = false;
                ((ViewProperties)Application.Current.Resources["ViewProperties"]).Busy.IsBusy = false;
                ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(Properties.Resources.ErrorOccurredLoadingScene, Properties.Resources.Information);
            }
            // True only when both XML files parsed and permission was granted.
            return !hasError;
        }

        /// <summary>
        /// Deletes the extracted VBOXHD.XML and SCENE.XML files left in the temporary folder after a
        /// scene load has been processed. Images are not deleted here.
        /// </summary>
        private static void DeleteExtractedSceneXml()
        {
            // Each file is attempted separately and failures are ignored, so a locked VBOXHD.XML
            // does not stop SCENE.XML from being removed.
            foreach (string filename in new[] { "VBOXHD.XML", "SCENE.XML" })
            {
                try
                {
                    string path = Path.Combine(TempFolder, filename);
                    if (File.Exists(path)) { File.Delete(path); }
                }
                catch { /* best effort */ }
            }
        }

        /// <summary>
        /// Returns newName, the file name, unless an element already has that save name, compared
        /// ignoring case; in that case the element keeps name. For example, file "Speed" with an
        /// existing element "speed" keeps the original save name.
        /// </summary>
        private static string GetElementSaveName(string name, string newName)
        {
            Boolean nameInUse = false;
            foreach (Element element in ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements.Where(e => string.Equals(e.SaveName, newName, StringComparison.OrdinalIgnoreCase)))
            {
                nameInUse = true;
                break;
            }

            if (!nameInUse)
            {
                return newName;
            }

            return name;
        }

        /// <summary>
        /// Parses only a root named RLCFG; any other root returns an empty list, not null. Children
        /// are handled in document order, and when several unitcfg or securecfg children exist, the
        /// last one's result is returned. Warnings from unit config loading are appended to
        /// errorMessage.
        /// </summary>
        private static List<VciBin> LoadSceneFile(XElement xE, Boolean isUndo, out Boolean isNoPermissionForScene, ref String errorMessage, ProductType product)
        {
            isNoPermissionForScene = false;
            List<VciBin> results = new List<VciBin>();
            if (string.Equals(xE.Name.LocalName, "RLCFG"))
            {
                // Constructing a Version validates the attribute. A malformed value throws, and
                // the Stream and file overloads catch it, show its message and return null.
                if (xE.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "version")) is { } version)
                {
                    var _ = new Version(version.Value);
                }

                if (xE.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, "software_version")) is { } softwareVersion)
                {
                    // Splits on 'V', '.' and 'b' with empty entries removed, so "V1.2b3" yields
                    // ["1", "2", "3"]. Only a three-part result is checked, and int.Parse throws
                    // on a part that is not a number.
                    var versionParts = softwareVersion.Value.Split(new[] { 'V', '.', 'b' }, StringSplitOptions.RemoveEmptyEntries);

                    if (versionParts.Length == 3)
                    {
                        var major = int.Parse(versionParts[0]);
                        var minor = int.Parse(versionParts[1]);
                        var build = int.Parse(versionParts[2]);
                        var _ = new Version(major, minor, build);
                    }
                }

                // Starts at 0.0 and is passed to LoadTargets when a targets child is present.
                var fileFormat = new Version();

                var sceneSettings = (ISceneSettings)Application.Current.Resources["SceneCanvas"];
                var settingsWarnings = new List<string>();
                var loadCallbacks = new WpfLoadCallbacks(isUndo, settingsWarnings);

                foreach (var o in xE.Elements())
                {
                    switch (o.Name.LocalName)
                    {
                        case "targets":
                            // Targets are read only when the last extracted folder lies under
                            // TempSceneFolder, not when it is an element's numbered folder.
                            if (!string.IsNullOrEmpty(TempFolder) && TempFolder.StartsWith(TempSceneFolder))
                            {
                                LoadTargets(o, ref fileFormat);
                            }
                            break;
                        case "unitcfg":
                            // The unit config is loaded, then any maths channels it defined are
                            // merged into the application's equations.
                            results = Settings.FileRoutines.Load.LoadUnitConfig(o, sceneSettings, product, settingsWarnings, IsSceneLoad, loadCallbacks);
                            PopulateMathsChannelEquations(sceneSettings);
                            break;
                        case "securecfg":
                            {
                                // A securecfg child without a user attribute is skipped entirely
                                // and leaves results unchanged.
                                if (o.Attribute("user") is { } userAttribute)
                                {
                                    var user = userAttribute.Value;
                                    results = Settings.FileRoutines.Load.LoadUnitConfig(o, sceneSettings, product, settingsWarnings, IsSceneLoad, loadCallbacks);
                                    PopulateMathsChannelEquations(sceneSettings);

                                    var generalSettings = (GeneralSettings)Application.Current.Resources["GeneralSettings"];

                                    // The customer is set from the user value before the
                                    // permission check, so it changes even when that check then
                                    // fails.
                                    if (string.Equals(user, CustomerLock.DormevioDemon.ConfigFileValue()))
                                    {
                                        generalSettings.Customer = CustomerLock.DormevioDemon;
                                    }

                                    if (string.Equals(user, CustomerLock.GR.ConfigFileValue()))
                                    {
                                        generalSettings.Customer = CustomerLock.GR;
                                    }

                                    // A user value that differs from the supported customer's
                                    // config value discards the loaded results. The null return
                                    // makes every caller treat the scene as failed, with the
                                    // no-permission message.
                                    if (!string.Equals(user, ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).SupportedCustomer.ConfigFileValue()))
                                    {
                                        isNoPermissionForScene = true;
                                        results = null;
                                    }
                                }
                                break;
                            }
                        default:
                            ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show("LoadScene XElement not recognised - " + o.Name.LocalName);
                            break;
                    }
                }

                foreach (var warning in settingsWarnings)
                {
                    // Warnings are joined with newlines after any existing text. For example, an
                    // empty errorMessage with warnings W1 and W2 becomes "W1", a newline, then
                    // "W2".
                    errorMessage = string.IsNullOrEmpty(errorMessage) ? warning : errorMessage + System.Environment.NewLine + warning;
                }
            }

            return results;
        }

        /// <summary>
        /// Adds the maths channels loaded from a file to the application's maths channel equations.
        /// Channels that already exist with the same name and expression are skipped; an added channel
        /// whose name is already taken is renamed with a numeric suffix and a notice is recorded.
        /// </summary>
        /// <param name="sceneSettings">The scene settings receiving the imported definitions.</param>
        private static void PopulateMathsChannelEquations(ISceneSettings sceneSettings)
        {
            // Returns early when nothing was loaded. Otherwise the merge runs on the UI thread,
            // and the loaded list is cleared afterwards so a later call cannot import the same
            // channels again.
            if (sceneSettings.LoadedMathsChannels.Count == 0)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                var mathsChannels = (MathsChannelSettings)Application.Current.Resources["MathsChannelSettings"];
                foreach (var loaded in sceneSettings.LoadedMathsChannels)
                {
                    // A channel is skipped only when both name and English expression match,
                    // compared ordinally. The same name with a different expression is added and
                    // then renamed.
                    if (mathsChannels.Equations.Any(e => string.Equals(e.Name, loaded.Name) && string.Equals(e.EnglishFormattedExpression, loaded.EnglishFormattedExpression)))
                    {
                        continue;
                    }

                    var imported = new MathsChannelEquation(loaded.Name, loaded.EnglishFormattedExpression, loaded.ElementsUsed)
                    {
                        Units = loaded.Units
                    };
                    mathsChannels.Equations.Add(imported);

                    // Tries originalName_1, originalName_2 and so on until IsNameAvailable accepts
                    // one. For example, with Speed and Speed_1 taken, the channel becomes Speed_2,
                    // and a notice pairs the old and new names.
                    if (!MathsChannelEquation.IsNameAvailable(imported.Name, new[] { imported }))
                    {
                        var originalName = imported.Name;
                        var suffix = 1;
                        string renamed;
                        do
                        {
                            renamed = $"{originalName}_{suffix++}";
                        } while (!MathsChannelEquation.IsNameAvailable(renamed, new[] { imported }));

                        imported.Name = renamed;
                        MathsChannelRenameNotices.Add(string.Format(Properties.Resources.MathsChannelRenamedItem, originalName, renamed));
                    }
                }
            });

            sceneSettings.LoadedMathsChannels.Clear();
        }

        /// <summary>
        /// Used by undo, so it parses with isUndo set to true. Any exception, including malformed
        /// XML, is shown as a notice and returns null, which callers treat as failure.
        /// </summary>
        private static List<VciBin> LoadSceneFile(Stream stream, out Boolean isNoPermissionForScene, ref String errorMessage, ProductType product)
        {
            var results = new List<VciBin>();
            isNoPermissionForScene = false;

            try
            {
                results = LoadSceneFile(XElement.Load(stream), true, out isNoPermissionForScene, ref errorMessage, product);
            }
            catch (Exception ex)
            {
                ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(ex.Message);
                results = null;
            }

            return results;
        }


        /// <summary>
        /// Loads the scene settings from the provided file.
        /// </summary>
        /// <param name="fileName">The file to load scene settings from.</param>
        /// <returns>The loaded VCI bins, or null if the file could not be loaded.</returns>
        private static List<VciBin> LoadSceneFile(String fileName, out Boolean isNoPermissionForScene, ref String errorMessage, ProductType product)
        {
            // Used for extracted files, so it parses with isUndo set to false. Error handling is
            // the same as in the Stream overload.
            var results = new List<VciBin>();
            isNoPermissionForScene = false;

            try
            {
                results = LoadSceneFile(XElement.Load(fileName), false, out isNoPermissionForScene, ref errorMessage, product);
            }
            catch (Exception ex)
            {
                ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(ex.Message);
                results = null;
            }
            return results;
        }

        /// <summary>
        /// Returns false with a null name list when the root is not RLCFG. The callbacks object
        /// receives the VCI bins and collects the placed element names and the permission flag.
        /// Each warning is shown as a separate notice on the UI thread. Otherwise it returns false
        /// only when permission is missing.
        /// </summary>
        private static Boolean LoadSceneGraphicsFile(XElement xE, List<VciBin> vciBins, bool isUndo, out bool isNoPermissionForScene, out System.Collections.Generic.List<string> elementsInScene, ProductType product)
        {
            elementsInScene = null;
            isNoPermissionForScene = false;
            if (!string.Equals(xE.Name.LocalName, "RLCFG")) return false;

            var sceneSettings = (ISceneSettings)Application.Current.Resources["SceneCanvas"];
            var warnings = new List<string>();
            var loadCallbacks = new WpfLoadCallbacks(isUndo, warnings)
            {
                VciBins = vciBins
            };

            Settings.FileRoutines.Load.SceneXmlSettings(xE, sceneSettings, product, warnings, loadCallbacks);
            elementsInScene = loadCallbacks.ElementsInScene;
            isNoPermissionForScene = loadCallbacks.NoPermissionForScene;

            if (warnings.Count > 0)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (var warning in warnings)
                    {
                        ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(warning);
                    }
                });
            }
            return !isNoPermissionForScene;
        }

        private static Boolean LoadSceneGraphicsFile(Stream stream, List<VciBin> vciBins, out bool isNoPermissionForScene, out System.Collections.Generic.List<string> elementsInScene, ProductType product)
        {
            isNoPermissionForScene = false;
            elementsInScene = null;
            var rtnValue = true;


            try
            {
                // Any exception gives false without a notice. The out values then keep their
                // defaults, false and null.
                rtnValue = LoadSceneGraphicsFile(XElement.Load(stream), vciBins, true, out isNoPermissionForScene, out elementsInScene, product);
            }
            catch
            {
                rtnValue = false;
            }

            return rtnValue;
        }

        private static Boolean LoadSceneGraphicsFile(String fileName, List<VciBin> vciBins, out bool isNoPermissionForScene, out System.Collections.Generic.List<string> elementsInScene, ProductType product)
        {
            isNoPermissionForScene = false;
            elementsInScene = null;
            var rtnValue = true;


            try
            {
                // Same as the Stream overload, but with isUndo set to false. An exception gives
                // false silently, with defaults in the out values.
                rtnValue = LoadSceneGraphicsFile(XElement.Load(fileName), vciBins, false, out isNoPermissionForScene, out elementsInScene, product);
            }
            catch
            {
                rtnValue = false;
            }

            return rtnValue;
        }

        /// <summary>
        /// Loads the scene settings from the provided element holding the targets from a .RLCFG file.
        /// </summary>
        /// <param name="targetsElement">The element holding the targets from a .RLCFG file</param>
        /// <param name="fileFormat">Receives the file format version of the first target, if present.</param>
        private static void LoadTargets(XElement targetsElement, ref Version fileFormat)
        {
            // Only the first target child and its filefmt attribute are read. Version.TryParse
            // sets fileFormat to null when the value cannot be parsed.
            if (targetsElement.Elements().FirstOrDefault(a => string.Equals(a.Name.LocalName, "target")) is { } target &&
                target.Attributes().FirstOrDefault(at => string.Equals(at.Name.LocalName, "filefmt")) is { } format)
            {
                System.Version.TryParse(format.Value, out fileFormat);
            }
        }

        #endregion
    }
}
