/*
 * Deletes folders that hold no pages and have no child folders, and tags attached to no page,
 * returning how many rows were counted for deletion. Each method opens its own update scope from
 * the connection, then repeats a count and a delete using the same WHERE clause until the count
 * reaches zero. Repeating is needed for folders because removing a leaf folder can leave its
 * parent with no pages and no children. The returned total is the sum of the counts taken before
 * each delete.
 */
using System;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace VelriTro.Storage.Persistence.Macro
{
    public static class RemoveEmptyOperations
    {
        public static int DeleteEmptyFolders(IScopeConnection scopeConnection)
        {
            int intOutput = 0;

            // The update scope is disposed when the using block ends, so every count and delete in
            // the loop runs inside this one scope.
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                // delete all empty folders
                string strSQL = @"WHERE Folder.ID NOT IN (SELECT FolderID FROM FolderPage) AND Folder.ID NOT IN (SELECT ParentID FROM Folder)";

                var pm = new
                {
                    DateModified = DateTime.Now
                };

                // find all empty folders
                int intRequired = DTOMacro.ExecuteScalar<int>(scopeInstance, "SELECT COUNT(*) FROM Folder " + strSQL);
                // Example: folders A > B > C, none holding pages. The first count finds only C,
                // which is deleted, then B, then A, so the loop runs three times and returns 3.
                while (intRequired > 0) 
                {
                    // delete empty folders
                    DTOMacro.Execute(scopeInstance, "DELETE FROM Folder " + strSQL, pm);

                    // accumulate count of empty folders
                    intOutput += intRequired;

                    // find remaining empty folders
                    intRequired = DTOMacro.ExecuteScalar<int>(scopeInstance, "SELECT COUNT(*) FROM Folder " + strSQL);
                }

            }

            // Returns 0 when the first count finds no empty folder.
            return intOutput;
        }

        public static int DeleteEmptyTags(IScopeConnection scopeConnection)
        {
            int intOutput = 0;

            // Tags use the same count, delete and recount loop as folders.
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                // delete all empty tags
                string strSQL = @"WHERE Tag.ID NOT IN (SELECT TagID FROM TagPage)";

                var pm = new
                {
                    DateModified = DateTime.Now
                };

                // find all empty tags
                int intRequired = DTOMacro.ExecuteScalar<int>(scopeInstance, "SELECT COUNT(*) FROM Tag " + strSQL);
                // The condition depends only on TagPage, which this loop never changes, so the
                // recount after a delete normally finds nothing more.
                while (intRequired > 0)
                {
                    // delete empty tags
                    DTOMacro.Execute(scopeInstance, "DELETE FROM Tag " + strSQL, pm);

                    // accumulate count of empty tags
                    intOutput += intRequired;

                    // find remaining empty tags
                    intRequired = DTOMacro.ExecuteScalar<int>(scopeInstance, "SELECT COUNT(*) FROM Tag " + strSQL);
                }

            }

            return intOutput;
        }
    }
}
