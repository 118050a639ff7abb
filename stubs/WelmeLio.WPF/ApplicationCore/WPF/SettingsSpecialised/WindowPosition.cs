// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Windows;
using WelmeLio.Core.Settings;

namespace WelmeLio.ApplicationCore.WPF.SettingsSpecialised
{
    /// <summary>Keeps a window's place, size and maximised state in a settings node.</summary>
    public class WindowPosition
    {
        private const string LEFT = "Left";
        private const string TOP = "Top";
        private const string WIDTH = "Width";
        private const string HEIGHT = "Height";
        private const string MAXIMIZED = "Maximized";

        private readonly Setting _setting;

        public WindowPosition(Setting setting)
        {
            _setting = setting;
        }

        /// <summary>
        /// Places the window where it was kept, or at the default size centred on its owner or the screen;
        /// a place off all screens is moved back onto the work area.
        /// </summary>
        public void SettingsToWindow(Window window, double defaultWidth, double defaultHeight)
        {
            Rect rectWork = SystemParameters.WorkArea;
            Rect rectScreens = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
                SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);

            double dblWidth = Math.Min(KeptSize(WIDTH, defaultWidth), rectScreens.Width);
            double dblHeight = Math.Min(KeptSize(HEIGHT, defaultHeight), rectScreens.Height);
            double dblLeft = _setting.GetValue(LEFT, double.NaN);
            double dblTop = _setting.GetValue(TOP, double.NaN);

            window.WindowState = WindowState.Normal;
            window.Width = dblWidth;
            window.Height = dblHeight;

            Rect rectWindow = new Rect(dblLeft, dblTop, dblWidth, dblHeight);
            if (double.IsNaN(dblLeft) || double.IsNaN(dblTop) || !rectScreens.IntersectsWith(rectWindow))
            {
                Rect rectCentre = window.Owner != null && window.Owner.WindowState == WindowState.Normal
                    ? new Rect(window.Owner.Left, window.Owner.Top, window.Owner.ActualWidth, window.Owner.ActualHeight)
                    : rectWork;
                dblLeft = rectCentre.Left + (rectCentre.Width - dblWidth) / 2;
                dblTop = rectCentre.Top + (rectCentre.Height - dblHeight) / 2;
            }

            // keep the title bar reachable
            window.Left = Math.Max(rectScreens.Left, Math.Min(dblLeft, rectScreens.Right - dblWidth));
            window.Top = Math.Max(rectScreens.Top, Math.Min(dblTop, rectScreens.Bottom - dblHeight));

            if (_setting.GetValue(MAXIMIZED, false))
            {
                window.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Keeps whether the window is maximised and its normal place and size; a window closed while not normal
        /// (its restore bounds are then gone) leaves the kept place as it was.
        /// </summary>
        public void WindowToSettings(Window window)
        {
            _setting.SetValue(MAXIMIZED, window.WindowState == WindowState.Maximized);

            Rect rectBounds = window.WindowState == WindowState.Normal
                ? new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight)
                : window.RestoreBounds;
            if (rectBounds.IsEmpty || double.IsNaN(rectBounds.Left) || double.IsNaN(rectBounds.Top) || rectBounds.Width <= 0 || rectBounds.Height <= 0)
            {
                return;
            }

            _setting.SetValue(LEFT, rectBounds.Left);
            _setting.SetValue(TOP, rectBounds.Top);
            _setting.SetValue(WIDTH, rectBounds.Width);
            _setting.SetValue(HEIGHT, rectBounds.Height);
        }

        private double KeptSize(string strName, double dblDefault)
        {
            double dblSize = _setting.GetValue(strName, dblDefault);
            return dblSize > 0 ? dblSize : dblDefault;
        }
    }
}
