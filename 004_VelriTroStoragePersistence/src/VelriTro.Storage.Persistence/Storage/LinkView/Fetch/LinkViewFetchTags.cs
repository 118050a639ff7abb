/*
 * Narrows the base link-view fetch to pages carrying any of a given set of tags. The tag IDs are
 * copied into an array once at construction. When the WHERE clause is built, they are bound as a
 * list parameter to an IN subquery on TagPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WelmeLio.Core.Data.Persistance.CRM.Interface;
using VelriTro.Storage.Contract.Model.Parameter;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Storage.Persistence.Storage.LinkView.Fetch
{
    public class LinkViewFetchTags : LinkViewFetch
    {
        private readonly Guid[] _aguidTagID;

        internal LinkViewFetchTags(IScopeConnection scopeConnection, ListFilterQP listFilter,
                                   IEnumerable<Tag> tagsOpen)
            : base(scopeConnection, listFilter)
        {
            // The sequence is enumerated once here, so later changes to tagsOpen do not affect the
            // query; a null sequence makes Select throw.
            _aguidTagID = tagsOpen.Select(tag => tag.ID).ToArray();
        }

        protected override void AddScopeJOINExpression(List<string> sqlLines, bool bNoTags)
        {
            // Adds nothing beyond the base JOIN.
            base.AddScopeJOINExpression(sqlLines, bNoTags);
        }

        protected override void AddScopeWHEREExpression(List<string> sqlLines, dynamic dynParams,
                                                       bool bNoTags)
        {
            // A page with any one of the tags matches; it does not need to carry all of them.
            sqlLines.Add("Page.ID IN (SELECT PageID FROM TagPage WHERE TagID IN @tagIDs)");
            dynParams.tagIDs = _aguidTagID;

            base.AddScopeWHEREExpression(sqlLines, (object)dynParams, bNoTags);
        }
    }
}
