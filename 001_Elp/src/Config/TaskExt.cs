/*
 * Lets a task run un-awaited while still observing its failures: a continuation runs only when the
 * task faults and passes each flattened inner exception to a handler. FireAndForget supplies a
 * handler that logs the stack trace.
 */
using System;
using System.Threading.Tasks;
using Elp.Log;
namespace Elp.Config {
    /// <summary>
    /// クラス拡張クラスです。
    /// </summary>
    public static class TaskExt {
        public static void FireAndForget(this Task task) {
            task.ForgetWithExceptionHandler(exh:
                  (ex) => Logger.WriteLine(string.Format("Uncaught Exception in Task :\n{0}", ex.StackTrace)));
        }

        public static void ForgetWithExceptionHandler(this Task task,Action<Exception> exh) {
            task.ContinueWith(x =>
                {
                    foreach (var ex in x.Exception.Flatten().InnerExceptions)
                        exh(ex);
                }, TaskContinuationOptions.OnlyOnFaulted);

        }
    }
}
