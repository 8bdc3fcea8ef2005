/*
 * Maintains an on-disk library of saved element and scene files for one element type, laid out as
 * Library\resolution\type folder\Default or User under the user's Documents application folder.
 * The static constructor resolves the shared folders once, creates both resolution folders and
 * seeds them from the shipped LibraryDefaults tree. Each instance creates its type's folders,
 * renames files with the old extension and registers for product-type messages, which drop the
 * cached list. AllElements is built lazily by GetAvailableElements, which makes sure thumbnails
 * exist before filling a sorted path-to-image map on the UI dispatcher. The commands,
 * FilterElement and IsDefault let a view search, filter, load, create and open these items.
 */
using Racelogic.Core;
using Racelogic.Core.Win;
using Racelogic.Utilities.Win;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZenveTec.Settings;
using CommunityToolkit.Mvvm.Messaging;
using CoreCommand = Racelogic.Core.RacelogicCommand;

namespace ZenveTec
{
    public class LibraryElement : BasePropertyChanged, IRecipient<ProductTypeChangedMessage>
    {
        #region Fields

        /// <summary>
        /// Folder next to the executable; when it does not exist, SeedDefaults returns without
        /// copying anything.
        /// </summary>
        private static readonly string LibraryDefaultsFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LibraryDefaults");

        /// <summary>
        /// These static folders are set once in the static constructor, so instance code can rely
        /// on them. Every library path is built as FolderLocation\resolution\Folder\Default or
        /// User.
        /// </summary>
        internal static string CommonApplicationFolder;
        internal static string UserDocumentsApplicationFolder;
        internal static string FolderLocation;

        private LibraryFilter filter;
        private string folder;
        private ICommand newElement;
        private string textSearch = "";
        /// <summary>
        /// Cache behind AllElements. Null means the list must be rebuilt on the next read; Receive
        /// sets it back to null.
        /// </summary>
        private SortedDictionary<string, ImageSource> allElements;

        #endregion

        #region Constructors

        /// <summary>
        /// Runs once, before the first instance or static member is used. The culture switch makes
        /// ApplicationTitle resolve in English, so the folder names do not depend on the user's UI
        /// language.
        /// </summary>
        static LibraryElement()
        {
            // Changing the current UI culture affects resource translation; force English here and restore later.
            CultureInfo currentCulture = new CultureInfo(Thread.CurrentThread.CurrentUICulture.Name);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-GB");

            UserDocumentsApplicationFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Properties.Resources.ApplicationTitle);
            CommonApplicationFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Melmevo", Properties.Resources.ApplicationTitle);
            FolderLocation = Path.Combine(UserDocumentsApplicationFolder, "Library");
            Thread.CurrentThread.CurrentUICulture = currentCulture;

            // CreateDirectory also creates missing parents and does nothing for folders that
            // already exist, so this is harmless on every start.
            Directory.CreateDirectory(FolderLocation);
            Directory.CreateDirectory(Path.Combine(FolderLocation, "1920x1080"));
            Directory.CreateDirectory(Path.Combine(FolderLocation, "1280x720"));

            // Seeding runs after the target folders exist, on each first use of the type in a
            // process.
            SeedDefaults();
        }

        /// <summary>
        /// Copies the library items shipped with the install (under LibraryDefaults) into the user's Library.
        /// Missing files are always copied; existing files are only replaced when the defaults need a refresh.
        /// </summary>
        private static void SeedDefaults()
        {
            if (!Directory.Exists(LibraryDefaultsFolder))
            {
                return;
            }

            // The refresh flag from the user settings decides whether files the user already has
            // are replaced and whether stale Default items are removed.
            CopyDefaults(LibraryDefaultsFolder, FolderLocation, UserSettings.DefaultsNeedRefresh);
        }

