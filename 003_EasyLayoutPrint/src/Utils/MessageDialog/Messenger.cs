/*
 * Hands a dialog message from a view model to whoever shows it (the main window answers every
 * messenger), then runs the caller's callback: when Raise returns, the callback has run.
 */
using System;

namespace EasyLayoutPrint.Utils.MessageDialog
{
    /// <summary>
    /// ダイアログ表示要求の通知
    /// </summary>
    public class Messenger
    {
        /// <summary>
        /// 表示要求(メッセージ)を受け取る処理。DialogMessageはモーダルで、ProgressMessageは非モーダルで表示される
        /// </summary>
        public static event Action<object> Raised;

        /// <summary>
        /// メッセージを表示し、その後コールバックを実行する
        /// </summary>
        public void Raise<T>(T message, Action<T> callback)
        {
            Raised?.Invoke(message);
            callback?.Invoke(message);
        }
    }
}
