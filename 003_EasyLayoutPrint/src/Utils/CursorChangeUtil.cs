/*
 * Swaps WPF's application-wide Mouse.OverrideCursor to the wait cursor and back again.
 */
using System.Windows.Input;

namespace EasyLayoutPrint.Utils
{
    public static class CursorChangeUtil
    {
        public static void ChangeCursor()
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }

        /// <summary>
        /// Hands back the prior override, which may be null, so it can later be passed to
        /// RestoreCursor.
        /// </summary>
        public static void ChangeCursor(out Cursor curCursor)
        {
            curCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        /// <summary>
        /// The default null clears the override entirely.
        /// </summary>
        public static void RestoreCursor(Cursor restoreValue = null)
        {
            Mouse.OverrideCursor = restoreValue;
        }
    }
}
