/*
 * Stamps the current local time into Page.DateModified, either for the one page named by a single
 * link ID or for every page named in a sequence of link IDs. Both methods run a parameterized
 * UPDATE through DTOMacro.Execute on a scope instance the caller supplies, so the caller decides
 * which unit of work the change belongs to. The batch method splits its input with Partition(950)
 * and issues one UPDATE per group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Persistence.Helper;

namespace VelriTro.Storage.Persistence.Macro
{
    public static class PageStorageOperations
    {
        public static void UpdateLinkPageModified(IScopeInstance scopeInstance, ILinkID linkIds)
        {
            string strSQL = @"UPDATE Page SET
                                DateModified    = @LastModified
                            WHERE
                                ID = @pageID";

            // DateTime.Now is local time, not UTC, and only PageID is read from the link.
            var pm = new
            {
                LastModified                        = DateTime.Now,
                pageID                              = linkIds.PageID
            };

            // execute update
            DTOMacro.Execute(scopeInstance, strSQL, pm);
        }

        public static void UpdateLinkPagesModified(IScopeInstance scopeInstance, IEnumerable<ILinkID> enumLinks)
        {
            foreach (IEnumerable<ILinkID> enumCurrentLinks in enumLinks.Partition(950))
            {
                string strSQL = @"UPDATE Page SET
                                    DateModified    = @LastModified
                                WHERE
                                    ID IN @pageIDList";

                // The timestamp is taken again for each group, so pages in different groups can
                // get slightly different DateModified values; each group's PageIDs are passed as
                // one list parameter for the IN clause.
                var pm = new
                {
                    LastModified                        = DateTime.Now,
                    pageIDList = enumCurrentLinks.Select(p => p.PageID)
                };

                // execute update
                DTOMacro.Execute(scopeInstance, strSQL, pm);
            }
        }


    }
}
