/*
 * Runs actions through one replaceable dispatcher that starts as a UIDispatcher;
 * SetCurrentDispatcher swaps it out for every later call.
 */
using System;

namespace Elp.Util
{
    public static class DispatcherUtil
    {
        private static IDispatcher currentDispatcher = new UIDispatcher();

        /// <summary>
        /// 初期はUIスレッドのDispatcherが設定されています。  
        /// SetCurrentDispatcher()メソッドを使うとオーバライドできます。  
        /// </summary>
        /// <param name="dispatcher"></param>
        public static void SetCurrentDispatcher(IDispatcher dispatcher)
        {
            currentDispatcher = dispatcher;
        }

        //UIスレッドから呼び出してください
        public static void InvokeCurrentDispatcher(Action action)
        {
            // If null was set, the action is skipped without error.
            currentDispatcher?.Invoke(action);
        }
    }
}
