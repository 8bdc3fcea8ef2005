// Stand-in for the outside suite's ActiproSoftware.Windows.Themes.WindowChrome (not served by any registry).
// Settings for a window's frame, attached to the window; HasCloseButton = false takes away its close button.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace ActiproSoftware.Windows.Themes
{
    public class WindowChrome : DependencyObject
    {
        public static readonly DependencyProperty ChromeProperty = DependencyProperty.RegisterAttached(
            "Chrome", typeof(WindowChrome), typeof(WindowChrome), new PropertyMetadata(null, OnChromeChanged));

        public static readonly DependencyProperty HasCloseButtonProperty = DependencyProperty.Register(
            nameof(HasCloseButton), typeof(bool), typeof(WindowChrome), new PropertyMetadata(true, OnHasCloseButtonChanged));

        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private Window window;

        /// <summary>Whether the window's title bar has its close button (and system menu).</summary>
        public bool HasCloseButton
        {
            get => (bool)GetValue(HasCloseButtonProperty);
            set => SetValue(HasCloseButtonProperty, value);
        }

        public static WindowChrome GetChrome(Window window)
        {
            return (WindowChrome)window.GetValue(ChromeProperty);
        }

        public static void SetChrome(Window window, WindowChrome chrome)
        {
            window.SetValue(ChromeProperty, chrome);
        }

        private static void OnChromeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Window window))
            {
                return;
            }

            if (e.OldValue is WindowChrome oldChrome)
            {
                oldChrome.window = null;
            }

            if (e.NewValue is WindowChrome chrome)
            {
                chrome.window = window;
                window.SourceInitialized += (s, args) =>
                {
                    if (GetChrome(window) == chrome)
                    {
                        chrome.Apply();
                    }
                };
                chrome.Apply();
            }
        }

        private static void OnHasCloseButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((WindowChrome)d).Apply();
        }

        /// <summary>Sets the window's system-menu style to match HasCloseButton once the window has a handle.</summary>
        private void Apply()
        {
            if (window == null)
            {
                return;
            }

            IntPtr handle = new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero)
            {
                return;
            }

            int style = GetWindowLong(handle, GWL_STYLE);
            int newStyle = HasCloseButton ? style | WS_SYSMENU : style & ~WS_SYSMENU;
            if (newStyle != style)
            {
                SetWindowLong(handle, GWL_STYLE, newStyle);
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
