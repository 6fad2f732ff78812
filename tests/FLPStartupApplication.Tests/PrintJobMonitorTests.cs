/*
 * Runs the launcher against real CUPS queues through the Cups and Launcher helpers. Each test
 * creates queues, starts Startup, and checks which queues' jobs the monitor reports. Disposing the
 * Launcher deletes the queues and waits for the monitor to end.
 */
using Xunit;

namespace FLPStartupApplication.Tests
{
    public class PrintJobMonitorTests
    {
        [Fact]
        public void JobOfThisUserIsReported_JobOfAnotherUserIsNot()
        {
            var cups = new Cups();
            cups.Set("flptest_job", true);
            using (var launcher = new Launcher(cups))
            {
                launcher.AssertWatches("flptest_job");

                // A job submitted under another user name must produce no report within a second.
                cups.Print("flptest_job", "flptest_other");
                Assert.Null(launcher.NextJob(1000));
            }
        }

        [Fact]
        public void PrintersAddedChangedAndDeletedAreRescanned_MonitorEndsWithTheLastOne()
        {
            var cups = new Cups();
            cups.Set("flptest_first", true);
            using (var launcher = new Launcher(cups))
            {
                launcher.AssertWatches("flptest_first");

                // 別ドライバのプリンタは監視しない
                cups.Set("flptest_raw", false);
                cups.Print("flptest_raw");
                Assert.Null(launcher.NextJob(1000));

                cups.Set("flptest_added", true);
                launcher.AssertWatches("flptest_added");
                // Switching the raw queue to the editor's PPD must make it watched, which shows
                // that changed printers are rescanned.
                cups.Set("flptest_raw", true);
                launcher.AssertWatches("flptest_raw");

                cups.Delete("flptest_first");
                cups.Delete("flptest_added");
                // With no queue left on the editor's driver, the monitor is expected to end by
                // itself.
                cups.Set("flptest_raw", false);
                Assert.True(launcher.Ended(5000));
            }
        }
    }
}
