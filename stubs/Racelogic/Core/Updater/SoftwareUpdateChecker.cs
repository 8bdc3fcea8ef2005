// Stand-in for the outside library's Racelogic.Core.Updater.SoftwareUpdateChecker (not served by any registry).
// Reads an update catalogue and reports the entries newer than the running version.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace Racelogic.Core.Updater
{
    /// <summary>
    /// The catalogue is XML: under its root, <c>Software</c>, <c>PluginSetting</c> and <c>OfflineHelp</c> elements,
    /// each with <c>Name</c>, <c>Version</c> and <c>Url</c> attributes. Only entries named after this software count.
    /// </summary>
    public class SoftwareUpdateChecker
    {
        private readonly string softwareName;
        private readonly Version currentVersion;

        /// <summary>A checker for <paramref name="softwareName"/> at <paramref name="currentVersion"/> (the title,
        /// the program's name for the user, is not needed: this checker shows nothing itself).</summary>
        public SoftwareUpdateChecker(string softwareName, Version currentVersion, string title)
        {
            this.softwareName = softwareName;
            this.currentVersion = currentVersion;
        }

        /// <summary>
        /// Reads the catalogue at <paramref name="catalogueAddress"/> (an http(s) address or a file) in the
        /// background and calls <paramref name="callback"/> with the newer programs, the newer plug-in settings
        /// and the offline help documents (null when the catalogue lists none). A missing address, an unreachable
        /// server or an unreadable catalogue report no update.
        /// </summary>
        public void CheckUpdatesAsync(
            Action<List<SoftwareAndPluginInstallationEntity>, List<PluginSettingInstallationEntity>, List<OfflineHelpContentInstallationEntity>> callback,
            string catalogueAddress)
        {
            _ = Task.Run(async () =>
            {
                var programs = new List<SoftwareAndPluginInstallationEntity>();
                var settings = new List<PluginSettingInstallationEntity>();
                List<OfflineHelpContentInstallationEntity> documents = null;

                XDocument catalogue = await ReadCatalogueAsync(catalogueAddress?.Trim());
                if (catalogue?.Root != null)
                {
                    foreach ((string name, Version version, string url) in Entries(catalogue, "Software").Where(e => e.version > currentVersion))
                    {
                        programs.Add(new SoftwareAndPluginInstallationEntity(name, version, url));
                    }

                    foreach ((string name, Version version, string url) in Entries(catalogue, "PluginSetting").Where(e => e.version > currentVersion))
                    {
                        settings.Add(new PluginSettingInstallationEntity(name, version, url));
                    }

                    List<(string name, Version version, string url)> help = Entries(catalogue, "OfflineHelp").ToList();
                    if (help.Count != 0)
                    {
                        documents = help.Select(e => new OfflineHelpContentInstallationEntity(e.name, e.version, e.url)).ToList();
                    }
                }

                callback?.Invoke(programs, settings, documents);
            });
        }

        /// <summary>
        /// Looks for a newer circuit database. No circuit database server is configured for this stand-in, so
        /// it reports no update (an empty list).
        /// </summary>
        public static void CheckCircuitDatabase(Action<List<SoftwareAndPluginInstallationEntity>> callback)
        {
            callback?.Invoke(new List<SoftwareAndPluginInstallationEntity>());
        }

        private IEnumerable<(string name, Version version, string url)> Entries(XDocument catalogue, string kind)
        {
            foreach (XElement entry in catalogue.Root.Elements(kind))
            {
                string name = (string)entry.Attribute("Name");
                if (string.Equals(name, softwareName, StringComparison.OrdinalIgnoreCase)
                    && Version.TryParse((string)entry.Attribute("Version"), out Version version))
                {
                    yield return (name, version, (string)entry.Attribute("Url"));
                }
            }
        }

        private static async Task<XDocument> ReadCatalogueAsync(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }

            try
            {
                if (Uri.TryCreate(address, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
                    return XDocument.Parse(await client.GetStringAsync(uri));
                }

                return XDocument.Load(address);
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is XmlException
                || ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                return null;
            }
        }
    }
}
