/*
 * Test helpers: CUPS queues made with lpadmin (removed by Dispose), the scheduler's restart, and
 * the launcher's Startup run as Program runs it, recording the printers of the jobs it reports.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace FLPStartupApplication.Tests
{
    sealed class Cups : IDisposable
    {
        static readonly string ppd = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Cups).Assembly.Location), "..", "..", "stubs", "spooler", "EasyLayoutEditor.ppd"));
        readonly List<string> queues = new List<string>();

        static void Run(string file, string args)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var p = Process.Start(info))
            {
                p.StandardError.ReadToEnd();
                p.WaitForExit();
            }
        }

        /// <summary>Adds or changes a queue; its driver is the editor's (the PPD) or a raw queue's.</summary>
        public void Set(string queue, bool editorDriver)
        {
            Run("lpadmin", "-p " + queue + " -v socket://127.0.0.1:9 " + (editorDriver ? "-P " + ppd : "-m raw"));
            Run("cupsaccept", queue);
            if (!queues.Contains(queue)) queues.Add(queue);
        }

        public void Delete(string queue)
        {
            Run("lpadmin", "-x " + queue);
            queues.Remove(queue);
        }

        public void Print(string queue, string user = null)
        {
            Run("lp", (user != null ? "-U " + user : "") + " -o raw -d " + queue + " " + ppd);
        }

        /// <summary>Stops the scheduler, waits until it has gone, and starts it again.</summary>
        public static void RestartScheduler()
        {
            string pid = File.ReadAllText("/run/cups/cupsd.pid").Trim();
            Run("kill", pid);
            for (int i = 0; i < 100 && Directory.Exists("/proc/" + pid); i++) Thread.Sleep(50);
            Thread.Sleep(700);
            Run("cupsd", "");
            for (int i = 0; i < 100 && !File.Exists("/run/cups/cups.sock"); i++) Thread.Sleep(50);
        }

        public void Dispose()
        {
            foreach (string queue in queues.ToArray()) Delete(queue);
        }
    }

    sealed class Launcher : IDisposable
    {
        readonly Startup startup = new Startup();
        readonly BlockingCollection<string> jobs = new BlockingCollection<string>();
        readonly Cups cups;
        readonly PrintJobMonitor pjMonitor;

        /// <summary>Starts watching the queues that cups holds; Dispose deletes them first.</summary>
        public Launcher(Cups cups)
        {
            this.cups = cups;
            startup.Start();
            pjMonitor = (PrintJobMonitor)typeof(Startup).GetField("pjMonitor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(startup);
            pjMonitor.AddJobEventHandler += (s, e) => jobs.Add(e.PrinterIconName);
        }

        /// <summary>The printer of the next reported job, or null if none comes within ms.</summary>
        public string NextJob(int ms)
        {
            string printer;
            return jobs.TryTake(out printer, ms) ? printer : null;
        }

        /// <summary>Prints to the queue as this user until a job is reported from it.</summary>
        public void AssertWatches(string queue)
        {
            for (int i = 0; i < 20; i++)
            {
                cups.Print(queue);
                if (NextJob(500) == queue)
                {
                    while (NextJob(300) != null) { }
                    return;
                }
            }
            Assert.True(false, queue + " is not watched");
        }

        public bool Ended(int ms)
        {
            return Task.Run(() => startup.Wait()).Wait(ms);
        }

        public void Dispose()
        {
            cups.Dispose();
            if (!Ended(10000))
            {
                // a monitor that does not end fails its test; it is stopped here so that the run goes on
                typeof(PrintJobMonitor).GetField("stopJobMonitor", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pjMonitor, true);
                var changeObjects = (IntPtr[])typeof(PrintJobMonitor).GetField("changeObjects", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pjMonitor);
                NativeMethods.FindClosePrinterChangeNotification(changeObjects[changeObjects.Length - 1]);
            }
            startup.Dispose();
        }
    }
}