        /// <summary>
        /// Copies the contents of <paramref name="sourceDir"/> into <paramref name="targetDir"/>.
        /// When <paramref name="overwrite"/> is false, existing files are left untouched; when true they are replaced with the shipped copies.
        /// </summary>
        private static void CopyDefaults(string sourceDir, string targetDir, bool overwrite)
        {
            // Recursive: each level creates its target folder first, so the copied tree mirrors
            // the source tree.
            Directory.CreateDirectory(targetDir);

            foreach (string sourceFile in Directory.EnumerateFiles(sourceDir))
            {
                string targetFile = Path.Combine(targetDir, Path.GetFileName(sourceFile));
                // A file that is missing is copied whatever the flag; an existing one is only
                // replaced when overwrite is true.
                if (!File.Exists(targetFile))
                {
                    File.Copy(sourceFile, targetFile);
                }
                else if (overwrite)
                {
                    File.Copy(sourceFile, targetFile, true);
                }
            }

            // On an overwrite seed, also remove any installed Default-folder item that the shipped defaults no longer define.
            if (overwrite && string.Equals(Path.GetFileName(sourceDir), "Default", StringComparison.OrdinalIgnoreCase))
            {
                // The name set is case-insensitive. The pruning acts on any folder named Default
                // at any depth, touches files directly inside it only, and never removes
                // subfolders.
                HashSet<string> shippedFiles = new HashSet<string>(Directory.EnumerateFiles(sourceDir).Select(Path.GetFileName), StringComparer.OrdinalIgnoreCase);
                foreach (string installedFile in Directory.EnumerateFiles(targetDir))
                {
                    if (!shippedFiles.Contains(Path.GetFileName(installedFile)))
                    {
                        File.Delete(installedFile);
                    }
                }
            }

            // Each source subfolder maps to a target subfolder with the same name and the same
            // overwrite flag, so a shipped Default folder nested under a type folder gets the
            // pruning above.
            foreach (string sourceSubdirectory in Directory.EnumerateDirectories(sourceDir))
            {
                CopyDefaults(sourceSubdirectory, Path.Combine(targetDir, Path.GetFileName(sourceSubdirectory)), overwrite);
            }
        }

        /// <summary>
        /// Builds the command objects, then makes sure this type's folder exists under both
        /// resolutions. Creating the folders uses Folder, so ElementType must already be set.
        /// </summary>
        internal LibraryElement(ElementType elementType)
        {
            ElementType = elementType;

            ClearSearch = new RacelogicCommand(new CoreCommand.ICommandOnExecute(ExecuteClearSearch), new CoreCommand.ICommandOnCanExecute(CanClearSearch));
            newElement = new RacelogicCommand(new CoreCommand.ICommandOnExecute(ExecuteNewElement), new CoreCommand.ICommandOnCanExecute(CanExecuteNewElement));
            LoadLibraryElement = new RacelogicCommand(new CoreCommand.ICommandOnExecute(ExecuteLoadLibraryElement), new CoreCommand.ICommandOnCanExecute(CanLoadLibraryElement));
            OpenLibrary = new RacelogicCommand(new CoreCommand.ICommandOnExecute(ExecuteOpenLibrary), new CoreCommand.ICommandOnCanExecute(CanOpenLibrary));
            SelectAvailableItem = new RacelogicCommand(new CoreCommand.ICommandOnExecute(ExecuteSelectAvailableItem), new CoreCommand.ICommandOnCanExecute(CanSelectAvailableItem));

            // Every type gets a folder under both resolutions.
            {
                string libraryFolder = Path.Combine(FolderLocation, "1920x1080", Folder);
                if (!Directory.Exists(libraryFolder))
                {
                    Directory.CreateDirectory(libraryFolder);
                }
                else if (elementType != ElementType.Scene) // renaming old '.vbo' files will happen on the Scenes
                {
                    // RenameFiles looks only inside the Default and User subfolders of this type
                    // folder. The new extension depends on the product selected at construction
                    // time.
                    RenameFiles(libraryFolder, VVBHD.OldElementFileExtension, VVBHD.ElementFileExtension(UserSettings.SelectedProduct));
                }

                libraryFolder = Path.Combine(FolderLocation, "1280x720", Folder);
                if (!Directory.Exists(libraryFolder))
                {
                    Directory.CreateDirectory(libraryFolder);
                }
                else if (elementType != ElementType.Scene) // renaming old '.vbo' files will happen on the Scenes
                {
                    RenameFiles(libraryFolder, VVBHD.OldElementFileExtension, VVBHD.ElementFileExtension(UserSettings.SelectedProduct));
                }
            }

            // Registers for each IRecipient interface this class implements, so
            // ProductTypeChangedMessage reaches Receive. The weak-reference messenger does not
            // keep this instance alive by itself.
            WeakReferenceMessenger.Default.RegisterAll(this);
        }

