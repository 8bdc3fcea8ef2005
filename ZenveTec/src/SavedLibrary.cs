/*
 * Holds one LibraryElement per saved element type, plus a delete command, and routes add and
 * delete requests to the right LibraryElement by matching a file's directory against each
 * element's library folder. That lookup reads the shared instance stored in the application
 * resources under "Library" and scans its LibraryElement-typed properties by reflection, so an
 * element type is found only if it has both a field set in the constructor and a public property.
 * GetLibrary maps an ElementType straight to its element instead. In the XAML designer the
 * constructor creates nothing, so every property is null there.
 */
using ActiproSoftware.Windows.Controls;
using Racelogic.Core;
using Racelogic.Core.Win;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ZenveTec.Properties;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Creates a LibraryElement for each file type.
    /// This is constructed once and available as a resource for all views.
    /// </summary>
    public class SavedLibrary
    {
        /// <summary>
        /// Each field is set once in the constructor and exposed only through a get-only property;
        /// the reflective lookup in GetLibraryElement finds an element through its property, not
        /// its field.
        /// </summary>
        private LibraryElement carousel;
        private LibraryElement colourBlock;
        private LibraryElement displayRange;
        private ICommand deleteElement;
        private LibraryElement gauge;
        private LibraryElement gPlot;
        private LibraryElement graph;
        private LibraryElement group;
        private LibraryElement image;
        private LibraryElement multiBar;
        private LibraryElement pictureInPicture;
        private LibraryElement scene;
        private LibraryElement shape;
        private LibraryElement text;
        private LibraryElement track;

        public SavedLibrary()
        {
            // The default value of the design-mode property is true only inside the XAML designer,
            // so there the elements and the delete command stay null.
            if (!(bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                carousel = new LibraryElement(ElementType.Carousel);
                displayRange = new LibraryElement(ElementType.Range);
                gauge = new LibraryElement(ElementType.Gauge);
                gPlot = new LibraryElement(ElementType.GBall);
                graph = new LibraryElement(ElementType.Graph);
                group = new LibraryElement(ElementType.Group);
                image = new LibraryElement(ElementType.Image);
                multiBar = new LibraryElement(ElementType.Bar);
                scene = new LibraryElement(ElementType.Scene);
                shape = new LibraryElement(ElementType.Shape);
                text = new LibraryElement(ElementType.Text);
                track = new LibraryElement(ElementType.Track);
                pictureInPicture = new LibraryElement(ElementType.PiP);
                colourBlock = new LibraryElement(ElementType.ColourBlock);

                // Pairing ExecuteDeleteElement with CanDeleteElement means a bound delete button
                // is enabled only for entries that are not defaults.
                deleteElement = new Racelogic.Core.Win.RacelogicCommand(ExecuteDeleteElement, CanDeleteElement);
            }
        }

        public LibraryElement Carousel { get => carousel; }

        public LibraryElement ColourBlock { get => colourBlock; }

        public ICommand DeleteElement 
        { 
            get => deleteElement;
        }

        public LibraryElement DisplayRange { get => displayRange; }

        public LibraryElement Gauge { get => gauge; }

        public LibraryElement GPlot { get => gPlot; }

        public LibraryElement Graph { get => graph; }

        public LibraryElement Group { get => group; }

        public LibraryElement Image { get => image; }

        public LibraryElement MultiBar { get => multiBar; }
        
        public LibraryElement PictureInPicture { get => pictureInPicture; }

        public LibraryElement Scene { get => scene; }

        public LibraryElement Shape { get => shape; }

        public LibraryElement Text { get => text; }

        public LibraryElement Track { get => track; }

        /// <summary>
        /// AddElement when a new element is added to the library
        /// </summary>
        /// <param name="newElementName">element to add to the library</param>
        internal void AddElement(string newElementName)
        {
            // GetLibraryElement returns null when no library folder matches, and the
            // null-conditional call then makes the add do nothing.
            var element = GetLibraryElement(newElementName);
            element?.AddElement(newElementName);
        }

        /// <summary>
        /// RemoveElement when an element is deleted from the library
        /// </summary>
        /// <param name="elementName">element to remove from the library</param>
        internal void RemoveElement(string elementName)
        {
            // Same folder-based routing as AddElement; an unmatched path deletes nothing.
            var element = GetLibraryElement(elementName);
            element?.DeleteElement(elementName);
        }

        /// <summary>
        /// Shape, Text, Track and PiP have no case here, so they, like any other unlisted value,
        /// throw ArgumentException.
        /// </summary>
        internal LibraryElement GetLibrary(ElementType elementType)
        {
            return elementType switch
            {
                ElementType.Bar => MultiBar,
                ElementType.Gauge => Gauge,
                ElementType.GBall => GPlot,
                ElementType.Graph => Graph,
                ElementType.Group => Group,
                ElementType.Image => Image,
                ElementType.Range => DisplayRange,
                ElementType.Scene => Scene,
                ElementType.ColourBlock => ColourBlock,
                ElementType.Carousel => Carousel,
                _ => throw new ArgumentException($"SavedLibrary.GetLibrary - invalid ElementType : {elementType}")
            };
        }

        /// <summary>
        /// CanDeleteElement can operate if the parameter is a non default library entry.
        /// </summary>
        /// <param name="param">the library entry to be deleted</param>
        private bool CanDeleteElement(object param)
        {
            // The type check runs before the cast, so a parameter of any other type returns false
            // instead of throwing; IsDefault then rules out the built-in entries.
            return param != null && param is KeyValuePair<string, ImageSource> && LibraryElement.IsDefault((KeyValuePair<string, ImageSource>)param) == false;
        }

        /// <summary>
        /// ExecuteDeleteElement of the command.
        /// </summary>
        /// <param name="param">the library entry to be deleted</param>
        private void ExecuteDeleteElement(object param)
        {
            // The cast relies on the parameter having passed CanDeleteElement; the key is the
            // entry's full file path, which GetLibraryElement needs for routing.
            var fileName = ((KeyValuePair<string, ImageSource>)param).Key;
            // The prompt shows only the file name without folder or extension, and any answer
            // other than Yes deletes nothing.
            if (ThemedMessageBox.Show(System.Windows.Application.Current.MainWindow, string.Format(Resources.DeleteElementType, Path.GetFileNameWithoutExtension(fileName)), Resources.Confirmation, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                var element = GetLibraryElement(fileName);
                element?.DeleteElement(fileName);
            }
        }

        /// <summary>
        /// GetLibraryElement finds the library whose folder holds the given element.
        /// </summary>
        /// <param name="elementName">the file name of the element</param>
        private LibraryElement GetLibraryElement(string elementName)
        {
            // The shared library from application resources is searched rather than this instance,
            // so the routing gives the same result whichever SavedLibrary is called.
            var library = (SavedLibrary)System.Windows.Application.Current.Resources["Library"];
            LibraryElement le = null;
            LibraryElement libEle = null;
            // Reflection enumerates the public properties and keeps those currently holding a
            // LibraryElement, which skips the DeleteElement command and any null values.
            foreach (var lib in library.GetType().GetProperties().Where(o => o.GetValue(library, null) is LibraryElement))
            {
                le = (LibraryElement)lib.GetValue(library, null);
                // Match rule: the file's directory must start with FolderLocation,
                // VideoFormatFolder and the element's Folder combined; e.g. with Folder set to
                // Gauge, a file whose directory begins with that combined path ending in Gauge
                // selects the gauge element. The first matching property ends the search.
                if (Path.GetDirectoryName(elementName).StartsWith(Path.Combine(LibraryElement.FolderLocation, LibraryElement.VideoFormatFolder, le.Folder)))
                {
                    libEle = le;
                    break;
                }
            }

            // Null when no folder matched; every caller in this class uses the null-conditional
            // operator on the result.
            return libEle;
        }
    }
}
