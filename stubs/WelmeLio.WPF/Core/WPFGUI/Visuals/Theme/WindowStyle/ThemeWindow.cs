// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Visuals.Theme.WindowStyle
{
    /// <summary>
    /// A window in the application's theme: it takes the application's Window style (which WPF gives only to
    /// windows of type Window) and a dark title bar when its background is dark.
    /// </summary>
    public class ThemeWindow : Window
    {
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;

        public ThemeWindow()
        {
            SetResourceReference(StyleProperty, typeof(Window));
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            UpdateTitleBar();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == BackgroundProperty)
            {
                UpdateTitleBar();
            }
        }

        private void UpdateTitleBar()
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            if (hwnd == IntPtr.Zero)
            {
                return;
            }

            int iDark = 0;
            if (Background is SolidColorBrush brush)
            {
                Color color = brush.Color;
                iDark = (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) < 128 ? 1 : 0;
            }

            // fails harmlessly on Windows versions without dark title bars
            DwmSetWindowAttribute(hwnd, DWMWA_USE_IMMERSIVE_DARK_MODE, ref iDark, sizeof(int));
        }

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int value, int size);
    }
}
