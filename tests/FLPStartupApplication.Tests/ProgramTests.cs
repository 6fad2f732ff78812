/*
 * Checks that Program.Main stops at once when another instance is running. A helper thread holds a
 * named Mutex under the product name. Main is then invoked by reflection on its own thread and
 * must return within three seconds.
 */
using System.Reflection;
using System.Threading;
using Xunit;

namespace FLPStartupApplication.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void Main_EndsAtOnceWhileAnotherInstanceRuns()
        {
            using (var cups = new Cups())
            using (var held = new ManualResetEvent(false))
            using (var release = new ManualResetEvent(false))
            {
                // 監視対象があるので、起動した場合は削除されるまで終わらない
                cups.Set("flptest_single", true);
                // Application.ProductName as Main reads it (from the launcher's assembly when the runner's is not the entry)
                string name = typeof(Define).Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
                var other = new Thread(() =>
                {
                    using (var mutex = new Mutex(false, name))
                    {
                        mutex.WaitOne();
                        held.Set();
                        release.WaitOne();
                        mutex.ReleaseMutex();
                    }
                });
                other.Start();
                // Waiting here ensures the mutex is already owned before Main starts.
                held.WaitOne();

                var main = new Thread(() => typeof(Define).Assembly.GetType("FLPStartupApplication.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
                main.Start();
                // The result is taken before the mutex is released. Releasing it and deleting the
                // queue afterwards lets a Main that did start monitoring finish, so the later join
                // does not leave it running.
                bool ended = main.Join(3000);
                release.Set();
                other.Join();
                cups.Dispose();
                main.Join(10000);
                Assert.True(ended);
            }
        }
    }
}