        #endregion

        #region IRecipient Methods

        /// <inheritdoc />
        public void Receive(ProductTypeChangedMessage message)
        {
            // File extensions depend on the selected product, so the cached list is dropped. No
            // property change is raised here; the next read of AllElements rebuilds the list and
            // raises it.
            allElements = null;
        }

        #endregion

        #region Properties

        public ICommand ClearSearch { get; private set; }

        public ElementType ElementType { get; private set; }

        public LibraryFilter Filter
        {
            get { return filter; }

            set
            {
                // Raises the change notification only on a real change, so a bound filter is
                // re-run only when needed.
                if (value != filter)
                {
                    filter = value;
                    RaisePropertyChanged("Filter");
                }
            }
        }

        public ICommand LoadLibraryElement { get; private set; }

        public ICommand NewElement
        {
            get { return newElement; }
        }

        public ICommand OpenLibrary { get; private set; }

        public ICommand SelectAvailableItem { get; private set; }

        public string TextSearch
        {
            get { return textSearch; }

            set
            {
                // string.Equals is ordinal and case-sensitive here, so null and "" count as
                // different values, and so do texts that differ only in case.
                if (!string.Equals(value, textSearch))
                {
                    textSearch = value;
                    RaisePropertyChanged("TextSearch");
                }
            }
        }

        #endregion

        #region Internal Properties

        internal static string VideoFormatFolder
        {
            // Any format other than Hd1920x1080 maps to the 1280x720 folder.
            get { return ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Video.Format != VideoFormatType.Hd1920x1080 ? "1280x720" : "1920x1080"; }
        }

        #endregion

        #region Private Properties

        private static bool FolderChanged { get; set; }

        private static FileSystemWatcher FolderWatcher { get; set; }

        #endregion

        #region Properties

        public SortedDictionary<string, ImageSource> AllElements
        {
            get
            {
                // First read, or first read after Receive, rebuilds the list. GetAvailableElements
                // assigns it through the private setter.
                if (allElements == null)
                {
                    GetAvailableElements();
                }

                return allElements;
            }

            private set
            {
                allElements = value;
            }
        }

        #endregion

        #region Private Properties

        private string Extension
        {
            // Scenes and other elements use different extensions, and both depend on the selected
            // product. GetAvailableElements keeps only files whose extension matches this value,
            // ignoring case.
            get { return ElementType == ElementType.Scene ? VVBHD.SceneFileExtension(UserSettings.SelectedProduct) : VVBHD.ElementFileExtension(UserSettings.SelectedProduct); }
        }

        /// <summary>
        /// Null when nothing is selected in the filtered view, which disables SelectAvailableItem.
        /// </summary>
        private KeyValuePair<string, ImageSource>? FilteredElement { get; set; }

        #endregion

        #region Internal Properties

        internal string Folder
        {
            get
            {
                // Computed once and cached; a whitespace-only value is treated as unset. The
                // English culture keeps the folder name the same whatever the UI language.
                if (string.IsNullOrWhiteSpace(folder))
                {
                    // Changing the current UI culture affects resource translation; force English here and restore later.
                    CultureInfo currentCulture = new CultureInfo(Thread.CurrentThread.CurrentUICulture.Name);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-GB");
                    folder = ElementType.LocalisedString();
                    Thread.CurrentThread.CurrentUICulture = currentCulture;
                }

                return folder;
            }
        }

        #endregion

        #region Internal Methods

