/*
 * Opens or creates a document database file and wraps it in a VelriTroDocument, and copies
 * link-check settings from the user's settings into a document. Opening first requires the file to
 * exist, then checks integrity, runs DatabaseOperations.CheckCreateTables and ResetCheckLocks
 * before the document is built. Creating runs only CheckCreateTables. If either fails, the storage
 * is disposed, or the bare connection if no storage was made yet, and the exception is rethrown.
 */
using System;
using System.IO;

using WelmeLio.Core.Data.FactorySqLite;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Settings;

using VelriTro.Engine.AsyncOperation.OnlineCheck.Constant;

using VelriTro.Storage.Persistence.Macro;
using VelriTro.Storage.Persistence.Storage;

namespace VelriTro.Engine.Document
{
    /// <summary>
    /// Opens and creates standard VelriTro documents.
    /// </summary>
    public static class DocumentMacros
    {
        public static VelriTroDocument OpenDocument(string strFileName)
        {
            // A missing file is reported as FileNotFoundException with its path before any
            // connection is opened.
            if (!File.Exists(strFileName))
            {
                throw new FileNotFoundException("The document '" + strFileName + "' does not exist.", strFileName);
            }

            // Both start null so the catch can tell how far opening got and dispose only the
            // outermost object that exists.
            IScopeConnection scope = null;
            VelriTroStorage linkerStorage = null;

            try
            {
                scope = SQLiteScopeConnection.OpenDataBase(strFileName);
                scope.CheckIntegrity();
                DatabaseOperations.CheckCreateTables(scope);

                linkerStorage = new VelriTroStorage(scope);
                // Only opening an existing file calls this; CreateDocument does not.
                linkerStorage.ResetCheckLocks();

                return new VelriTroDocument(strFileName, linkerStorage);
            }
            catch (Exception)
            {
                // Once the storage exists, only it is disposed, not the scope it was built on;
                // before that, the scope alone is disposed.
                if (linkerStorage != null)
                {
                    linkerStorage.Dispose();
                }
                else if (scope != null)
                {
                    ((IDisposable)scope).Dispose();
                }

                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }

        public static VelriTroDocument CreateDocument(string strFileName)
        {
            // Created outside the try: if CreateDataBase throws, there is nothing yet to dispose.
            SQLiteScopeConnection scope = SQLiteScopeConnection.CreateDataBase(strFileName);
            VelriTroStorage linkerStorage = null;

            try
            {
                DatabaseOperations.CheckCreateTables(scope);

                linkerStorage = new VelriTroStorage(scope);

                return new VelriTroDocument(strFileName, linkerStorage);
            }
            catch (Exception)
            {
                // The scope is assigned before the try, so it is never null here and the else
                // needs no null check.
                if (linkerStorage != null)
                {
                    linkerStorage.Dispose();
                }
                else
                {
                    ((IDisposable)scope).Dispose();
                }

                throw;
            }
        }

        /// <summary>Gives a new document the user's default settings (link checking).</summary>
        public static void InitialiseDefaultSettings(VelriTroDocument document, Setting defaults)
        {
            ApplySettings(document, defaults);
        }

        /// <summary>Stores the link-check settings found under the user's settings node in the document, and applies them.</summary>
        public static void ApplySettings(VelriTroDocument document, Setting settings)
        {
            if (document == null || settings == null)
            {
                return;
            }

            // Copies one value only when its path exists under settings, so a value the user never
            // set leaves the document's stored value alone; T picks the stored type, for example
            // TimeSpan for a window start, with default(T) as GetValue's fallback.
            void Copy<T>(string strName)
            {
                if (settings.GotoPath(strName) != null)
                {
                    document.UpdateSetting(strName, settings.GetValue(strName, default(T)));
                }
            }

            Copy<bool>("LinkCheck/NewEnabled");
            Copy<CheckPeriod>("LinkCheck/NewPeriod");
            Copy<TimeSpan>("LinkCheck/NewStart");
            Copy<TimeSpan>("LinkCheck/NewEnd");
            Copy<bool>("LinkCheck/BackgroundEnabled");
            Copy<int>("LinkCheck/BackgroundLapse");
            Copy<CheckPeriod>("LinkCheck/BackgroundPeriod");
            Copy<TimeSpan>("LinkCheck/BackgroundStart");
            Copy<TimeSpan>("LinkCheck/BackgroundEnd");
            Copy<bool>("LinkCheck/ImageDownload");

            // Runs after all copies, so LinkCheckManager is reloaded once with the complete set
            // and then woken.
            document.LoadSettings();
        }
    }
}
