/*
 * Runs GASendServerCheck against an app_config.xml served by LoopbackServer, with LC_ALL set to
 * en_US. Each call serves one config and returns whether analytics sending is allowed. The
 * server's Analyze section can stop sending by locale list, by an AllStops flag or by the app
 * version.
 */
using System;
using System.IO;
using Elp.AP;
using Elp.Defines;
using Elp.DL;
using Elp.Util;
using Xunit;

namespace Elp.Tests
{
    /// <summary>
    /// Shares AppAnalyzeTests' collection, so the two never run in parallel.
    /// </summary>
    [Collection("AppAnalyze")]
    public class ServerCheckTests
    {
        /// <summary>As MainModel: the handler is initialized, then GASendServerCheck.GASendCheck runs over the download library.</summary>
        private static bool GASendCheck(string appConfigXml)
        {
            // Where the downloaded config is kept. It is deleted after each call so the next call
            // starts without it.
            string saved = Path.Combine(DirectoryDefine.CONFIG_DIRECTORY_PATH, "app_config.xml");
            using (var server = new LoopbackServer())
            using (var handler = new AppAnalyzeHandler())
            {
                // With en_US, this machine's locale is 0409.
                Environment.SetEnvironmentVariable("LC_ALL", "en_US.UTF-8");
                FilePathUtil.SafeCreateUserDirectory();
                handler.initialize();
                File.WriteAllText(Path.Combine(server.Folder, "app_config.xml"), appConfigXml);
                try
                {
                    // The download goes through http_proxy, which LoopbackServer points at itself.
                    return new GASendServerCheck(new DownloadLibrary(new ProxyInfo(), handler)).GASendCheck();
                }
                finally
                {
                    File.Delete(saved);
                    Environment.SetEnvironmentVariable("LC_ALL", null);
                }
            }
        }

        [Fact]
        public void GASendCheck_FollowsTheServersLocaleList()
        {
            // en-US is LCID 0409.
            Assert.True(GASendCheck("<root><Analyze><TargetLocale><Locale>0409</Locale></TargetLocale></Analyze></root>"));
            // A list without this machine's locale stops sending.
            Assert.False(GASendCheck("<root><Analyze><TargetLocale><Locale>0411</Locale></TargetLocale></Analyze></root>"));
        }

        [Fact]
        public void GASendCheck_StopsForAllStopsAndForThisAppVersion()
        {
            // AllStops set to 1 stops sending whatever the other entries say.
            Assert.False(GASendCheck("<root><Analyze><AllStops>1</AllStops></Analyze></root>"));
            // The version of the assembly holding AppVerCheck is taken as this app's version.
            string ver = typeof(AppVerCheck).Assembly.GetName().Version.ToString();
            Assert.False(GASendCheck($"<root><Analyze><NonTargetAppVer><Ver>{ver}</Ver></NonTargetAppVer></Analyze></root>"));
        }
    }
}
