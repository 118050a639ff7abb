/*
 * Narrows the base link-view fetch to pages filed in one folder. The folder ID is captured at
 * construction. When the base class builds its WHERE clause, the override adds a FolderPage
 * subquery and binds its parameter before handing on to the base.
 */
using System;
using System.Collections.Generic;

using WelmeLio.Core.Data.Persistance.CRM.Interface;
using VelriTro.Storage.Contract.Model.Parameter;

namespace VelriTro.Storage.Persistence.Storage.LinkView.Fetch
{
    public class LinkViewFetchFolder : LinkViewFetch
    {
        private readonly Guid _guidFolderID;

        internal LinkViewFetchFolder(IScopeConnection scopeConnection, ListFilterQP listFilter,
                                     Guid guidFolderId)
            : base(scopeConnection, listFilter)
        {
            _guidFolderID = guidFolderId;
        }

        protected override void AddScopeWHEREExpression(List<string> sqlLines, dynamic dynParams,
                                                        bool bNoTags)
        {
            // Matches only pages linked directly to this folder ID, not pages in folders beneath
            // it.
            sqlLines.Add("Page.ID IN (SELECT PageID FROM FolderPage WHERE FolderID = @folderID)");
            dynParams.folderID = _guidFolderID;

            // Cast to object so the base call binds statically, because C# rejects a dynamically
            // dispatched call made through base.
            base.AddScopeWHEREExpression(sqlLines, (object)dynParams, bNoTags);
        }
    }
}
