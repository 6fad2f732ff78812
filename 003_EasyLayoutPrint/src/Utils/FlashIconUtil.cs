/*
 * Flashes a window's caption and/or taskbar button through FlashWindowEx, filling a FLASHWINFO
 * with the handle, flags, count and timeout given.
 */
using System;
using System.Runtime.InteropServices;

namespace EasyLayoutPrint.Utils
{
    public static class FlashIconUtil
    {
        /// <summary>
        /// These are bit masks; FLASHW_ALL equals FLASHW_CAPTION | FLASHW_TRAY (1 | 2).
        /// </summary>
        public const UInt32 FLASHW_ALL = 3;
        public const UInt32 FLASHW_CAPTION = 1;
        public const UInt32 FLASHW_STOP = 0;
        public const UInt32 FLASHW_TIMER = 4;
        public const UInt32 FLASHW_TIMERNOFG = 12;
        public const UInt32 FLASHW_TRAY = 2;

        public static void FlashIcon(IntPtr handleWindow, UInt32 flashState, UInt32 flashCount, UInt32 flashTimeout)
        {
            NativeMethods.FLASHWINFO flashWi;
            flashWi = new NativeMethods.FLASHWINFO();
            // CbSize must hold the structure's marshalled size for the native call to accept it.
            flashWi.CbSize = Convert.ToUInt32(Marshal.SizeOf(flashWi));
            flashWi.Hwnd = handleWindow;
            flashWi.DwFlags = flashState;
            flashWi.UCount = flashCount;
            flashWi.DwTimeout = flashTimeout;
            NativeMethods.FlashWindowEx(ref flashWi);
        }
    }
}
