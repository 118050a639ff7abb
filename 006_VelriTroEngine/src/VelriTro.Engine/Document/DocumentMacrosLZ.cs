/*
 * Opens or creates a SQLite-backed landing-zone document and keeps the last one that succeeded in
 * a static field. CheckDocument opens an existing file or creates a new one. When either attempt
 * throws, it deletes the file and tries again, so on the next pass an unreadable file is replaced
 * by a fresh database. OpenDocument and CreateDocument both make sure the tables exist and run
 * CheckStructure before wrapping the storage in a document flagged as LandingZone.
 */
using System;
using System.IO;

using WelmeLio.Core.Data.FactorySqLite;
using WelmeLio.Core.Data.Model.Structure.Extras;
using WelmeLio.Core.Data.Persistance.CRM.Interface;

using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Macro;
using VelriTro.Storage.Persistence.Storage;

using FolderHelper = VelriTro.Storage.Contract.Common.FolderHelper;

namespace VelriTro.Engine.Document
{
    public static class DocumentMacrosLZ
    {
        /// <summary>
        /// Static state shared by every caller; it is set by CheckDocument on success or directly
        /// through LandingZone.
        /// </summary>
        private static VelriTroDocument _linkerDocumentLZ = null;

        public const string FOLDER_LANDING_ZONE = "Landing Zone";
        public const string FOLDER_QUICK_LINKS  = "Quick Links";


        public static VelriTroDocument LandingZone
        {
            get
            {
                return _linkerDocumentLZ;
            }
            set
            {
                _linkerDocumentLZ = value;
            }
        }


        public static VelriTroDocument CheckDocument(string strFileName)
        {
            VelriTroDocument linkerDocument = null;

            int nCounter = 0;
            // The loop stops at the first document obtained or after five failed passes; after
            // five it returns null.
            while (linkerDocument == null && nCounter < 5)
            {
                try
                {
                    if (File.Exists(strFileName))
                    {
                        linkerDocument = OpenDocument(strFileName);
                    }
                    else
                    {
                        linkerDocument = CreateDocument(strFileName);
                    }
                }
                catch (Exception)
                {
                    // Removing the file sends the next pass down the CreateDocument branch; a
                    // failed delete is swallowed, so that pass tries to open the same file again.
                    try
                    {
                        File.Delete(strFileName);
                    }
                    catch
                    {
                    }

                    // Only failures count toward the limit of five.
                    nCounter++;
                }
            }

            // A null result leaves any earlier landing zone in place.
            if (linkerDocument != null) _linkerDocumentLZ = linkerDocument;
            return linkerDocument;
        }

        public static VelriTroDocument OpenDocument(string strFileName)
        {
            VelriTroDocument linkerDocument;


            IScopeConnection scope = null;
            VelriTroStorage linkerStorage = null;

            try
            {
                scope = SQLiteScopeConnection.OpenDataBase(strFileName);
                // The integrity check runs before the table check, so a failing file throws before
                // any tables are touched.
                scope.CheckIntegrity();
                DatabaseOperations.CheckCreateTables(scope);

                linkerStorage = new VelriTroStorage(scope);
                CheckStructure(linkerStorage);

                linkerDocument = new VelriTroDocument(strFileName, linkerStorage) { LandingZone = true };
            }
            catch (Exception)
            {
                // Storage is disposed before the scope it was built on, and the bare throw keeps
                // the original exception for CheckDocument's retry.
                if (linkerStorage != null)
                {
                    linkerStorage.Dispose();
                    linkerStorage = null;
                }
                if (scope != null)
                {
                    ((IDisposable)scope).Dispose();
                    scope = null;
                }

                throw;
            }


            return linkerDocument;
        }

        public static VelriTroDocument CreateDocument(string strFileName)
        {
            // Any exception from here propagates to the caller, which in CheckDocument counts as a
            // failed attempt.
            SQLiteScopeConnection scope = SQLiteScopeConnection.CreateDataBase(strFileName);
            DatabaseOperations.CheckCreateTables(scope);

            VelriTroStorage linkerStorage = new VelriTroStorage(scope);
            CheckStructure(linkerStorage);

            VelriTroDocument linkerDocument = new VelriTroDocument(strFileName, linkerStorage) { LandingZone = true };

            return linkerDocument;
        }

        private static void CheckStructure(VelriTroStorage linkerStorage)
        {
            // All folder and page changes happen inside the large-link-update scope, which is
            // disposed when the block ends.
            using (var bag = linkerStorage.EnterLargeLinkUpdate())
            {
                // Navigation starts at the home folder; CreateFolder is the factory the navigator
                // is given for folders it has to make.
                var treeNavigator = new TreeNavigator<Guid, Folder>(
                        linkerStorage.FolderStorage, Folder.CreateHome(), CreateFolder, FolderHelper.CleanFolderPath);

                Folder linkerFolderLZ;

                Folder linkerFolderHome = Folder.CreateHome();

                // The navigator goes to Quick Links and then to Landing Zone from there; the
                // folder returned by the second move is the one that receives the pages.
                treeNavigator.MoveTo(FOLDER_QUICK_LINKS);
                linkerFolderLZ = treeNavigator.MoveTo(FOLDER_LANDING_ZONE);

                // Pages are moved from the home folder's ID to the landing-zone folder's ID.
                linkerStorage.LinkFolderStorage.TransferPages(linkerFolderHome.ID, linkerFolderLZ.ID, true);
            }
        }

        private static Folder CreateFolder(TreeNavigator<Guid, Folder> treeNavigator, string strName)
        {
            // The new folder's parent is the navigator's current location, and its depth copies
            // the navigator's depth.
            var newFolder = Folder.Create(treeNavigator.Location.ID, strName);
            newFolder.Depth = treeNavigator.Depth;
            return newFolder;
        }
    }
}
