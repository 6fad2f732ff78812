/*
 * Context menu that marks right-button releases inside it as handled and closes itself at once if
 * opened while its Visibility is Hidden. It attaches both handlers in the constructor and follows
 * the dispose pattern to detach them. Dispose(true) detaches the handlers and suppresses
 * finalization. The finalizer calls Dispose(false), which only sets Disposed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EasyLayoutPrint.Views.Controls.Common
{
    /// <summary>
    /// カスタムコンテキストメニュークラス.
    /// </summary>
    public class CustomContextMenu : ContextMenu, IDisposable
    {
        /// <summary>
        /// constructor.
        /// </summary>
        public CustomContextMenu()
        {
            PreviewMouseRightButtonUp += OnContextMenuMouseRightButtonUp;
            Opened += OnOpened;
            Disposed = false;
        }

        /// <summary>
        /// destructor.
        /// </summary>
        ~CustomContextMenu()
        {
            // Passes false, so the finalizer never touches event handlers.
            Dispose(false);
        }

        /// <summary>
        /// Indicates whether object is disposed.
        /// </summary>
        protected bool Disposed
        {
            get;
            private set;
        }

        /// <summary>
        /// 破棄.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 破棄.
        /// </summary>
        /// <param name="disposing">イベントハンドラを解除する：true、しない：false</param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls do nothing after the first.
            if (Disposed)
                return;

            if (disposing)
            {
                PreviewMouseRightButtonUp -= OnContextMenuMouseRightButtonUp;
                Opened -= OnOpened;
            }

            Disposed = true;
        }

        /// <summary>
        /// コンテキストメニュー右ボタンクリック.
        /// </summary>
        /// <param name="sender">イベント発火するオブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnContextMenuMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Filters on ChangedButton as well, even though the event is wired only to
            // right-button-up.
            if ((null == e) || (MouseButton.Right != e.ChangedButton))
                return;

            var m = sender as ContextMenu;
            // Setting Handled stops the release from routing further from the menu.
            if (null != m)
                e.Handled = true;
        }

        /// <summary>
        /// Openイベント.
        /// </summary>
        /// <param name="sender">イベント発火するオブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void OnOpened(object sender, System.EventArgs e)
        {
            // A menu set to Hidden still raises Opened when IsOpen becomes true; resetting IsOpen
            // closes it straight away.
            if (Visibility.Equals(Visibility.Hidden))
                IsOpen = false;
        }
    }
}
