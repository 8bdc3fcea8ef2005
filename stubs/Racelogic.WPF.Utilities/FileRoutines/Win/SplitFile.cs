// Stand-in for the outside library's Racelogic.FileRoutines.Win.SplitFile (not served by any registry).
// Lets the user pick a split file to load or save (Racelogic.FileRoutines.SplitFile reads and writes it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using Racelogic.DataSource;

namespace Racelogic.FileRoutines.Win
{
    public static class SplitFile
    {
        private const string Filter = "Split files (*.spl)|*.spl|All files (*.*)|*.*";

        /// <summary>
        /// Asks for a split file and gives its gates to <paramref name="loadComplete"/> (SplitPoints is null
        /// when the file could not be read). Nothing is called back when the user cancels.
        /// </summary>
        public static void Load(Action<Racelogic.FileRoutines.SplitFile.LoadCompleteEventArgs> loadComplete)
        {
            var dialog = new OpenFileDialog { Filter = Filter, CheckFileExists = true };
            if (dialog.ShowDialog() == true)
            {
                loadComplete?.Invoke(new Racelogic.FileRoutines.SplitFile.LoadCompleteEventArgs(
                    Racelogic.FileRoutines.SplitFile.LoadSynchronously(dialog.FileName), dialog.FileName));
            }
        }

        /// <summary>Asks where to save and writes the gates there; a failed write is reported to the user.</summary>
        public static void Save(IList<SplitPoint> splits)
        {
            var dialog = new SaveFileDialog { Filter = Filter, DefaultExt = ".spl", AddExtension = true };
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            try
            {
                Racelogic.FileRoutines.SplitFile.Save(splits, dialog.FileName);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                MessageBox.Show(ex.Message, Path.GetFileName(dialog.FileName), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
