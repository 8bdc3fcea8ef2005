// Stand-in for the outside library's Racelogic.FileRoutines.Win.KmlFile (not served by any registry).
// Lets the user pick a KML file and reads it (Racelogic.FileRoutines.KmlFile does the reading).
using System;
using Microsoft.Win32;

namespace Racelogic.FileRoutines.Win
{
    public static class KmlFile
    {
        /// <summary>
        /// Asks for a KML file and gives its placemarks to <paramref name="loadComplete"/> (Data is null when
        /// the file could not be read). Nothing is called back when the user cancels.
        /// </summary>
        public static void Load(Action<Racelogic.FileRoutines.KmlFile.LoadCompleteEventArgs> loadComplete)
        {
            var dialog = new OpenFileDialog { Filter = "KML files (*.kml)|*.kml|All files (*.*)|*.*", CheckFileExists = true };
            if (dialog.ShowDialog() == true)
            {
                loadComplete?.Invoke(new Racelogic.FileRoutines.KmlFile.LoadCompleteEventArgs(
                    Racelogic.FileRoutines.KmlFile.LoadSynchronously(dialog.FileName), dialog.FileName));
            }
        }
    }
}
