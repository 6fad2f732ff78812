/*
 * Makes a window that the user cannot close through the system menu or Alt+F4. Clearing WS_SYSMENU
 * removes the title-bar menu and close button, and a message hook swallows Alt+F4; only the agree
 * and disagree buttons close it.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using EasyLayoutPrint.ViewModels;

using EasyLayoutPrint.Utils;

namespace EasyLayoutPrint.Views.Controls.PrivacySettings
{
    public partial class PrivacySettingsWindow
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private static readonly int WM_SYSKEYDOWN = 0x0104;
        private static readonly int VK_F4 = 0x73;

        public PrivacySettingsWindow()
        {
            InitializeComponent();

            // The hook needs a window handle, so it is added once the window has loaded and an
            // HwndSource exists.
            Loaded += (o, e) =>
            {
                var hSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                if (hSource != null)
                {
                    hSource.AddHook(WndProc);
                }
            };
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Alt+F4 arrives as WM_SYSKEYDOWN with VK_F4; marking it handled stops the default
            // close.
            if (msg == WM_SYSKEYDOWN && wParam.ToInt32() == VK_F4)
            {
                handled = true;
            }

            return IntPtr.Zero;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var hwnd = new WindowInteropHelper(this).Handle;
            int style = NativeMethods.GetWindowLong(hwnd, GWL_STYLE);
            // Clears the WS_SYSMENU bit and keeps all other style bits.
            style &= ~WS_SYSMENU;
            NativeMethods.SetWindowLong(hwnd, GWL_STYLE, style);
        }
    }
}
