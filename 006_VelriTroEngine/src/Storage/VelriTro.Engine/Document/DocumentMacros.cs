using System;
using System.IO;

using WelmeLio.Core.Data.FactorySqLite;
using WelmeLio.Core.Data.Persistance.CRM.Interface;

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
            if (!File.Exists(strFileName))
            {
                throw new FileNotFoundException("The document '" + strFileName + "' does not exist.", strFileName);
            }

            IScopeConnection scope = null;
            VelriTroStorage linkerStorage = null;

            try
            {
                scope = SQLiteScopeConnection.OpenDataBase(strFileName);
                scope.CheckIntegrity();
                DatabaseOperations.CheckCreateTables(scope);

                linkerStorage = new VelriTroStorage(scope);
                linkerStorage.ResetCheckLocks();

                return new VelriTroDocument(strFileName, linkerStorage);
            }
            catch (Exception)
            {
                if (linkerStorage != null)
                {
                    linkerStorage.Dispose();
                }
                else if (scope != null)
                {
                    ((IDisposable)scope).Dispose();
                }

                throw;
            }
        }

        public static VelriTroDocument CreateDocument(string strFileName)
        {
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
    }
}
