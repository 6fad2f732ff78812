/*
 * Checks that AppAnalyzeHandler writes a sent event to its log only when the user has not opted
 * out and has agreed to the license. The same event is sent under both settings, and the log file
 * is read after each send.
 */
using System.IO;
using Elp.AP;
using Elp.Util;
using Xunit;

namespace Elp.Tests
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel, and ServerCheckTests shares this
    /// collection and the same handler setup.
    /// </summary>
    [Collection("AppAnalyze")]
    public class AppAnalyzeTests
    {
        [Fact]
        public void SentEvents_ReachTheModuleOnlyWithConsent()
        {
            // The log lies in the handler's local storage folder. It is removed first so that only
            // this test's sends are in it.
            string log = Path.Combine(AppAnalyzeDefine.APConfigDefine.AP_LOCAL_STORAGE_PATH, "AppAnalyze.log");
            FilePathUtil.SafeCreateUserDirectory();
            File.Delete(log);
            using (var handler = new AppAnalyzeHandler())
            {
                handler.initialize();
                // MainModel without agreement: opted out, license not agreed.
                handler.setOptout(true);
                handler.setLicenseAgreement(false);
                handler.setParamString("add_favorite", "name", "add_favorite");
                // sendParameters still returns true when the event is held back.
                Assert.True(handler.sendParameters("add_favorite"));
                Assert.DoesNotContain("hit ", File.ReadAllText(log));

                // MainModel with agreement.
                handler.setOptout(false);
                handler.setLicenseAgreement(true);
                handler.setParamString("add_favorite", "name", "add_favorite");
                handler.setParamNumber("add_favorite", "count", 3);
                handler.sendParameters("add_favorite");
                // Parameters appear in the order they were set: name, then count.
                Assert.Contains("hit name=add_favorite count=3", File.ReadAllText(log));
            }
            File.Delete(log);
        }
    }
}
