/*
 * Keeps undo and redo histories on disk as numbered files, one history per view. Objects
 * implementing IHasChanged are registered through Setup or RegisterForUndo. Each HasChanged event
 * makes the object write its state to a new XML file in the active view's folder, and ChangeFiles
 * tracks those files with a cursor. Ctrl+Z in MainWindow_KeyUp moves the cursor back and
 * Ctrl+Shift+Z moves it forward, after which UndoChanges passes the file's Object element to each
 * registered object whose identifier matches the file's Guid. Reset has to run before any
 * recording, since it is what sets UndoFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

using System.Windows;
using Racelogic.Core;
using System.Windows.Input;
using System.Reflection;
using ZenveTec.Settings;
using System.Globalization;
using System.Threading;
using System.Security;

namespace ZenveTec
{
   /// <summary>
   /// All state is static, so there is one set of histories per process, shared by every registered
   /// object.
   /// </summary>
   internal class OldUndo
   {
      /// <summary>
      /// Ordered list of history files for one key plus a cursor, Index, at the entry last recorded
      /// or restored; entries after the cursor form the redo path and are discarded when a new
      /// entry is recorded.
      /// </summary>
      internal class ChangeFiles
      {
         internal void AddFile(string folder)
         {
            // Remove any older files that are no longer being used
            while ((Files.Count - 1) > Index)
            {
               string toRemove = Files[Files.Count - 1];
               if (File.Exists(toRemove))
                  File.Delete(toRemove);
               Files.Remove(toRemove);
            }

            // After trimming, Files.Count equals Index + 1, so each file is numbered by its
            // position in the list, starting from 0.
            string fileName = Path.Combine(folder, string.Format("{0}{1}.xml", UndoFileName, Files.Count));
            Racelogic.Core.TripleDESEncryption security = new Racelogic.Core.TripleDESEncryption();
            // Stores the result of VVBHD.SaveSnapShot encrypted with TripleDESEncryption, unlike
            // the per-object files, which are plain XML.
            security.Encrypt(VVBHD.SaveSnapShot(), fileName);

            Files.Add(fileName);
            ++Index;
         }

         /// <summary>
         /// Records one object's state for the active view: a VVB_Undo root carrying the object's
         /// identifier and an Object element filled by the object's own SaveChanges, which is the
         /// layout UndoChanges reads back.
         /// </summary>
         internal void AddFile(ZenveTec.Settings.IHasChanged iHasChanged, string objectType)
         {
            string activeView = GetActiveView();
            if (Changes.ContainsKey(activeView) == false)
               Changes.Add(activeView, new ChangeFiles());

            string folder = Path.Combine(UndoFolder, activeView);
            if (Directory.Exists(folder) == false)
               Directory.CreateDirectory(folder);

            CultureInfo _originalCulture = new CultureInfo(Thread.CurrentThread.CurrentCulture.Name);
            // Invariant culture applies while the object writes itself and is replaced by the
            // saved culture at the end of the method.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // Numbered by the count left after the trimming below (Index + 1), as AddFile(string)
            // numbers its files, so no file still in use is overwritten.
            folder = Path.Combine(folder, string.Format("{0}{1}.xml", UndoFileName, Index + 1));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "  ";

            using (XmlWriter writer = XmlWriter.Create(folder, settings))
            {
               writer.WriteStartDocument();
               writer.WriteStartElement("VVB_Undo");
               writer.WriteAttributeString("Guid", iHasChanged.HasChangedIdentifier.ToString());
               writer.WriteStartElement("Object");
               iHasChanged.SaveChanges(writer);
               writer.WriteEndElement();
               writer.WriteEndElement();
               writer.WriteEndDocument();
            }

            // Remove any older files that are no longer being used
            while ((Files.Count - 1) > Index)
            {
               string toRemove = Files[Files.Count - 1];
               if (File.Exists(toRemove))
                  File.Delete(toRemove);
               Files.Remove(toRemove);
            }

            Files.Add(folder);
            ++Index;

            Thread.CurrentThread.CurrentCulture = _originalCulture;
         }

         /// <summary>
         /// Moves the cursor and returns the file at its new position, or an empty string when
         /// there is nowhere to go. With three files and Index 2, undo returns Files[1], a second
         /// undo Files[0], and a third returns empty because Index is 0; redo then returns
         /// Files[1].
         /// </summary>
         internal string GetFile(bool isRedo)
         {
            string file = "";
            if (isRedo == true)
            {
               if (Index + 1 < Files.Count)
                  file = Files[++Index];
            }
            else
            {
               if (Index > 0)
                  file = Files[--Index];
            }
            return file;
         }
         /// <summary>
         /// -1 means nothing has been recorded yet; after each AddFile it equals Files.Count - 1.
         /// </summary>
         internal int Index { get; private set; } = -1;

         internal List<string> Files = new List<string>();
      }

      #region Internal properties

      /// <summary>
      /// Assigned only in CreateUndoFolder, so it is null until Reset has run.
      /// </summary>
      private static string UndoFolder;

      private static readonly string UndoFileName = "VBoxVideo_";

      #endregion

      #region private properties

      /// <summary>
      /// Objects whose changes are listened to; at most one per HasChangedIdentifier.
      /// </summary>
      private static List<IHasChanged> Registered { get; set; } = new List<IHasChanged>();

      /// <summary>
      /// One history per key from GetActiveView, or the fixed key used by SaveSnapShot, created on
      /// first use.
      /// </summary>
      private static Dictionary<string, ChangeFiles> Changes { get; set; } = new Dictionary<string, ChangeFiles>();
   
      #endregion

      #region Construction

      static OldUndo()
      {
      }

      #endregion

      #region private functions

      /// <summary>
      /// Tries UndoFolder first, then Documents\RaceLogic\ZenveTec\UndoRedo, then the temp
      /// folder. A failure at the last step propagates.
      /// </summary>
      private static void CreateUndoFolder()
      {
         #region try folder creation
         try
         {
             // While UndoFolder is still null, as on the first Reset, Directory.CreateDirectory
             // throws and control moves on to the Documents location.
             bool _undoFoldersCreated = Directory.Exists(UndoFolder);

             if (!_undoFoldersCreated)
             {
                 Directory.CreateDirectory(UndoFolder);
             }
         }
         catch
         {
            // If you can't create in the applications general folder, next try place in the users library
            try
            {
               UndoFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "RaceLogic", "ZenveTec", "UndoRedo");
                bool _undoFoldersCreated = Directory.Exists(UndoFolder);

                if (!_undoFoldersCreated)
                {
                    Directory.CreateDirectory(UndoFolder);
                }
            }
            catch
            {
               // If users library fails go with the temp directory
               UndoFolder = Path.Combine(Path.GetTempPath(), "ZenveTec", "UndoRedo");
                bool _undoFoldersCreated = Directory.Exists(UndoFolder);

                if (!_undoFoldersCreated)
                {
                    Directory.CreateDirectory(UndoFolder);
                }
            }
         }
         #endregion
      }

      private static void UndoDestructor(object sender, EventArgs e)
      {
      }
      #endregion

      #region Internal functions
      /// <summary>
      /// Records a whole-state snapshot under a fixed history key that does not depend on the
      /// active view, then reports the elapsed time of that step in a message box.
      /// </summary>
      internal static void SaveSnapShot()
      {
         DateTime started = DateTime.Now;
         string activeView = "wibble";
         if (Changes.ContainsKey(activeView) == false)
            Changes.Add(activeView, new ChangeFiles());

         string folder = Path.Combine(UndoFolder, activeView);
         if (Directory.Exists(folder) == false)
            Directory.CreateDirectory(folder);

         Changes[activeView].AddFile(folder);
         DateTime complete = DateTime.Now;
         MessageBox.Show(string.Format("{0}", TimeSpan.FromTicks(complete.Ticks - started.Ticks)));
      }

      /// <summary>
      /// Deletes the previous undo folder with all its files, recreates it, and forgets every
      /// registration and history, so undo cannot reach changes made before this call.
      /// </summary>
      internal static void Reset()
      {
         if (Directory.Exists(UndoFolder))
            Directory.Delete(UndoFolder, true);

         CreateUndoFolder();
         Registered.Clear();
         Changes.Clear();
      }

      internal static void RegisterForUndo(IHasChanged hasChanged, string objectType)
      {
         // Identifiers are compared rather than references, so an object whose identifier is
         // already registered is ignored and never subscribed.
         if (Registered.Where(r => r.HasChangedIdentifier == hasChanged.HasChangedIdentifier).Count() == 0)
         {
            Registered.Add(hasChanged);
            hasChanged.HasChanged += OnHasChanged;
         }
      }

      /// <summary>
      /// Registers obj and then each public instance property whose declared type implements an
      /// interface named IHasChanged, matched by name alone, and whose current value is non-null.
      /// This goes one level deep only, since the properties of those values are not examined.
      /// </summary>
      internal static void Setup(object obj)
      {
         IHasChanged hasChanged = obj as IHasChanged;
         if (hasChanged != null)
         {
            RegisterForUndo(hasChanged, "");
            PropertyInfo[] properties = hasChanged.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            for (int index = 0, count = properties.Length; index < count; ++index)
            {
               PropertyInfo property = properties[index];
               if (property.PropertyType.GetTypeInfo().ImplementedInterfaces != null)
               {
                  foreach (var iface in property.PropertyType.GetTypeInfo().ImplementedInterfaces)
                  {
                     if (iface.Name == "IHasChanged")
                     {
                        IHasChanged hc = property.CanRead ? property.GetValue(obj, null) as IHasChanged : null;
                        if (hc != null)
                           RegisterForUndo(hc, property.PropertyType.Name);

                        break;
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Turns the active view from the ViewProperties application resource into a history key:
      /// Scene and PictureInPicture share the Scene history, each other listed view has its own,
      /// and any other view throws NotImplementedException out to the caller.
      /// </summary>
      private static string GetActiveView()
      {
         string activeView = "";
         switch (((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView)
         {
            case ViewType.Scene:
            case ViewType.PictureInPicture:
               activeView = ViewType.Scene.ToString();
               break;
            case ViewType.Channels:
            case ViewType.CAN:
            case ViewType.MathsChannels:
            case ViewType.General:
            case ViewType.PerformanceTests:
            case ViewType.LapTiming:
            case ViewType.OBD:
               activeView = ((ViewProperties)Application.Current.Resources["ViewProperties"]).ActiveView.ToString();
               break;
            default:
               throw new NotImplementedException("Undo.LogChanges() ViewType not handled");
         }
         return activeView;
      }

      private static void MainWindow_KeyUp(object sender, KeyEventArgs e)
      {
         // Ctrl+Z undoes and Ctrl+Shift+Z redoes; the key is marked handled even when no history
         // or file was found.
         if (e.Key == Key.Z && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
         {
            // Undo or Redo
            string activeView = GetActiveView();
            if (Changes.ContainsKey(activeView))
            {
               string fileName = Changes[activeView].GetFile((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift);
               // The empty name GetFile returns at either end of the history fails this check, so
               // the key then does nothing.
               if (File.Exists(fileName))
               {
                  UndoChanges(fileName);
               }
            }
            e.Handled = true;
         }
      }

      #region Event Handlers

      private static void OnHasChanged(object sender, HasChangedEventArgs e)
      {
         IHasChanged hasChanged = sender as IHasChanged;
         if (hasChanged != null)
         {
            if (hasChanged.SupressIHasChanged == false)
            {
               string activeView = GetActiveView();
               if (Changes.ContainsKey(activeView) == false)
                  Changes.Add(activeView, new ChangeFiles());

               string folder = Path.Combine(UndoFolder, activeView);
               if (Directory.Exists(folder) == false)
                  Directory.CreateDirectory(folder);

               // Suppression is set around the write so that change events the object raises while
               // saving itself are skipped by the check above instead of being recorded.
               hasChanged.SupressIHasChanged = true;
               Changes[activeView].AddFile(hasChanged, e.ObjectType);
               hasChanged.SupressIHasChanged = false;
            }
         }
      }

      /// <summary>
      /// Restores state from one history file. The Guid on the VVB_Undo root selects the registered
      /// objects, and the reader is handed to them positioned on each Object element. Suppression
      /// is set during each restore so the changes made are not recorded as new history.
      /// </summary>
      private static void UndoChanges(string fileName)
      {
         if (File.Exists(fileName))
         {
            CultureInfo _originalCulture = new CultureInfo(Thread.CurrentThread.CurrentCulture.Name);
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            using (XmlTextReader reader = new XmlTextReader(fileName))
            {
               reader.XmlResolver = null;
               while (reader.Read())
               {
                  if (reader.NodeType == XmlNodeType.Element)
                  {
                     if (string.Equals(reader.Name, "VVB_Undo"))
                     {
                        // A missing or malformed Guid attribute makes Guid.Parse throw.
                        Guid id = Guid.Parse(reader.GetAttribute("Guid"));
                        while (reader.Read())
                        {
                           if (reader.NodeType == XmlNodeType.Element)
                           {
                              if (string.Equals(reader.Name, "Object"))
                              {
                                 foreach (IHasChanged hasChanged in Registered.Where(r => r.HasChangedIdentifier == id))
                                 {
                                    hasChanged.SupressIHasChanged = true;
                                    hasChanged.UndoChanges(reader);
                                    hasChanged.SupressIHasChanged = false;
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
            Thread.CurrentThread.CurrentCulture = _originalCulture;
         }
      }

      #endregion
      #endregion
   }
}
