/*
 * Exchanges link collections through the clipboard, where a custom data format carries the path of
 * a cell-block file kept under a temp folder. Checks for clipboard data and text are cached in
 * nullable flags, which stay set until CheckClipboardData clears them. The save and load methods
 * clear them on every call, so the next check reads the clipboard again.
 */
using System;
using System.IO;
using System.Windows;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using VelriTro.Engine.Exchange.Model;


namespace VelriTro.Engine.Exchange
{
    public static class ClipboardData
    {
        /// <summary>
        /// Cached answers to the presence checks; null means the clipboard has not been asked since
        /// the last CheckClipboardData.
        /// </summary>
        private static bool? _bHaveClipboardData;
        private static bool? _bHaveClipboardText;

        /// <summary>
        /// Built lazily by TempDataPath.
        /// </summary>
        private static string _strTempDataPath;
        public const string LinkExCollectionFormat = "DynamicTable.LinkExCollection";

        public static string SaveLinkExCollection(LinkExCollection linkExCollection)
        {
            // Any file already at this fixed path is deleted, with up to 10 tries. File.Delete
            // does not throw for a missing file, so one clean pass ends the loop. Each failure is
            // logged and uses up one try, and after ten failures in a row the path is still
            // returned.
            string strCellPath = Path.Combine(TempDataPath, "ClipData.bin");
            int intAttempt = 10;
            do
            {
                try
                {
                    File.Delete(strCellPath);
                    intAttempt = 0;
                }
                catch (Exception ex)
                {
                    AppLog.Output.WriteError("Saving cell block", "Clipboard Data", ex);
                    intAttempt--;
                }

            } while (intAttempt > 0);


            CheckClipboardData();

            return strCellPath;
        }

        public static LinkExCollection LoadLinkExCollection(string strBlockPath, bool bNewIDs)
        {
            LinkExCollection linkExCollection = null;

            // The try block sets intAttempt to 0 on its first pass, so this loop runs once before
            // the cached flags are cleared and the local linkExCollection is returned.
            int intAttempt = 10;
            do
            {
                try
                {
                    intAttempt = 0;
                }
                catch (Exception ex)
                {
                    AppLog.Output.WriteError("Loading cell block", "Clipboard Data", ex);
                    intAttempt--;
                }

            } while (intAttempt > 0);

            CheckClipboardData();
            return linkExCollection;
        }

        public static string GetLinkExCollectionPath()
        {
            // Returns an empty string, not null, when the clipboard holds nothing in this format.
            return Clipboard.ContainsData(LinkExCollectionFormat) ? (string)Clipboard.GetData(LinkExCollectionFormat) : String.Empty;
        }

        public static bool HaveClipboardData()
        {
            if (_bHaveClipboardData == null)
            {
                try
                {
                    // True for either a link collection or plain text. Any clipboard exception
                    // caches false, which stays until CheckClipboardData resets it.
                    _bHaveClipboardData = Clipboard.ContainsData(LinkExCollectionFormat) || Clipboard.ContainsText();
                }
                catch (Exception)
                {
                    _bHaveClipboardData = false;
                }
            }

            return _bHaveClipboardData.Value;
        }

        public static bool HaveClipboardText()
        {
            if (_bHaveClipboardText == null)
            {
                try
                {
                    _bHaveClipboardText = Clipboard.ContainsText();
                }
                catch (Exception)
                {
                    _bHaveClipboardText = false;
                }
            }

            return _bHaveClipboardText.Value;
        }



        /// <summary>
        /// Makes the next HaveClipboardData or HaveClipboardText call query the clipboard again.
        /// </summary>
        public static void CheckClipboardData()
        {
            _bHaveClipboardData = null;
            _bHaveClipboardText = null;
        }

        private static string TempDataPath
        {
            get
            {
                if (_strTempDataPath == null)
                {
                    // Runs only on first access, and Directory.CreateDirectory does nothing if the
                    // folder already exists.
                    _strTempDataPath = Path.Combine(Path.GetTempPath(), "DynamicTable");
                    Directory.CreateDirectory(_strTempDataPath);
                }

                return _strTempDataPath;
            }
        }
    }
}
