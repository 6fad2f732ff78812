/*
 * Stand-in for System.Printing's PrintServer under Mono, which has no System.Printing: the local
 * print server, whose Name the spooler stand-in (stubs/spooler) opens as the server handle.
 * Only the members the launcher calls.
 */
using System;

namespace System.Printing
{
    public abstract class PrintSystemObject : IDisposable
    {
        public virtual string Name { get; set; }

        public void Dispose()
        {
        }
    }

    public class PrintServer : PrintSystemObject
    {
        // ローカルプリントサーバ
        public PrintServer()
        {
            Name = @"\\" + Environment.MachineName;
        }
    }
}
