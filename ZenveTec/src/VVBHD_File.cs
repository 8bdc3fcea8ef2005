/*
 * Loads scene sections from XML into the application's shared resources, and saves scenes,
 * elements and groups as packaged files, with everything reached through
 * Application.Current.Resources keys such as "SceneCanvas". The loaders hand parsing to
 * FileRoutines.Load and pass the warnings it collects to the load notification. SaveScene,
 * SaveElement and SaveGroup all lead to Save, which starts a task that queues
 * SaveOnBackgroundThread on the dispatcher. That method picks the target folder, writes XML into
 * TempSaveFolder, packages it, moves the package out and records it in the library, while
 * SaveSnapShot builds the same XML in memory as one length-prefixed stream. The save steps share
 * static state (RequiredSaveFolder, NewEncryptedFileName, CloseOnSave) and switch the thread
 * culture to invariant while XML is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Racelogic.CanGateway;
using Racelogic.Core;
using Racelogic.DataSource;
using ZenveTec.Settings;
using ZenveTec.Properties;

namespace ZenveTec
{
    internal static partial class VVBHD
    {
        #region File
        #region File Loading

        /// <summary>
        /// The loader fills the warnings list rather than stopping, and each warning is then shown
        /// as its own notification in the order the loader added it; unlike LoadVBox, no dispatcher
        /// call wraps these notifications.
        /// </summary>
        private static void LoadVbController(XElement vbControllerElement)
        {
            ISceneSettings sceneSettings = (ISceneSettings)Application.Current.Resources["SceneCanvas"];
            List<string> warnings = new List<string>();
            ZenveTec.Settings.FileRoutines.Load.VbController(vbControllerElement, sceneSettings, warnings);
            foreach (string warning in warnings)
            {
                ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(warning);
            }
        }

        /// <summary>
        /// Parsing runs on the calling thread; only the warning notifications and handing the split
        /// points to LapTimingProperties go through a blocking dispatcher Invoke, so the method
        /// returns after they are applied. vciBins is passed straight to the loader.
        /// </summary>
        private static void LoadVBox(XElement vboxElement, List<VciBin> vciBins)
        {
            ISceneSettings sceneSettings = (ISceneSettings)Application.Current.Resources["SceneCanvas"];
            List<String> warnings = new List<string>();
            List<SplitPoint> splits = ZenveTec.Settings.FileRoutines.Load.VBox(vboxElement, sceneSettings, vciBins, warnings);
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (string warning in warnings)
                {
                    ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(warning, "VBox Load Warning");
                }
                ((LapTimingProperties)Application.Current.Resources["LapTimingProperties"]).SetSplits(splits);                
            });
        }

        /// <summary>
        /// A null element means there are no video mappings and nothing happens; otherwise all the
        /// work runs inside one dispatcher Invoke, since it changes scene elements.
        /// </summary>
        private static void LoadVideoMappings(XElement videoMappings)
        {
            if (videoMappings != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ISceneSettings sceneSettings = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
                    List<string> warnings = new List<string>();
                    foreach (ZenveTec.Settings.FileRoutines.Load.VideoMappingData data in ZenveTec.Settings.FileRoutines.Load.VideoMappings(videoMappings, sceneSettings, warnings))
                    {
                        // Each mapping is applied to every PiP element whose Index equals the
                        // mapping's CameraIndex; if no element has that index the mapping is
                        // skipped silently, including the camera warning below.
                        foreach (
                            PictureInPictureElement element in
                                ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements.Where(
                                    p =>
                                    p.ElementType == ElementType.PiP &&
                                    ((PictureInPictureElement)p).Index == data.CameraIndex))
                        {
                            // IsInitialising is true only while the input region is set and the
                            // camera check runs, and is set back to false for every matching
                            // element whatever its camera index.
                            element.IsInitialising = true;
                            element.SetInputRegion(data.InputRegion);
                            // Cameras 1 and 2 need nothing more; any other index, e.g. 3, shows
                            // "Camera 3 not handled." once per matching element, after its region
                            // has already been set.
                            switch (data.CameraIndex)
                            {
                                case 1:
                                case 2:
                                    break;
                                default:
                                    ((ILoadUserNotification)Application.Current.Resources["LoadUserNotification"]).Show(String.Format("Camera {0} not handled.", data.CameraIndex));
                                    break;
                            }
                            element.IsInitialising = false;
                        }
                    }
                });
            }


        }
        #endregion

        #region File Saving

        /// <summary>
        /// Both extension helpers forward to FileRoutines with the product type, so scene and
        /// element files can carry different extensions per product; SaveOnBackgroundThread picks
        /// one by whether element and group are both null.
        /// </summary>
        internal static string SceneFileExtension(ProductType selectedProduct)
        {
            return ZenveTec.Settings.FileRoutines.SceneFileExtension(selectedProduct);
        }


        internal static string ElementFileExtension(ProductType selectedProduct)
        {
            return ZenveTec.Settings.FileRoutines.ElementFileExtension(selectedProduct);
        }

        /// <summary>
        /// Set by SaveOnBackgroundThread before any file is written, then read back for the backup,
        /// the package move, the thumbnail and the library entry; being static, it holds the folder
        /// of the latest save.
        /// </summary>
        private static string RequiredSaveFolder { get; set; }

        /// <summary>
        /// Builds the whole save in memory without touching disk, passing null where
        /// SaveOnBackgroundThread passes the element or group CAN signals and maths channels. The
        /// thread culture is switched to invariant for the XML writing, and the finally block
        /// restores it even when building throws.
        /// </summary>
        internal static MemoryStream SaveSnapShot()
        {

            var currentLocalThreadCulture = new System.Globalization.CultureInfo(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture; // Non-localised

            try
            {
                List<VciBin> vciBins = new List<VciBin>();
                // vciBins comes back as an out value and is handed to the scene XML writer, so the
                // VBOXHD XML step must run first.
                MemoryStream vbHdXml = ZenveTec.Settings.FileRoutines.Save.VBoxHdXml(((About)Application.Current.Resources["About"]).Version,
                            ((About)Application.Current.Resources["About"]).VehicleCanDataBaseVersion,
                            ((About)Application.Current.Resources["About"]).CircuitDataBaseVersion,
                            false,
                            (SceneCanvas)Application.Current.Resources["SceneCanvas"],
                            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).DataLoggerExtraChannels,
                            null,
                            null,
                            GetOledFlags(((SceneCanvas)Application.Current.Resources["SceneCanvas"]).CanSettings.OledOverCan?.IsEnabled ?? false), out vciBins, UserSettings.SelectedProduct);

                MemoryStream sceneXml = SaveSceneXmlSnapShot((SceneCanvas)Application.Current.Resources["SceneCanvas"], vciBins, UserSettings.SelectedProduct);
                MemoryStream returnData = new MemoryStream();


                // Stores the first stream's length as four bytes, most significant first. For a
                // length of 0x00012345 the loop puts 0x45 at index 3, shifts to 0x123, puts 0x23
                // at index 2, then 0x01 and 0x00, giving 00 01 23 45.
                byte[] vbHdLengthBytes = new byte[4];
                uint vbHdLength = (uint)vbHdXml.Length;
                for (int i = 3; i >= 0; i--)
                {
                    vbHdLengthBytes[i] = (byte)vbHdLength;
                    vbHdLength >>= 8;
                }
                returnData.Write(vbHdLengthBytes, 0, 4);
                // The prefix, the VBOXHD XML and the scene XML are appended in that order, so the
                // prefix tells a reader where the scene XML starts.
                return (MemoryStream)returnData.Append(vbHdXml).Append(sceneXml);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = currentLocalThreadCulture; // Return back to what it was...
            }
        }

        /// <summary>
        /// Scene saves pass no element and no group; those two nulls are what every later step uses
        /// to choose scene folders, the scene extension and the scene thumbnail. Only scenes can be
        /// exported or ask for online scene images.
        /// </summary>
        internal static void SaveScene(bool isExport, string newName, bool createBackup, bool onlineSceneCreatorImagesRequired)
        {
            Save(newName, null, null, isExport, createBackup, onlineSceneCreatorImagesRequired);
        }

        /// <summary>
        /// A null element is rejected here because, with a null group, Save would treat it as a
        /// request to save the whole scene.
        /// </summary>
        internal static void SaveElement(Element element, string newName, bool createBackup)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            Save(newName, element, null, false, createBackup, false);
        }

        /// <summary>
        /// The group holds WeakReference entries whose Target is cast to Element when its CAN
        /// signals and maths channels are gathered.
        /// </summary>
        internal static void SaveGroup(List<WeakReference> group, string newName, bool createBackup)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }
            Save(newName, null, group, false, createBackup, false);
        }

        /// <summary>
        /// Returns at once: Task.Run only moves the queuing off the caller, and the bool result of
        /// SaveOnBackgroundThread is dropped on this path.
        /// </summary>
        private static void Save(string newName, Element element, List<WeakReference> group, bool isExport, bool createBackup, bool onlineSceneCreatorImagesRequired)
        {
            Task.Run(() =>
            {
                DeleteTemporarySaveFolder(newName, element, group, isExport, createBackup, onlineSceneCreatorImagesRequired);
            });
        }

        /// <summary>
        /// SaveOnBackgroundThread runs on the dispatcher thread: Invoke queues it at Background
        /// priority and blocks the task until the whole save has finished.
        /// </summary>
        private static void DeleteTemporarySaveFolder(string newName, Element element, List<WeakReference> group, bool isExport, bool createBackup, bool onlineSceneCreatorImagesRequired)
        {
            Application.Current.Dispatcher.Invoke(
            () =>
            {
                SaveOnBackgroundThread(newName, element, group, isExport, createBackup, onlineSceneCreatorImagesRequired);
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// The default flags are always set; the delta speed and lap distance flags depend on OLED
        /// over CAN or on elements that show those values.
        /// </summary>
        private static ZenveTec.Settings.OledFlags GetOledFlags(bool isOledCanEnabled)
        {
            ZenveTec.Settings.OledFlags returnValue = ZenveTec.Settings.OledFlags.Default;

            if (isOledCanEnabled)
            {
                returnValue |= ZenveTec.Settings.OledFlags.DeltaV;
                returnValue |= ZenveTec.Settings.OledFlags.LapDistance;
            }
            else
            {
                // With OLED over CAN off, only elements whose parameter is an
                // OledParameterSourceType count; e.g. one DeltaV element and none for lap distance
                // gives Default | DeltaV, and other OLED values add nothing.
                foreach (Element oledElement in ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements.Where(e =>
                {
                    if (e.Parameter.Parameter is OledParameterSourceType)
                    {
                        OledParameterSourceType oledParameter = (OledParameterSourceType)e.Parameter.Parameter;
                        return true;
                    }
                    return false;
                }))
                {
                    if ((OledParameterSourceType)oledElement.Parameter.Parameter == OledParameterSourceType.DeltaV)
                    {
                        returnValue |= ZenveTec.Settings.OledFlags.DeltaV;

                    }
                    else if ((OledParameterSourceType)oledElement.Parameter.Parameter == OledParameterSourceType.LapDistance)
                    {
                        returnValue |= ZenveTec.Settings.OledFlags.LapDistance;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Writes to TempSaveFolder, packages there, then moves the package to the target folder;
        /// returns false when the target is read-only or packaging fails.
        /// </summary>
        internal static bool SaveOnBackgroundThread(string newName, Element element, List<WeakReference> group, bool isExport, bool createBackup, bool onlineSceneCreatorImagesRequired)
        {

            // Both cultures switch to invariant. The UI culture is restored right after the target
            // folder is chosen, so only the LocalisedString(false) calls run under it; the data
            // culture stays invariant through the XML writing and is restored before packaging, or
            // straight away when saving is refused.
            var currentLocalThreadCulture = new System.Globalization.CultureInfo(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            var currentLocalThreadUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture; // Non-localised
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture; // Non-localised


            ViewProperties viewProperties = (ViewProperties)Application.Current.Resources["ViewProperties"];
            ViewType currentView = viewProperties.ActiveView;
            // The switch to the scene view goes through the dispatcher; the view in use is kept in
            // currentView and restored at the end whatever the save result.
            Application.Current.Dispatcher.Invoke(() =>
            {
                viewProperties.ActiveView = ViewType.Scene;

            });

            // Target folders sit under the library location and its video format folder: an
            // element goes to its own type's folder and a group to the Group folder, each with a
            // "User" subfolder.
            string requiredFolder = Path.Combine(LibraryElement.FolderLocation, LibraryElement.VideoFormatFolder);
            if (element != null)
            {
                requiredFolder = Path.Combine(requiredFolder, element.ElementType.LocalisedString(false), "User");
            }
            else if (group != null)
            {
                requiredFolder = Path.Combine(requiredFolder, ElementType.Group.LocalisedString(false), "User");
            }
            else
                try
                {
                    // For scenes only, CloseApplicationOnSave moves into CloseOnSave and is
                    // cleared, so the request applies to this save alone. An export saves in the
                    // directory of newName; otherwise the Scene/User folder is used. If this step
                    // throws, the empty catch lets the save go on with the folder built so far.
                    CloseOnSave = CloseApplicationOnSave;
                    CloseApplicationOnSave = false;
                    requiredFolder = isExport ? Path.GetDirectoryName(newName) : Path.Combine(requiredFolder, ElementType.Scene.LocalisedString(false), "User");


                }
                catch
                {
                }
            System.Threading.Thread.CurrentThread.CurrentUICulture = currentLocalThreadUICulture; // Culture back to local user...

            // CreateDirectory also makes any missing parent folders, so one call covers the whole
            // nested path.
            if (!Directory.Exists(requiredFolder))
            {
                Directory.CreateDirectory(requiredFolder);
            }


            RequiredSaveFolder = requiredFolder;
            // e.g. a scene named "Track" gets the scene extension appended to "Track". When
            // newName is a rooted path, Path.Combine with RequiredSaveFolder or TempSaveFolder
            // returns it unchanged, so the checks and the package then point at that path
            // directly.
            NewEncryptedFileName = newName + ((element == null) && (group == null) ? SceneFileExtension(UserSettings.SelectedProduct) : ElementFileExtension(UserSettings.SelectedProduct));

            bool allowSave = true;
            // An existing read-only file blocks the save with a "Read only" notice; otherwise,
            // with createBackup, it is first copied to the same path with its extension changed to
            // .BAK, overwriting any earlier backup.
            if (File.Exists(Path.Combine(RequiredSaveFolder, NewEncryptedFileName)))
            {
                if ((File.GetAttributes(Path.Combine(RequiredSaveFolder, NewEncryptedFileName)) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    ((ISaveUserNotification)Application.Current.Resources["SaveUserNotification"]).Show("Read only");
                    allowSave = false;
                }
                else if (createBackup)
                {
                    File.Copy(Path.Combine(RequiredSaveFolder, NewEncryptedFileName), Path.ChangeExtension(Path.Combine(RequiredSaveFolder, NewEncryptedFileName), ".BAK"), true);
                }
            }

            bool saveResult = false;
            List<VciBin> vciBins = new List<VciBin>();
            // Busy text and IsBusy are set here; IsBusy is cleared after the if/else whether or
            // not saving was allowed.
            if (allowSave)
            {
                viewProperties.Busy.BusyText = String.Format(Resources.SavingFile, Path.GetFileNameWithoutExtension(newName));
                viewProperties.Busy.IsBusy = true;

                // The XML routines write into the temp folder; for an element or group, the CAN
                // signals and maths channels passed are limited to the ones its elements use,
                // while for a scene both helpers return null.
                Directory.CreateDirectory(TempSaveFolder);

                ZenveTec.Settings.FileRoutines.Save.VBoxHdXml(TempSaveFolder, ((About)Application.Current.Resources["About"]).Version,
                            ((About)Application.Current.Resources["About"]).VehicleCanDataBaseVersion,
                            ((About)Application.Current.Resources["About"]).CircuitDataBaseVersion,
                            false,
                            (SceneCanvas)Application.Current.Resources["SceneCanvas"],
                            ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).DataLoggerExtraChannels,
                            GetElementOrGroupCanSignals(element, group, UserSettings.SelectedProduct),
                            GetElementOrGroupMathsChannels(element, group),
                            GetOledFlags(((SceneCanvas)Application.Current.Resources["SceneCanvas"]).CanSettings.OledOverCan?.IsEnabled ?? false), out vciBins, UserSettings.SelectedProduct);

                SaveSceneXml(TempSaveFolder, (SceneCanvas)Application.Current.Resources["SceneCanvas"],
                            element, group, vciBins, false, UserSettings.SelectedProduct);

                // For online scene creator output, a desktop folder named newName is deleted and
                // remade, filled with a copy of the temp folder minus VBOXHD.XML, given a
                // thumbnail at OnlineSceneImageScaleFactor and a SceneImages subfolder of images,
                // and Explorer is opened with /select on that subfolder.
                if (onlineSceneCreatorImagesRequired)
                {
                    string folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), newName);
                    if (Directory.Exists(folder))
                    {
                        Directory.Delete(folder, true);
                    }
                    Directory.CreateDirectory(folder);
                    CopyFolders(new DirectoryInfo(TempSaveFolder), new DirectoryInfo(folder));

                    if (File.Exists(Path.Combine(folder, "VBOXHD.XML")))
                    {
                        File.Delete(Path.Combine(folder, "VBOXHD.XML"));
                    }

                    GenerateThumbnailImage(newName, element, group, isExport, folder, OnlineSceneImageScaleFactor);
                    folder = Path.Combine(folder, "SceneImages");
                    Directory.CreateDirectory(folder);

                    GenerateOnlineSceneCreatorThumbnailImages(newName, folder);

                    var explorerStartInfo = new System.Diagnostics.ProcessStartInfo("explorer.exe");
                    explorerStartInfo.ArgumentList.Add("/select,");
                    explorerStartInfo.ArgumentList.Add(folder);
                    System.Diagnostics.Process.Start(explorerStartInfo);

                }

                viewProperties.Busy.BusyText = Resources.CompressingFiles;

                // Restored before packaging, so PackageSceneFile and the thumbnail and library
                // steps run in the user's culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = currentLocalThreadCulture; // Change back!

                ProductType selectedProduct = UserSettings.SelectedProduct;
                // Packages the contents of TempSaveFolder into NewEncryptedFileName inside it; a
                // false result skips the thumbnail, the close and every post-save update below,
                // though the move and the folder delete still run.
                saveResult = ZenveTec.Settings.FileRoutines.PackageSceneFile(TempSaveFolder, Path.Combine(TempSaveFolder, NewEncryptedFileName), selectedProduct);

                if (saveResult)
                {
                    viewProperties.Busy.BusyText = Resources.GeneratingThumbnailImage;
                    // The thumbnail is written next to the package at default scale, named newName
                    // plus ".PNG".
                    GenerateThumbnailImage(newName, element, group, isExport, RequiredSaveFolder, null);
                }

                viewProperties.Busy.BusyText = String.Format(Resources.SavingFile, Path.GetFileNameWithoutExtension(NewEncryptedFileName));

                // Only the packaged file is moved: the XML, images and tar it holds are deleted
                // with the folder. An export is packaged straight to the card, so none is found.
                string[] files = Directory.GetFiles(TempSaveFolder, Path.GetFileName(NewEncryptedFileName));
                // File.Move without overwrite fails when dest exists, so any old file is deleted
                // first; the earlier .BAK copy is the only backup kept.
                for (int i = 0; i < files.Length; i++)
                {
                    string dest = Path.Combine(RequiredSaveFolder, Path.GetFileName(files[i]));

                    if (File.Exists(dest))
                    {
                        File.Delete(dest);

                    }
                    File.Move(files[i], dest);
                }
                // The recursive delete removes everything written to the temp folder, also after a
                // failed package.
                Directory.Delete(TempSaveFolder, true);

            }
            else
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = currentLocalThreadCulture; // Change back!
            }

            viewProperties.Busy.IsBusy = false;
            // When a close was requested and the save succeeded, change flags are cleared and the
            // main window closes on the dispatcher; otherwise the view is refreshed and
            // CloseOnSave is reset so a later save does not close the window.
            if (CloseOnSave && saveResult)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).ClearHasChanged();
                    Application.Current.MainWindow.Close();

                });
            }
            else
            {
                IsAutoElementUpdateRequired();
                RunFixForAdornerLayerBug(false);
                CloseOnSave = false;
            }

            if (saveResult)
            {
                if (element == null && group == null)
                {
                    SceneCanvas sceneInfo = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
                    // CanSettings.HasChanged is read before sceneInfo.ClearHasChanged runs, so the
                    // check sees the state from before this save's flag reset.
                    Boolean resetCgSettings = ((CanSettings)Application.Current.Resources["CanSettings"]).HasChanged;

                    sceneInfo.ClearHasChanged();
                    // Any extension is stripped, e.g. "Track.abc" becomes "Track", and that name
                    // becomes the scene name and the library entry below; element saves keep
                    // newName as given.
                    newName = Path.GetFileNameWithoutExtension(newName);
                    ((SceneCanvas)sceneInfo).SceneName = newName;
                    // Only when CAN settings changed and the scene uses the CAN gateway is the
                    // information box shown; answering OK opens the gateway file step, with this
                    // save's vciBins passed along.
                    if (resetCgSettings && (sceneInfo.CanSettings.UseCanGateway))
                    {
                        if (Application.Current.Dispatcher.Invoke(new Func<bool>(() =>
                        {
                            return ActiproSoftware.Windows.Controls.ThemedMessageBox.Show(Application.Current.MainWindow, ZenveTec.Properties.NotTranslated.NewCanGatewaySettingsFileRequired, Resources.Information, MessageBoxButton.OK) == MessageBoxResult.OK;
                        })))
                        {
                            CreateCanGatewayConfigFile(sceneInfo.CanSettings, vciBins);
                        }
                    }

                    // PiP elements keep their own change flags, which are cleared one by one here.
                    foreach (PictureInPictureElement element2 in sceneInfo.AvailableElements.Where(i => i.ElementType == ElementType.PiP).Cast<PictureInPictureElement>())
                    {
                        element2.ClearHasChanged();
                    }
                }
                else
                {
                    if (element != null)
                    {
                        element.SaveName = newName;
                    }
                }
                ((SavedLibrary)Application.Current.Resources["Library"]).AddElement(
                    Path.Combine(RequiredSaveFolder,
                    newName +
                                        ((element == null) && (group == null)
                                            ? SceneFileExtension(UserSettings.SelectedProduct)
                                            : ElementFileExtension(UserSettings.SelectedProduct))));
            }

            // Restores the view captured at the start through the dispatcher, whatever the save
            // result.
            Application.Current.Dispatcher.Invoke(() =>
            {
                viewProperties.ActiveView = currentView;
            });

            return saveResult;
        }

        /// <summary>
        /// The folder dialog runs inside a dispatcher Invoke; the first ready removable drive whose
        /// label is "cangateway" in any letter case becomes its start folder and is remembered in
        /// canGatewayFolder.
        /// </summary>
        private static void CreateCanGatewayConfigFile(Settings.CanSettings canSettings, List<VciBin> vciBins)
        {
            string folder = null;
            string canGatewayFolder = null;
            Application.Current.Dispatcher.Invoke(() =>
            {
                using (Racelogic.WPF.Controls.FolderBrowserDialog dialog = new Racelogic.WPF.Controls.FolderBrowserDialog(ZenveTec.Properties.NotTranslated.SelectLocationForCanGatewayFile))
                {
                    foreach (var drive in DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Removable && d.IsReady && String.Equals(d.VolumeLabel.ToLower(), "cangateway")))
                    {
                        dialog.InitialDirectory = drive.Name;
                        canGatewayFolder = drive.Name;
                        break;
                    }

                    if (dialog.ShowDialog().Value)
                    {
                        folder = dialog.FileName;
                    }
                }
            });


            // A cancelled dialog leaves folder null, and nothing is written.
            if (!String.IsNullOrEmpty(folder))
            {
                string tempFolder = folder;
                // Choosing exactly that drive's root, such as "E:\", writes first to a new
                // GUID-named temp folder and copies the file over afterwards; any other choice
                // writes straight into the chosen folder.
                if (String.Equals(folder, canGatewayFolder))
                {
                    tempFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                    Directory.CreateDirectory(tempFolder);
                }

                // The content pairs the Racelogic bus, at the Melmevo baud rate, with the vehicle
                // bus built from its baud rate, acknowledge and termination settings.
                var racelogicBusSettings = new DefaultRacelogicBusSettings(canSettings.MelmevoBaudRate);
                var racelogicCanBusContentProvider = new DefaultRacelogicCanBusContentProvider(racelogicBusSettings);
                var vehicleBusSettings = new VehicleBusSettings(canSettings.BaudRate, canSettings.SendAcknowledge, canSettings.IsTerminated, null);
                var vehicleCanBusContentProvider = new VehicleCanBusContentProvider(vehicleBusSettings);
                var canGatewayContent = new CanGateWaySettings(racelogicCanBusContentProvider, vehicleCanBusContentProvider);

                var writer = new TripleDesEncryptedWriter();
                // Save returns the full path of the file it wrote, which both branches below rely
                // on.
                string fileName = writer.Save(tempFolder, canGatewayContent);

                if (!String.Equals(folder, canGatewayFolder))
                {
                    // For any other folder, the shell opens the file's folder, a 1.5 s pause
                    // follows, and then a message built from the upper-case file name is shown on
                    // the dispatcher.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Path.GetDirectoryName(fileName)) { UseShellExecute = true });
                    System.Threading.Thread.Sleep(1500);
                    Application.Current.Dispatcher.Invoke(new Func<MessageBoxResult>(() =>
                        ActiproSoftware.Windows.Controls.ThemedMessageBox.Show(Application.Current.MainWindow,
                            string.Format(NotTranslated.CopyCanGatewayConfigFileToDeviceMessage, Path.GetFileName(fileName).ToUpper()),
                            Resources.Information)));


                }
                else
                {
                    // File.Copy overwrites any file of that name already on the drive.
                    File.Copy(fileName, Path.Combine(canGatewayFolder, Path.GetFileName(fileName)), true);
                    // The temp folder is only removed once the copy to the drive has finished.
                    Directory.Delete(tempFolder, true);
                }


            }

        }

        /// <summary>
        /// Returns null for a scene save, where element and group are both null. An element yields
        /// at most one channel; a group yields each distinct channel its members use, compared with
        /// Contains.
        /// </summary>
        private static List<IMathsChannel> GetElementOrGroupMathsChannels(Element element, List<WeakReference> group)
        {
            List<IMathsChannel> mathsChannels = null;

            if (element != null)
            {
                mathsChannels = new List<IMathsChannel>();
                if (element.Parameter.ParameterSource == ParameterSourceType.MathsChannel)
                {
                    mathsChannels.Add((IMathsChannel)element.Parameter.Parameter);
                }
            }
            else if (group != null)
            {
                mathsChannels = new List<IMathsChannel>();
                foreach (WeakReference memberElement in group)
                {
                    if (((Element)memberElement.Target).Parameter.ParameterSource == ParameterSourceType.MathsChannel)
                    {
                        IMathsChannel mathsChannel = (IMathsChannel)((Element)memberElement.Target).Parameter.Parameter;
                        if (!mathsChannels.Contains(mathsChannel))
                            mathsChannels.Add(mathsChannel);
                    }
                }
            }

            return mathsChannels;
        }

        /// <summary>
        /// Follows the same null rule as the maths channel helper. CAN parameters on either bus add
        /// their signal unless it is null, and maths channel parameters add the CAN signals their
        /// expression refers to.
        /// </summary>
        private static List<Settings.CanSignal> GetElementOrGroupCanSignals(Element element, List<WeakReference> group, ProductType product)
        {
            List<Settings.CanSignal> canSignalsInUse = null;

            if (element != null)
            {
                canSignalsInUse = new List<Settings.CanSignal>();
                if (element.Parameter.ParameterSource == ParameterSourceType.Can || element.Parameter.ParameterSource == ParameterSourceType.CanBus2)
                {
                    if (element.Parameter.Parameter != null) canSignalsInUse.Add((Settings.CanSignal)element.Parameter.Parameter);
                }
                else if (element.Parameter.ParameterSource == ParameterSourceType.MathsChannel)
                {
                    AddMathsCanChannels(canSignalsInUse, element.Parameter, product);
                }
            }
            else if (group != null)
            {
                canSignalsInUse = new List<Settings.CanSignal>();
                foreach (WeakReference memberElement in group)
                {
                    if (((Element)memberElement.Target).Parameter.ParameterSource == ParameterSourceType.Can || ((Element)memberElement.Target).Parameter.ParameterSource == ParameterSourceType.CanBus2)
                    {
                        Settings.CanSignal canSignal = (Settings.CanSignal)((Element)memberElement.Target).Parameter.Parameter;
                        if ((canSignal != null) && !canSignalsInUse.Contains(canSignal))
                            canSignalsInUse.Add(canSignal);
                    }
                    else if (((Element)memberElement.Target).Parameter.ParameterSource == ParameterSourceType.MathsChannel)
                    {
                        AddMathsCanChannels(canSignalsInUse, ((Element)memberElement.Target).Parameter, product);
                    }
                }
            }

            if (canSignalsInUse != null)
            {
                // Multiplexed signals also need their multiplexor signal; ToList snapshots the
                // matches first, because adding to a list while enumerating it throws. E.g. a
                // chosen signal multiplexed by signal M adds M unless M is already present.
                foreach (Settings.CanSignal canSignal in canSignalsInUse.Where(s => s.MultiplexorType == MultiplexorType.Signal && s.MultiplexorSignal != null).ToList())
                {
                    if (!canSignalsInUse.Contains(canSignal.MultiplexorSignal)) canSignalsInUse.Add(canSignal.MultiplexorSignal);
                }
            }

            return canSignalsInUse;
        }

        /// <summary>
        /// Finds CAN signals named in a maths channel's saved data-source text, in two forms:
        /// can.bin[N](Name) and can.channel(Name).
        /// </summary>
        private static void AddMathsCanChannels(List<Settings.CanSignal> canSignalsInUse, ParameterProperties parameter, ProductType product)
        {
            SceneCanvas sceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];

            // The VCI bins are built for the whole scene so that index N in can.bin[N] refers to
            // the same list SaveDataSource wrote against.
            List<VciBin> vciBins = ZenveTec.Settings.FileRoutines.Save.GetVciBins(sceneCanvas, null, product);

            string source = SaveDataSource(parameter, vciBins);
            if (source.Contains("can.bin"))
            {
                // Splitting "a*can.bin[2](RPM)+can.bin[0](Speed)" on "can.bin" gives "a*",
                // "[2](RPM)+" and "[0](Speed)", and only parts starting with "[" are parsed. For
                // "[2](RPM)+", the text before ']' without its '[' gives bin 2, and the text
                // between '(' and ')' gives the name "RPM".
                foreach (string dataParameter in source.Split(new[] { "can.bin" }, StringSplitOptions.RemoveEmptyEntries).Where(c => c.StartsWith("[")))
                {

                    int bin = int.Parse(dataParameter.Remove(dataParameter.IndexOf(']')).Remove(0, 1));
                    string name = dataParameter.Remove(dataParameter.IndexOf(')'));
                    name = name.Remove(0, name.IndexOf('(') + 1);
                    // A signal matches when its name equals the parsed name and its VCI bin is the
                    // same as vciBins[bin]; a bin outside 0..Count-1 matches nothing rather than
                    // throwing.
                    foreach (Settings.CanSignal canSignal in sceneCanvas.CanSettings.Signals.Where(i => bin >= 0 && bin < vciBins.Count && Settings.Helper.GetVciBin(0, i, vciBins, product) == vciBins[bin] && i.Name == name))
                    {
                        if (!canSignalsInUse.Contains(canSignal)) canSignalsInUse.Add(canSignal);
                    }
                }
            }

            int index = 0;
            // Each "can.channel(" occurrence is read up to the next ')', e.g. "can.channel(Oil)"
            // gives "Oil". The second bus is searched only when the first has no signal of that
            // name, and a missing ')' ends the scan.
            while ((index = source.IndexOf("can.channel(", index, StringComparison.Ordinal)) >= 0)
            {
                index = index + "can.channel(".Length;
                int end = source.IndexOf(')', index);
                if (end < 0)
                {
                    break;
                }
                String name = source.Substring(index, end - index);
                if (!AddCanChannels(sceneCanvas.CanSettings, name))
                {
                    AddCanChannels(sceneCanvas.CanSettings2, name);
                }
            }

            // Adds the signals of that name on one bus; false when the bus has none (or no
            // settings, as on single-bus products).
            bool AddCanChannels(Settings.CanSettings canSettings, string channelName)
            {
                bool found = false;
                if (canSettings != null)
                {
                    foreach (Settings.CanSignal canSignal in canSettings.Signals.Where(i => i.Name == channelName))
                    {
                        found = true;
                        if (!canSignalsInUse.Contains(canSignal)) canSignalsInUse.Add(canSignal);
                    }
                }
                return found;
            }
        }

        /// <summary>
        /// Generates an image suitable for the scene selector window.
        /// </summary>
        private static void GenerateThumbnailImage(string newName, Element element, List<WeakReference> group, bool isExport, string rootDir, double? requiredScale = null)
        {
            // An element is rendered only when no group is given, then a group, and a scene only
            // when not exporting, so exports get no thumbnail; each image is newName plus ".PNG"
            // under rootDir.
            if ((element != null) && (group == null))
            {
                //Element...
                RenderImageOnUI(element, Path.Combine(rootDir, newName + ".PNG"), true, null);
            }
            else if (group != null)
            {
                //Group
                RenderGroupThumbnailOnUi(group, Path.Combine(rootDir, newName + ".PNG"));
            }
            else if (!isExport)
            {
                //Scene
                RenderSceneThumbnailOnUi(Path.Combine(rootDir, newName + ".PNG"),
                    ((SceneCanvas)Application.Current.Resources["SceneCanvas"]).AvailableElements, requiredScale);
            }
        }
        #endregion
        #endregion
    }
}
