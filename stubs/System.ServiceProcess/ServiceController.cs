/*
 * Stand-in for System.ServiceProcess's ServiceController under Mono, whose own throws
 * NotImplementedException: the service is the CUPS scheduler, which does the print spooler's
 * work here ("Spooler"). It is Running while the scheduler answers on its socket, Stopped
 * otherwise. Only the members the launcher calls.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1, StartPending = 2, StopPending = 3, Running = 4, ContinuePending = 5, PausePending = 6, Paused = 7
    }

    public class ServiceController : Component
    {
        [DllImport("libcups")] static extern IntPtr cupsServer();
        [DllImport("libcups")] static extern int ippPort();
        [DllImport("libcups")] static extern IntPtr httpConnect2(IntPtr host, int port, IntPtr addrlist, int family, int encryption, int blocking, int msec, IntPtr cancel);
        [DllImport("libcups")] static extern void httpClose(IntPtr http);

        ServiceControllerStatus? status;
        bool disposed;

        // name: "Spooler", the CUPS scheduler
        public ServiceController(string name)
        {
        }

        public ServiceControllerStatus Status
        {
            get
            {
                if (disposed) throw new ObjectDisposedException(GetType().Name);
                if (status == null)
                {
                    IntPtr http = httpConnect2(cupsServer(), ippPort(), IntPtr.Zero, 0, 0, 1, 1000, IntPtr.Zero);
                    status = http != IntPtr.Zero ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
                    if (http != IntPtr.Zero) httpClose(http);
                }
                return status.Value;
            }
        }

        public void Refresh()
        {
            if (disposed) throw new ObjectDisposedException(GetType().Name);
            status = null;
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            Refresh();
            while (Status != desiredStatus)
            {
                Thread.Sleep(250);
                Refresh();
            }
        }

        public void Close()
        {
            status = null;
        }

        protected override void Dispose(bool disposing)
        {
            disposed = true;
            base.Dispose(disposing);
        }
    }
}
