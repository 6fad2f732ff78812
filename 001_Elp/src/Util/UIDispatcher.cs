/*
 * Runs a callback synchronously on the WPF application's dispatcher thread and blocks the caller
 * until it finishes; if there is no current Application or dispatcher, the callback is skipped.
 */
using System;
using System.Windows;

namespace Elp.Util
{
    /// <summary>
    /// メインスレッドで同期処理を行うDispatcherクラスです。
    /// </summary>
    public class UIDispatcher : IDispatcher
    {
        /// <summary>
        /// 処理を呼び出してからメインスレッドで処理を行います。
        /// </summary>
        /// <param name="callback">処理内容</param>
        public void Invoke(Action callback)
        {
            Application.Current?.Dispatcher?.Invoke(callback);
        }
    }
}
