/*
 * Checks that Logger turns tracing on when an ELELog folder exists under the config directory and
 * writes timestamped lines to that day's log file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Elp.Defines;
using Elp.Log;
using Xunit;

namespace Elp.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void Logging_IsOnWhenTheLogFolderExists()
        {
            // The presence of this folder is what switches logging on.
            string dir = Path.Combine(DirectoryDefine.CONFIG_DIRECTORY_PATH, "ELELog");
            Directory.CreateDirectory(dir);
            try
            {
                // Initialize runs after the folder exists, so it sees logging as enabled.
                Logger.Initialize();
                Assert.True(Logger.EnableTraceLog);
                Logger.WriteLine("written");
                Logger.WriteException(new InvalidOperationException("failed"));
                // One log file per day, named yyyyMMdd.log.
                string text = File.ReadAllText(Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".log"));
                // Each line is a "yyyy/MM/dd HH:mm:ss" timestamp, a colon, then the text.
                Assert.Matches(@"\d{4}/\d\d/\d\d \d\d:\d\d:\d\d:written", text);
                // One timestamp before the exception's type name.
                Assert.Matches(@"(?m)^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d:InvalidOperationException$", text);
            }
            finally
            {
                ((DefaultTraceListener)Trace.Listeners["Default"]).LogFileName = null;
                Directory.Delete(dir, true);
            }
        }
    }
}
