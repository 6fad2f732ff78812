/*
 * Load handling shared by the modal windows: the loaded window comes to the front and takes the
 * keyboard focus.
 */
using System.Windows;

namespace EasyLayoutPrint.Utils
{
    public static class WindowProcedureUtility
    {
        /// <summary>
        /// ウィンドウ読込時の共通処理
        /// </summary>
        public static void WindowLoaded(object param)
        {
            (param as Window)?.Activate();
        }
    }
}
