/*
 * Checks that the program named by Define.targetAppName sits beside the launcher's assembly, and
 * that Executor.ProcessStart then reports success.
 */
using System.IO;
using System.Reflection;
using Xunit;

namespace FLPStartupApplication.Tests
{
    public class ExecutorTests
    {
        [Fact]
        public void ProcessStart_StartsTheProgramBesideTheLauncher()
        {
            string dir = Path.GetDirectoryName(typeof(Executor).Assembly.Location);
            Assert.True(File.Exists(Path.Combine(dir, Define.targetAppName)));

            Assert.True(new Executor().ProcessStart());
        }
    }
}
