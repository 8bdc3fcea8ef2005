// Stand-in for the outside library's Racelogic.Utilities.Win.DiskUtils (not served by any registry).
// Tells a window when removable media (a drive letter) arrive or leave.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Racelogic.Utilities.Win
{
    public static class DiskUtils
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_VOLUME = 0x0002;

        /// <summary>
        /// From now on, runs <paramref name="drivesChanged"/> on the window's thread each time a volume is added
        /// or removed (Windows tells every top-level window of this with WM_DEVICECHANGE). The window must have
        /// its handle already (call from OnSourceInitialized or later).
        /// </summary>
        public static void RemovableMediaRegisterForChangeNotificationsAndStartMonitoring(Window window, Action drivesChanged)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            HwndSource.FromHwnd(handle)?.AddHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
            {
                // lParam points to a DEV_BROADCAST_HDR: its size, then the device type.
                int eventType = (int)wParam.ToInt64();
                if (msg == WM_DEVICECHANGE && (eventType == DBT_DEVICEARRIVAL || eventType == DBT_DEVICEREMOVECOMPLETE)
                    && lParam != IntPtr.Zero && Marshal.ReadInt32(lParam, 4) == DBT_DEVTYP_VOLUME)
                {
                    drivesChanged?.Invoke();
                }

                return IntPtr.Zero;
            });
        }
    }
}
