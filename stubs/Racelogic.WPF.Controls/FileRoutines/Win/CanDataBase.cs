// Stand-in for the outside library's Racelogic.FileRoutines.Win.CanDataBase (not served by any registry).
// The desktop side of the CAN database files: asks the user for a DBC file to load, and writes the
// encrypted form (REF) of a database.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;
using Racelogic.Core;
using Racelogic.DataSource;

namespace Racelogic.FileRoutines.Win
{
    public static class CanDataBase
    {
        public enum RefFileVersion
        {
            Ref3,
        }

        /// <summary>
        /// Loads a database of the given type through Racelogic.FileRoutines.CanDataBase, which raises
        /// its LoadComplete. With an empty <paramref name="fileName"/> the user picks the file; when
        /// the user cancels, LoadComplete is raised with no signals. <paramref name="onWorkerThread"/>
        /// reads the file on a worker thread.
        /// </summary>
        public static void Load(FileRoutines.CanDataBase.FileType fileType, string fileName, bool onWorkerThread)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                var dialog = new OpenFileDialog { Filter = Resources.DbcFilter };
                fileName = dialog.ShowDialog() == true ? dialog.FileName : null;
            }

            void Read()
            {
                if (fileName == null)
                {
                    FileRoutines.CanDataBase.Load(null, Stream.Null);
                    return;
                }

                using FileStream stream = File.OpenRead(fileName);
                FileRoutines.CanDataBase.Load(fileName, stream);
            }

            if (onWorkerThread)
            {
                Task.Run(Read);
            }
            else
            {
                Read();
            }
        }

        /// <summary>
        /// Writes the signals as a REF file: a first line "REF3 serial" and the signals in DBC text,
        /// encrypted when <paramref name="encrypt"/> is set. <paramref name="serialNumber"/> is the
        /// unit the file is meant for, 0 for any unit.
        /// </summary>
        public static void SaveRef(Collection<CanFullSignal> signals, string fileName, int serialNumber, bool encrypt, RefFileVersion version)
        {
            string dbcFile = Path.GetTempFileName();
            try
            {
                FileRoutines.CanDataBase.SaveDbc(signals, dbcFile);
                var content = new MemoryStream();
                using (var writer = new StreamWriter(content, leaveOpen: true))
                {
                    writer.WriteLine($"{version.ToString().ToUpperInvariant()} {serialNumber}");
                    writer.Write(File.ReadAllText(dbcFile));
                }

                if (encrypt)
                {
                    new TripleDESEncryption().Encrypt(content, fileName);
                }
                else
                {
                    File.WriteAllBytes(fileName, content.ToArray());
                }
            }
            finally
            {
                File.Delete(dbcFile);
            }
        }
    }
}