        internal void SetFilteredElement(KeyValuePair<string, ImageSource>? filteredElement)
        {
            FilteredElement = filteredElement;
            // Forces WPF to re-query CanExecute, so SelectAvailableItem becomes enabled or
            // disabled at once.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Item must be a path-to-image pair, or the cast throws. The test is a case-insensitive
        /// substring match on the file name without its extension, and an empty TextSearch matches
        /// every item. For example, a file named Dial inside a Default folder, searched with "ia"
        /// under Filter Custom, matches the name, but IsDefault is true, so the result is false.
        /// </summary>
        internal static bool FilterElement(LibraryElement library, object item)
        {
            bool returnValue = false;

            KeyValuePair<string, ImageSource> libraryElement = (KeyValuePair<string, ImageSource>)item;
            if (Path.GetFileNameWithoutExtension(libraryElement.Key).ToLower().ToLower().Contains(library.TextSearch.ToLower()))
            {
                switch (library.Filter)
                {
                    case LibraryFilter.None:
                        returnValue = true;
                        break;

                    case LibraryFilter.Default:
                        returnValue = IsDefault(libraryElement);
                        break;

                    case LibraryFilter.Custom:
                        returnValue = !IsDefault(libraryElement);
                        break;
                }
            }

            return returnValue;
        }

        internal static bool IsDefault(KeyValuePair<string, ImageSource> libraryElement)
        {
            // Case-sensitive substring test on the whole directory path. Any folder whose name
            // contains "Default" counts, not just the Default subfolder.
            return Path.GetDirectoryName(libraryElement.Key).Contains("Default");
        }

        internal void AddElement(string elementToAdd)
        {
            // Runs on the UI dispatcher because AllElements is bound to the view. The old entry is
            // removed first so a re-saved file gets a fresh image; if the file no longer exists,
            // the entry is only removed.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                if (AllElements.ContainsKey(elementToAdd))
                {
                    AllElements.Remove(elementToAdd);
                }

                if (File.Exists(elementToAdd))
                {
                    // Passing true removes an existing separate scene thumbnail so it is rendered
                    // again from the current background.
                    CheckForThumbnailImage(elementToAdd, out string thumbnail, true);
                    AllElements.Add(elementToAdd, Element.GetImageSource(thumbnail));
                }
            }));
        }

        /// <summary>
        /// Removes the entry, then deletes the file and its sibling files. This method does not
        /// switch to the UI dispatcher.
        /// </summary>
        internal void DeleteElement(string elementToDelete)
        {
            if (AllElements.ContainsKey(elementToDelete))
            {
                AllElements.Remove(elementToDelete);
            }

            if (File.Exists(elementToDelete))
            {
                File.Delete(elementToDelete);
            }

            // ChangeExtension replaces only the last extension, so the chain goes name.ext, then
            // name.png, then name.bak, then name.thumbnail.png, all next to the original file.
            elementToDelete = Path.ChangeExtension(elementToDelete, ".png");
            if (File.Exists(elementToDelete))
            {
                File.Delete(elementToDelete);
            }

            elementToDelete = Path.ChangeExtension(elementToDelete, ".bak");
            if (File.Exists(elementToDelete))
            {
                File.Delete(elementToDelete);
            }

            elementToDelete = Path.ChangeExtension(elementToDelete, ".thumbnail.png");
            if (File.Exists(elementToDelete))
            {
                File.Delete(elementToDelete);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// For scenes the thumbnail is a separate name.thumbnail.png rendered from name.png. For
        /// other types the background png is itself the thumbnail, so nothing is rendered for them.
        /// If there is no background, the returned thumbnail path may not exist.
        /// </summary>
        private void CheckForThumbnailImage(string file, out string thumbnail, bool overwriteExistingThumbnail = false)
        {
            string fileBackground = Path.ChangeExtension(file, ".png");
            thumbnail = ElementType == ElementType.Scene ? Path.ChangeExtension(file, ".thumbnail.png") : fileBackground;

            // Only a separate scene thumbnail is deleted, never the background image itself.
            if (overwriteExistingThumbnail && !string.Equals(thumbnail, fileBackground) && File.Exists(thumbnail))
            {
                File.Delete(thumbnail);
            }

            if (File.Exists(fileBackground) && !File.Exists(thumbnail))
            {
                SceneCanvas sceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
                // The pixel size is the canvas size times ImageScaleFactor, truncated. For
                // example, a 1920x1080 canvas with a factor of 0.25 gives 480x270.
                int width = (int)(sceneCanvas.CanvasSize.Width * sceneCanvas.ImageScaleFactor);
                int height = (int)(sceneCanvas.CanvasSize.Height * sceneCanvas.ImageScaleFactor);
                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext dc = dv.RenderOpen())
                {
                    dc.DrawImage(Element.GetImageSource(fileBackground), new Rect(new Point(0, 0), new Size(width, height)));
                }

                // At 96 DPI one device-independent unit equals one pixel, so the image fills the
                // bitmap exactly.
                RenderTargetBitmap rtb = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                rtb.Render(dv);
                PngBitmapEncoder png = new PngBitmapEncoder();
                png.Frames.Add(BitmapFrame.Create(rtb));

                using (FileStream fs = File.Create(thumbnail))
                {
                    png.Save(fs);
                }
            }
        }

        /// <summary>
        /// Paths are collected first, then the bound dictionary is replaced in one step on the UI
        /// dispatcher. Default is scanned before User, and the two folders cannot give the same
        /// path, so Add never sees a duplicate key.
        /// </summary>
        internal void GetAvailableElements()
        {
            Dictionary<string, string> temp = new Dictionary<string, string>();
            string thumbnail;

            if (Directory.Exists(Path.Combine(FolderLocation, VideoFormatFolder, Folder, "Default")))
            {
                foreach (string file in Directory.GetFiles(Path.Combine(FolderLocation, VideoFormatFolder, Folder, "Default")).Where(f => string.Equals(Path.GetExtension(f), Extension, StringComparison.OrdinalIgnoreCase)))
                {
                    CheckForThumbnailImage(file, out thumbnail);
                    temp.Add(file, thumbnail);
                }
            }

            if (Directory.Exists(Path.Combine(FolderLocation, VideoFormatFolder, Folder, "User")))
            {
                foreach (string file in Directory.GetFiles(Path.Combine(FolderLocation, VideoFormatFolder, Folder, "User")).Where(f => string.Equals(Path.GetExtension(f), Extension, StringComparison.OrdinalIgnoreCase)))
                {
                    CheckForThumbnailImage(file, out thumbnail);
                    temp.Add(file, thumbnail);
                }
            }

            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                // A new dictionary replaces the old one. Keys are full paths, so entries sort by
                // folder first and Default items come before User items.
                AllElements = new SortedDictionary<string, ImageSource>();
                foreach (KeyValuePair<string, string> element in temp)
                {
                    AllElements.Add(element.Key, Element.GetImageSource(element.Value));
                }

                // Clears the search so the fresh list is shown unfiltered.
                TextSearch = "";

                // The private setter raises nothing, so the view is told explicitly.
                RaisePropertyChanged("AllElements");
            }));
        }

        #endregion

        #region ICommand Methods

        private bool CanClearSearch(object param)
        {
            return !string.IsNullOrEmpty(textSearch);
        }

        private bool CanExecuteNewElement(object param)
        {
            return true;
        }

        private bool CanLoadLibraryElement(object param)
        {
            // Accepts only a path-to-image pair with a non-empty key. A boxed non-null
            // KeyValuePair? from ExecuteSelectAvailableItem also passes this test.
            if (!(param is KeyValuePair<string, ImageSource> lib) || string.IsNullOrEmpty(lib.Key))
            {
                return false;
            }

            return !((ViewProperties)Application.Current.Resources["ViewProperties"]).Busy.IsBusy;
        }

        private bool CanOpenLibrary(object param)
        {
            // Disabled while the app is busy or while this type's folder is missing for the
            // current resolution.
            return !((ViewProperties)Application.Current.Resources["ViewProperties"]).Busy.IsBusy && Directory.Exists(Path.Combine(FolderLocation, VideoFormatFolder, Folder));
        }

        private bool CanSelectAvailableItem(object param)
        {
            return FilteredElement != null;
        }

        private void ExecuteClearSearch(object param)
        {
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).IgnoreEscapeKey = true;
            TextSearch = "";
        }

        private void ExecuteOpenLibrary(object param)
        {
            // The /select switch opens the parent folder with this type's folder highlighted.
            Process.Start("explorer.exe", "/select, " + Path.Combine(FolderLocation, VideoFormatFolder, Folder));
        }

        private void ExecuteLoadLibraryElement(object param)
        {
            // This cast relies on CanLoadLibraryElement having already checked the parameter.
            KeyValuePair<string, ImageSource> lib = (KeyValuePair<string, ImageSource>)param;

            string file = lib.Key;

            ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveButton = ActiveButtonType.None;

            TextSearch = "";

            // Scenes go to LoadScene; every other type is placed into the current scene with
            // LoadElement.
            if (ElementType == ElementType.Scene)
            {
                VVBHD.LoadScene(file);
            }
            else
            {
                SceneCanvas sceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
                double zoom = sceneCanvas.CurrentZoomScale;
                // Elements go to the top-left of the visible area, with the scroll offset converted
                // from zoomed to canvas units. For example, an offset of 400 at zoom 2 gives 200.
                Point location = new Point(sceneCanvas.ScrollViewerOffset.X / zoom, sceneCanvas.ScrollViewerOffset.Y / zoom);
                VVBHD.LoadElement(file, location);
            }
        }

        private void ExecuteNewElement(object param)
        {
            ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveButton = ActiveButtonType.None;

            SceneCanvas sceneCanvas = (SceneCanvas)Application.Current.Resources["SceneCanvas"];
            sceneCanvas.AddNewElement(ElementType, param);

            // The last entry of AvailableElements is taken as the element just added by
            // AddNewElement.
            if (ElementType == ElementType.GBall)
            {
                ((GBallElement)sceneCanvas.AvailableElements.Last()).PositionIndicator.SizeChanged += PositionIndicator_SizeChanged;
            }
        }

        /// <summary>
        /// One-shot handler: it waits until the position indicator has both a non-zero width and
        /// height, unsubscribes, and then checks the GBall's location.
        /// </summary>
        private void PositionIndicator_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var position = sender as MarkerElement;
            if (position != null)
            {
                var element = position.ParentElement.Target as GBallElement;
                if (element != null)
                {
                    if (e.NewSize.Height > 0)
                    {
                        if (e.NewSize.Width > 0)
                        {
                            position.SizeChanged -= PositionIndicator_SizeChanged;
                            Element.CheckNewLocationIsOk(element, element.Location.X, element.Location.Y);
                        }
                    }
                }
            }
        }

        private void ExecuteSelectAvailableItem(object param)
        {
            // Reuses the load command on the current selection.
            LoadLibraryElement.Execute(FilteredElement);
        }

        /// <summary>
        /// Only the Default and User subfolders are scanned, with no recursion. The extension test
        /// is ordinal and case-sensitive.
        /// </summary>
        private void RenameFiles(string folder, string oldExtension, string newExtension)
        {
            string[] files;
            string path;
            for (int i = 0; i < 2; i++)
            {
                path = Path.Combine(folder, i == 0 ? "Default" : "User");
                if (Directory.Exists(path))
                {
                    files = Directory.GetFiles(path);
                    for (int j = 0; j < files.Length; j++)
                    {
                        if (string.Equals(Path.GetExtension(files[j]), oldExtension) && !File.Exists(Path.ChangeExtension(files[j], newExtension)))
                        {
                            // A file whose new name is already taken is left as it is, as
                            // File.Move would throw.
                            File.Move(files[j], Path.ChangeExtension(files[j], newExtension));
                        }
                    }
                }
            }
        }

        #endregion
    }
}
