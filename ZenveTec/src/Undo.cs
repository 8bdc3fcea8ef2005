/*
 * Keeps a separate undo/redo history of the application's settings for each view, stored as
 * encrypted snapshot files in a temporary folder. SaveSettings records a snapshot for the active
 * view after a change. UndoChange, RedoChange and the Ctrl+Z, Ctrl+Y and Ctrl+Shift+Z key handler
 * move that view's position and reload the matching snapshot. A shared flag stops new snapshots
 * from being recorded, and stops a second reload from starting, while a snapshot is loading. The
 * static constructor subscribes to Application.Current.MainWindow, so the main window must exist
 * before this class is first used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Racelogic.Core;

namespace ZenveTec
{
    internal class Undo
    {
        #region Variables

        private static bool isUndoingRedoing = false;

        /// <summary>
        /// Ordered snapshot files for one view, with the index marking the snapshot that matches
        /// the current state; -1 means nothing has been saved yet.
        /// </summary>
        internal class UndoFiles
        {
            private List<string> Files { get; set; } = [];
            private int index = -1;

            private int Index
            {
                get { return this.index; }
                set { this.index = value; }
            }

            /// <summary>
            /// Returns the file one step forward for redo or one step back for undo, or an empty
            /// string when there is none in that direction; with isCheckOnly the index is left
            /// unchanged. Example: with three files and index 2, undo returns Files[1] and sets the
            /// index to 1, and redo then returns Files[2]. Undo stops at index 0, so the first
            /// snapshot is a baseline that cannot be undone past.
            /// </summary>
            internal string GetFileName(bool isRedo, bool isCheckOnly = false)
            {
                string fileName = string.Empty;
                int currentIndex = this.Index;
                if (isRedo)
                {
                    if (this.Index + 1 < this.Files.Count)
                    {
                        fileName = this.Files[++currentIndex];
                    }
                }
                else if (this.Index > 0)
                {
                    fileName = this.Files[--currentIndex];
                }

                if (!isCheckOnly)
                {
                    this.Index = currentIndex;
                }

                return fileName;
            }

            /// <summary>
            /// Every file after the index is deleted first, so saving after an undo discards the
            /// redo entries. After trimming, the count is index + 1, which is the number used in
            /// the new file name.
            /// </summary>
            internal void SaveSettings(string folder)
            {
                while (this.Files.Count - 1 > this.Index)
                {
                    string fileName = this.Files[this.Files.Count - 1];
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    this.Files.Remove(fileName);
                }

                string undoFile = Path.Combine(folder, $"VBoxVideo_{this.Files.Count}.tmp");
                TripleDESEncryption tripleDESEncryption = new();
                // HD1 uses the Race key type and every other product uses Pro; LoadSettings makes
                // the same choice when decrypting.
                tripleDESEncryption.Encrypt(VVBHD.SaveSnapShot(), undoFile, UserSettings.SelectedProduct == Settings.ProductType.HD1 ? TripleDESEncryption.UnitType.Race : TripleDESEncryption.UnitType.Pro);
                this.Files.Add(undoFile);
                ++this.Index;
            }
        }

        /// <summary>
        /// Keyed by the name returned from GetActiveView.
        /// </summary>
        private static Dictionary<string, UndoFiles> Changes = [];

        /// <summary>
        /// Set by CreateUndoFolder to a uniquely named subfolder of App.TempFolder.
        /// </summary>
        public static string UndoFolder;

        #endregion Variables

        #region Constructor

        static Undo()
        {
            CreateUndoFolder();
            Application.Current.MainWindow.KeyUp += MainWindow_KeyUp;
        }

        #endregion Constructor

        #region Properties

        internal static bool CanRedo
        {
            get
            {
                string viewName = GetActiveView();
                // When there is no step in that direction, GetFileName returns an empty string and
                // File.Exists gives false, so the property is false.
                return !IsUndoingRedoing && Changes.ContainsKey(viewName) && File.Exists(Changes[viewName].GetFileName(true, true));
            }
        }

        internal static bool CanUndo
        {
            get
            {
                string viewName = GetActiveView();
                return !IsUndoingRedoing && Changes.ContainsKey(viewName) && File.Exists(Changes[viewName].GetFileName(false, true));
            }
        }

        private static bool IsUndoingRedoing
        {
            get { return isUndoingRedoing; }
            set
            {
                isUndoingRedoing = value;
                // Makes WPF re-query CanExecute, so controls bound to CanUndo and CanRedo refresh
                // when the flag changes.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        #endregion Properties

        #region Methods

        internal static void UndoChange()
        {
            ApplyChange(false);
        }

        internal static void RedoChange()
        {
            ApplyChange(true);
        }

        /// <summary>
        /// The flag prevents a nested apply and also stops SaveSettings from recording the reload.
        /// The finally block clears the flag even if loading throws.
        /// </summary>
        private static void ApplyChange(bool isRedo)
        {
            if (!IsUndoingRedoing)
            {
                IsUndoingRedoing = true;

                try
                {
                    string viewName = GetActiveView();
                    if (Changes.ContainsKey(viewName))
                    {
                        LoadSettings(Changes[viewName].GetFileName(isRedo), UserSettings.SelectedProduct);
                    }
                }
                finally
                {
                    IsUndoingRedoing = false;
                }
            }
        }

        /// <summary>
        /// Deletes all snapshots of every view and starts again in a new folder with a fresh GUID.
        /// </summary>
        internal static void Reset()
        {
            if (Directory.Exists(UndoFolder))
            {
                Directory.Delete(UndoFolder, true);
            }

            CreateUndoFolder();
            Changes.Clear();
        }

        internal static void SaveSettings()
        {
            // Nothing is recorded while a snapshot is being applied or while the scene canvas is
            // loading a scene, so reloading state does not push new history entries.
            if (!IsUndoingRedoing && !((SceneCanvas)Application.Current.Resources["SceneCanvas"]).IsLoadingScene)
            {
                string viewName = GetActiveView();
                if (!Changes.ContainsKey(viewName))
                {
                    Changes.Add(viewName, new UndoFiles());
                }

                string viewFolder = Path.Combine(UndoFolder, viewName);
                if (!Directory.Exists(viewFolder))
                {
                    Directory.CreateDirectory(viewFolder);
                }

                Changes[viewName].SaveSettings(viewFolder);
            }
        }

        private static void CreateUndoFolder()
        {
            UndoFolder = App.TempFolder;
            if (!Directory.Exists(UndoFolder))
            {
                Directory.CreateDirectory(UndoFolder);
            }

            // The GUID gives each call a folder of its own.
            UndoFolder = Path.Combine(UndoFolder, $"Undo.{Guid.NewGuid()}");
            if (!Directory.Exists(UndoFolder))
            {
                Directory.CreateDirectory(UndoFolder);
            }
        }

        private static string GetActiveView()
        {
            string returnValue;
            // Scene, lap timing and picture-in-picture share the Scene history, while the other
            // listed views each have their own. Any other view throws, and so do CanUndo, CanRedo
            // and SaveSettings, which all call this method.
            switch (((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView)
            {
                case ViewType.Scene:
                case ViewType.LapTiming:
                case ViewType.PictureInPicture:
                    returnValue = ViewType.Scene.ToString();
                    break;
                case ViewType.CAN:
                case ViewType.MathsChannels:
                case ViewType.PerformanceTests:
                case ViewType.OBD:
                case ViewType.General:
                case ViewType.Channels:
                    returnValue = ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView.ToString();
                    break;
                default:
                    throw new NotImplementedException("Undo.LogChanges() ViewType not handled");
            }

            return returnValue;
        }

        private static void LoadSettings(string fileName, Settings.ProductType product)
        {
            if (File.Exists(fileName))
            {
                // Parsing runs under the invariant culture, and the previous culture is restored
                // in the finally block.
                CultureInfo lastKnownCultureInfo = new(Thread.CurrentThread.CurrentCulture.Name);
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

                try
                {
                    using MemoryStream decryptedStructuredStream = new();
                    TripleDESEncryption tripleDESEncryption = new();
                    tripleDESEncryption.Decrypt(fileName, decryptedStructuredStream, UserSettings.SelectedProduct == Settings.ProductType.HD1 ? TripleDESEncryption.UnitType.Race : TripleDESEncryption.UnitType.Pro);
                    decryptedStructuredStream.Position = 0;

                    // The decrypted data is a 4-byte big-endian length, then that many bytes of
                    // binary data, then XML data in the remaining bytes. Example: the bytes 00 00
                    // 01 00 give 256.
                    int fileSize = 0;
                    for (int i = 0; i < 4; ++i)
                    {
                        fileSize <<= 8;
                        fileSize |= (byte)decryptedStructuredStream.ReadByte();
                    }
                    byte[] element = new byte[fileSize];
                    decryptedStructuredStream.Read(element, 0, fileSize);

                    using MemoryStream binaryStream = new(element);

                    // Whatever follows the binary block is the XML part.
                    fileSize = (int)(decryptedStructuredStream.Length - decryptedStructuredStream.Position);
                    element = new byte[fileSize];
                    decryptedStructuredStream.Read(element, 0, fileSize);

                    using MemoryStream xmlStream = new(element);

                    VVBHD.LoadSceneFromUndo(binaryStream, xmlStream, product);
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = lastKnownCultureInfo;
                }
            }
        }

        private static void MainWindow_KeyUp(object sender, KeyEventArgs e)
        {
            // Key presses inside text and password boxes are left alone, so those boxes keep their
            // own undo behaviour.
            if (e.OriginalSource is TextBoxBase || e.OriginalSource is PasswordBox)
            {
                return;
            }

            else if (e.Key == Key.Y || e.Key == Key.Z)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    // Ctrl+Y or Ctrl+Shift+Z redoes and plain Ctrl+Z undoes.
                    ApplyChange(e.Key == Key.Y || (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift);
                    e.Handled = true;
                }
            }
        }

        #endregion Methods
    }
}
