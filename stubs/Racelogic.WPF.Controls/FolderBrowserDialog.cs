// Stand-in for the outside library's Racelogic.WPF.Controls.FolderBrowserDialog (not served by any registry).
// Asks the user for a folder, with the description as the dialog's title; FileName is the folder chosen.
using System;
using Microsoft.Win32;

namespace Racelogic.WPF.Controls
{
    public class FolderBrowserDialog : IDisposable
    {
        private readonly string description;

        public FolderBrowserDialog(string description)
        {
            this.description = description;
        }

        /// <summary>The folder the dialog opens in.</summary>
        public string InitialDirectory { get; set; }

        /// <summary>The full path of the folder chosen (empty until one is chosen).</summary>
        public string FileName { get; private set; } = string.Empty;

        /// <summary>True when a folder was chosen, false when the dialog was cancelled.</summary>
        public bool? ShowDialog()
        {
            var dialog = new OpenFolderDialog
            {
                Title = description ?? string.Empty,
                InitialDirectory = InitialDirectory ?? string.Empty,
            };

            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                FileName = dialog.FolderName;
            }

            return result;
        }

        public void Dispose()
        {
        }
    }
}
