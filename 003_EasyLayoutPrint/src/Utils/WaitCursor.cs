/*
 * Shows the wait cursor for the span of a using block. The constructor saves the current override
 * cursor and sets Wait; Dispose puts the saved cursor back.
 */
using System;
using System.Windows.Input;

namespace EasyLayoutPrint.Utils
{
    public class WaitCursor : IDisposable
    {
        private Cursor restoreCursorValue;
        public WaitCursor()
        {
            CursorChangeUtil.ChangeCursor(out restoreCursorValue);
        }

        protected bool Disposed { get; private set; }

        /// <summary>
        /// Releases resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases resources
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (disposing)
                {
                    // Restores only if the override is still Wait, leaving alone any cursor set
                    // meanwhile by other code. Nested WaitCursors unwind correctly because the
                    // inner one saved Wait.
                    if (Mouse.OverrideCursor == Cursors.Wait)
                    {
                        CursorChangeUtil.RestoreCursor(restoreCursorValue);
                    }
                }
            }

            Disposed = true;
        }
    }
}
