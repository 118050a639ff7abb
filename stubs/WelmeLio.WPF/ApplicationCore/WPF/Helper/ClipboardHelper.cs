// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace WelmeLio.ApplicationCore.WPF.Helper
{
    /// <summary>Clipboard access that survives the clipboard being held by another process for a moment.</summary>
    public static class ClipboardHelper
    {
        private const int RETRY_COUNT = 10;
        private const int RETRY_DELAY_MS = 50;

        /// <summary>True when the clipboard holds text.</summary>
        public static bool HasText()
        {
            return Retry(() => Clipboard.ContainsText(), false);
        }

        /// <summary>True when the clipboard holds HTML (CF_HTML).</summary>
        public static bool HasHTML()
        {
            return Retry(() => Clipboard.ContainsData(DataFormats.Html), false);
        }

        /// <summary>Text on the clipboard (empty when there is none).</summary>
        public static string GetClipboardText()
        {
            return Retry(() => Clipboard.ContainsText() ? Clipboard.GetText() : string.Empty, string.Empty);
        }

        /// <summary>Puts the data object on the clipboard; copy keeps it there after the application ends. False when the clipboard stayed busy.</summary>
        public static bool SetDataObjectSafe(IDataObject dataObject, bool copy)
        {
            if (dataObject == null)
            {
                return false;
            }

            return Retry(() =>
            {
                Clipboard.SetDataObject(dataObject, copy);
                return true;
            }, false);
        }

        private static T Retry<T>(Func<T> action, T failed)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return action();
                }
                catch (COMException)
                {
                    if (attempt >= RETRY_COUNT)
                    {
                        return failed;
                    }
                }
                catch (ExternalException)
                {
                    if (attempt >= RETRY_COUNT)
                    {
                        return failed;
                    }
                }

                Thread.Sleep(RETRY_DELAY_MS);
            }
        }
    }
}
