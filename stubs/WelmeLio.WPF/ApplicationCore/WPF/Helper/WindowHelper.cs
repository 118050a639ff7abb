// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Windows;

namespace WelmeLio.ApplicationCore.WPF.Helper
{
    public static class WindowHelper
    {
        /// <summary>Restores the window to the given size (at most the work area), keeping its centre where it was.</summary>
        public static void SetToDemoSize(Window window, double width, double height)
        {
            Rect rectWork = SystemParameters.WorkArea;
            Rect rectWindow = window.WindowState == WindowState.Normal
                ? new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight)
                : window.RestoreBounds;
            window.WindowState = WindowState.Normal;

            double dblCentreX = rectWindow.Left + rectWindow.Width / 2;
            double dblCentreY = rectWindow.Top + rectWindow.Height / 2;
            window.Width = Math.Min(width, rectWork.Width);
            window.Height = Math.Min(height, rectWork.Height);
            window.Left = dblCentreX - window.Width / 2;
            window.Top = dblCentreY - window.Height / 2;
        }
    }
}
