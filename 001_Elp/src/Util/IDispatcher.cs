/*
 * Runs a callback on the thread the implementation chooses.
 */
using System;

namespace Elp.Util
{
    /// <summary>
    /// 処理を実行するスレッドを決めるDispatcherのインターフェース
    /// </summary>
    public interface IDispatcher
    {
        void Invoke(Action callback);
    }
}
