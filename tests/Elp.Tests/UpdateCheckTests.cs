/*
 * Checks AppVerCheck.hasNewVersion against a release list served by LoopbackServer, and the
 * parsing of short version strings. The list's record has to match this machine's OS, so AppXml
 * emits an entry for every form the OS could take. A missing list must give no update and mark the
 * download as failed.
 */
using System;
using System.IO;
using Elp.Defines;
using Elp.DL;
using Elp.Util;
using Xunit;

namespace Elp.Tests
{
    public class UpdateCheckTests
    {
        /// <summary>The release list the update server would serve: one record for every OS entry this machine could report.</summary>
        private static string AppXml(string ver)
        {
            // The OS version is read at run time, so the entries match whatever machine runs the
            // test.
            Version os = Environment.OSVersion.Version;
            string entries = "";
            // Two prefixes times two arch values give four entries, for example "10.0" and "s10.0"
            // each with arch 0 and 1.
            foreach (string prefix in new[] { "", "s" })
                foreach (string arch in new[] { "0", "1" })
                    entries += $"<cover_os><os_ver>{prefix}{os.Major}.{os.Minor}</os_ver><lower>0.0</lower><arch>{arch}</arch></cover_os>";
            return $"<manage_inf><record_set><record ver=\"{ver}\"><cover_os_set>{entries}</cover_os_set></record></record_set></manage_inf>";
        }

        [Fact]
        public void HasNewVersion_ComparesTheServersReleaseList()
        {
            string saved = Path.Combine(DirectoryDefine.CONFIG_DIRECTORY_PATH, "app.xml");
            using (var server = new LoopbackServer())
            {
                File.WriteAllText(Path.Combine(server.Folder, "app.xml"), AppXml("1.10.0"));
                try
                {
                    Assert.True(new AppVerCheck(new DownloadLibrary(new ProxyInfo(), null)).hasNewVersion("1.9.0.0"));
                    // A successful check keeps the downloaded list in the config directory.
                    Assert.True(File.Exists(saved));
                    // An equal version is not new.
                    Assert.False(new AppVerCheck(new DownloadLibrary(new ProxyInfo(), null)).hasNewVersion("1.10.0.0"));
                }
                finally
                {
                    File.Delete(saved);
                }
            }
        }

        [Fact]
        public void StrToVersion_ReadsATwoPartVersion()
        {
            // Missing parts read as 0, whereas new Version("1.10") would leave build and revision
            // at -1.
            Assert.Equal(new Version(1, 10, 0, 0), AppVerCheck.StrToVersion("1.10"));
        }

        [Fact]
        public void HasNewVersion_IsFalseWhenTheServerHasNoList()
        {
            // The server's folder is empty, so app.xml gets a 404.
            using (var server = new LoopbackServer())
            {
                var check = new AppVerCheck(new DownloadLibrary(new ProxyInfo(), null));
                Assert.False(check.hasNewVersion("1.0.0.0"));
                Assert.False(check.IsSuccessfulDL);
            }
        }
    }
}
