extern alias editor;

using System;
using System.Diagnostics;
using Xunit;

namespace ZenveTec.Tests
{
    /// <summary>
    /// The update check builds a Version from the editor's product version (Update.CheckForUpdates,
    /// reached only through the WPF start, which reads it from the entry assembly).
    /// </summary>
    public class UpdateTests
    {
        [Fact]
        public void TheEditorsProductVersionGivesTheUpdateCheckAVersion()
        {
            string productVersion = FileVersionInfo.GetVersionInfo(typeof(editor::ZenveTec.Update).Assembly.Location).ProductVersion;
            Assert.True(Version.TryParse(productVersion.Replace("*", "0"), out _), productVersion);
        }
    }
}
