// Stand-in for the outside library's Racelogic.Compression.Tar (not served by any registry).
// Real gzip-compressed tar archives through System.Formats.Tar.
using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;

namespace Racelogic.Compression
{
    public enum TarCompressionMode
    {
        GZip,
        Compressed,
        AppendOrCreate,
    }

    public class CompressionCompleteEventArgs : EventArgs
    {
        public CompressionCompleteEventArgs(string archive)
        {
            Archive = archive;
        }

        public string Archive { get; }
    }

    public static class Tar
    {
        public static event EventHandler<CompressionCompleteEventArgs> OnComplete;

        /// <summary>
        /// Writes every file below the folder (but the archive itself) into a gzipped tar; with
        /// AppendOrCreate the entries of an existing archive that the folder does not replace are kept.
        /// </summary>
        public static void Compress(string folder, string archive, TarCompressionMode mode)
        {
            string fullArchive = Path.GetFullPath(archive);
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                if (!string.Equals(Path.GetFullPath(file), fullArchive, StringComparison.OrdinalIgnoreCase))
                    names.Add(Path.GetRelativePath(folder, file).Replace('\\', '/'));
            }

            var memory = new MemoryStream();
            using (var writer = new TarWriter(memory, TarEntryFormat.Pax, leaveOpen: true))
            {
                if (mode == TarCompressionMode.AppendOrCreate && File.Exists(archive))
                {
                    using var gzip = new GZipStream(File.OpenRead(archive), CompressionMode.Decompress);
                    using var reader = new TarReader(gzip);
                    TarEntry entry;
                    while ((entry = reader.GetNextEntry(copyData: true)) != null)
                    {
                        if (!names.Contains(entry.Name))
                            writer.WriteEntry(entry);
                    }
                }

                // Folders are entries too, so an empty one (such as a scene's images folder) survives.
                foreach (string directory in Directory.GetDirectories(folder, "*", SearchOption.AllDirectories))
                    writer.WriteEntry(new PaxTarEntry(TarEntryType.Directory, Path.GetRelativePath(folder, directory).Replace('\\', '/') + "/"));

                foreach (string name in names)
                    writer.WriteEntry(Path.Combine(folder, name), name);
            }

            using (var output = new GZipStream(File.Create(archive), CompressionLevel.Optimal))
                memory.WriteTo(output);

            OnComplete?.Invoke(null, new CompressionCompleteEventArgs(archive));
        }

        public static void Extract(string archive, string folder, TarCompressionMode mode)
        {
            Directory.CreateDirectory(folder);
            using var gzip = new GZipStream(File.OpenRead(archive), CompressionMode.Decompress);
            TarFile.ExtractToDirectory(gzip, folder, overwriteFiles: true);
        }
    }
}
