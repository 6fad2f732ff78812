/*
 * Checks that watching survives a CUPS scheduler restart. The first test uses the full launcher,
 * and a job must be reported again after the restart. The second test starts a bare
 * SpoolerMonitor, taken from a new PrintJobMonitor by reflection, before any printer scan.
 */
using System;
using System.Reflection;
using System.Threading;
using Xunit;

namespace FLPStartupApplication.Tests
{
    public class SpoolerMonitorTests
    {
        [Fact]
        public void PrintersAreWatchedAgainAfterTheSpoolerRestarts()
        {
            var cups = new Cups();
            cups.Set("flptest_restart", true);
            using (var launcher = new Launcher(cups))
            {
                launcher.AssertWatches("flptest_restart");

                Cups.RestartScheduler();
                launcher.AssertWatches("flptest_restart");
            }
        }

        [Fact]
        public void RestartBeforeTheFirstScan_KeepsRestartWatching()
        {
            var pjMonitor = new PrintJobMonitor();
            var spoolerMonitor = (SpoolerMonitor)typeof(PrintJobMonitor).GetField("spoolerMonitor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pjMonitor);
            using (var restarted = new ManualResetEvent(false))
            {
                spoolerMonitor.SpoolerRestartEvent += (s, e) => restarted.Set();
                spoolerMonitor.Start();
                // The pause gives the monitor time to begin watching before the scheduler is
                // stopped.
                Thread.Sleep(500);

                Cups.RestartScheduler();
                bool seen = restarted.WaitOne(5000);
                // The monitor is disposed before asserting, so a missed event still stops it.
                pjMonitor.Dispose();
                Assert.True(seen);
            }
        }
    }
}
