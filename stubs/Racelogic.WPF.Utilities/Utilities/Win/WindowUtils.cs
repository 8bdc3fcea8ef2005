// Stand-in for the outside library's Racelogic.Utilities.Win.WindowUtils (not served by any registry).
// Adds an "About" entry to a window's system menu (the menu of its title-bar icon).
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Racelogic.Utilities.Win
{
    public static class WindowUtils
    {
        private const int WM_SYSCOMMAND = 0x0112;
        private const uint MF_STRING = 0x0000;
        private const uint MF_SEPARATOR = 0x0800;

        // The command id of the entry; system commands keep their low four bits for themselves.
        private const int AboutCommandId = 0x7F00;

        /// <summary>
        /// Appends a separator and an entry named <paramref name="caption"/> to the window's system menu;
        /// choosing it runs <paramref name="showAbout"/>. The window must have its handle already (call from
        /// OnSourceInitialized or later).
        /// </summary>
        public static void AddAboutItemToSystemMenu(Window window, string caption, Action showAbout)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            IntPtr menu = GetSystemMenu(handle, false);
            if (menu == IntPtr.Zero)
            {
                return;
            }

            AppendMenu(menu, MF_SEPARATOR, UIntPtr.Zero, null);
            AppendMenu(menu, MF_STRING, (UIntPtr)AboutCommandId, caption);
            HwndSource.FromHwnd(handle)?.AddHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
            {
                if (msg == WM_SYSCOMMAND && ((int)wParam.ToInt64() & 0xFFF0) == AboutCommandId)
                {
                    handled = true;
                    showAbout?.Invoke();
                }

                return IntPtr.Zero;
            });
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool AppendMenu(IntPtr hMenu, uint uFlags, UIntPtr uIDNewItem, string lpNewItem);
    }
}
