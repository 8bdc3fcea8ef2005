// Stand-in for the outside library's Racelogic.Core.Updater installation entities (not served by any
// registry): one entry of the update catalogue each (a program, a plug-in setting, offline help content).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Racelogic.Core.Updater
{
    /// <summary>One entry of the update catalogue: what it is, its version and where it is downloaded from.</summary>
    public abstract class InstallationEntity
    {
        protected InstallationEntity(string name, Version version, string url)
        {
            Name = name;
            Version = version;
            Url = url;
        }

        public string Name { get; }

        public Version Version { get; }

        /// <summary>Where the entry is downloaded from.</summary>
        public string Url { get; }
    }

    /// <summary>A newer version of a program (or plug-in) that can be installed.</summary>
    public class SoftwareAndPluginInstallationEntity : InstallationEntity
    {
        internal SoftwareAndPluginInstallationEntity(string name, Version version, string url) : base(name, version, url)
        {
        }
    }

    /// <summary>A newer settings file of a plug-in.</summary>
    public class PluginSettingInstallationEntity : InstallationEntity
    {
        internal PluginSettingInstallationEntity(string name, Version version, string url) : base(name, version, url)
        {
        }
    }

    /// <summary>A document of the offline help, downloaded without asking the user.</summary>
    public class OfflineHelpContentInstallationEntity : InstallationEntity
    {
        internal OfflineHelpContentInstallationEntity(string name, Version version, string url) : base(name, version, url)
        {
        }

        /// <summary>True once a download was tried (whether or not it succeeded), so it is not tried again.</summary>
        public bool CheckedForDownload { get; private set; }

        /// <summary>
        /// Downloads the document into the offline help folder (%LOCALAPPDATA%\OfflineHelp) in the background,
        /// then calls <paramref name="completed"/>, also when the download failed.
        /// </summary>
        public void DownloadFileAsynch(Action completed)
        {
            CheckedForDownload = true;
            _ = Task.Run(async () =>
            {
                try
                {
                    string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OfflineHelp");
                    Directory.CreateDirectory(folder);
                    using var client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };
                    byte[] content = await client.GetByteArrayAsync(Url);
                    await File.WriteAllBytesAsync(Path.Combine(folder, Path.GetFileName(new Uri(Url).LocalPath)), content);
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is IOException || ex is UnauthorizedAccessException
                    || ex is UriFormatException || ex is ArgumentException || ex is InvalidOperationException || ex is TaskCanceledException)
                {
                }

                completed?.Invoke();
            });
        }
    }
}
