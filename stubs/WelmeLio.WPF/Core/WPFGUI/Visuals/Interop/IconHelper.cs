// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace WelmeLio.Core.WPFGUI.Visuals.Interop
{
    /// <summary>Removes the minimise and maximise boxes from a window's title bar (Win32 window style).</summary>
    public static class IconHelper
    {
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const int WS_MINIMIZEBOX = 0x00020000;

        public static void HideMinimizeAndMaximizeBoxes(Window window)
        {
            RemoveStyle(window, WS_MINIMIZEBOX | WS_MAXIMIZEBOX);
        }

        public static void HideMaximizeBox(Window window)
        {
            RemoveStyle(window, WS_MAXIMIZEBOX);
        }

        private static void RemoveStyle(Window window, int style)
        {
            IntPtr hwnd = new WindowInteropHelper(window).EnsureHandle();
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~style);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);
    }
}
