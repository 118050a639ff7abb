/*
 * Fetches folder view rows for list delta synchronisation. FetchAllIDs lists the IDs in the Folder
 * table, and FetchAll builds one SQL query and can narrow it to folders changed since the
 * monitor's LastModified. For each row it hands the row's timestamps to the DeltaMonitor and then
 * yields the row mapped to a FolderView. Both methods are lazy iterators, so the update scope
 * opens only when enumeration starts and stays open until it ends or the enumerator is disposed.
 */
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageDelta;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Text;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Persistence.Model.View;

namespace VelriTro.Storage.Persistence.Storage.ListDelta
{
	/// <summary>
	/// Allow basic folder delta operations 
	/// </summary>
	public class FolderFetch : IListDeltaStorage<Guid, FolderView>
	{
		private readonly IScopeConnection _scopeConnection;

		internal FolderFetch( IScopeConnection scopeConnection )
		{
			_scopeConnection = scopeConnection;
		}

		/// <summary>
		/// Access all IDs from source
		/// </summary>
		public IEnumerable<Guid> FetchAllIDs()
		{
			// The scope stays open for the whole foreach, so a caller that stops early must
			// dispose the enumerator to release it.
			using( var scopeInstance = _scopeConnection.EnterUpdate() )
			{
				// Only rows of the Folder table are listed here, so the synthetic Home row built
				// by FetchAll is not among these IDs.
				foreach( var iItem in DTOMacro.FetchAll<Guid>( scopeInstance, "SELECT ID FROM Folder" ) )
					yield return iItem;
			}
		}

		/// <summary>
		/// Get view information for folders
		/// </summary>
		public IEnumerable<FolderView> FetchAll( DeltaMonitor deltaMonitor )
		{
			// build parameters
			dynamic paramExpando = new ExpandoObject();

			var sbQuery = new StringBuilder();
			
			BaseFetchDetailQuery( sbQuery );

			// With no LastModified, no WHERE clause is added and every folder plus the Home row is
			// returned.
			if( deltaMonitor.LastModified is not null )
			{
				sbQuery.AppendLine( "WHERE " );
				// A folder matches if its own row, its LocationActive row or any of its FolderPage
				// rows changed after the date. The first SELECT always keeps the Home row, whose
				// fixed ID is the same one. For example, with LastModified 10:00, a folder whose
				// only change is a FolderPage row at 10:05 is still returned through the third
				// subquery.
				sbQuery.AppendLine(
					@"folderView.ID IN (
                    SELECT X'00000000000000000000000000000000'
                    UNION
                    SELECT	ID FROM	Folder WHERE DateModified > @dateModified
                    UNION
                    SELECT	FolderID FROM LocationActive WHERE DateModified > @dateModified
                    UNION
                    SELECT	FolderID FROM FolderPage WHERE DateModified > @dateModified
                )" );

				paramExpando.dateModified = deltaMonitor.LastModified;
			}
			
			using( var scopeInstance = _scopeConnection.EnterUpdate() )
			{
				foreach( FolderViewConstruct oItem in DTOMacro.FetchAll<FolderViewConstruct>( scopeInstance, sbQuery.ToString(), paramExpando ) )
				{
					// Any of the three timestamps may be null, for example on the Home row or on a
					// folder with no active entry. They are handed over before the row is yielded.
					deltaMonitor.CheckModified( GetModified(oItem) );
					yield return Mapper.FolderViewMapper.ToDTO( oItem );
				}
			}
		}

		private void BaseFetchDetailQuery( StringBuilder sbQuery )
		{
			// The LEFT JOINs keep folders that have no LocationActive or FolderPage rows; for
			// these SourceStatus, LinkCount and the matching modified dates are null. IsActive is
			// 1 only when a LocationActive row exists. The Home row has depth -1 and is built from
			// a single-row SELECT joined ON 1 = 1, so it appears even when no FolderPage row
			// carries its ID; in that case its LinkCount is null.
			sbQuery.AppendLine(@"
                SELECT
                    ID,
                    ParentID,
                    Name,
                    Depth,
                    LinkCount,
                    IsActive,
                    SourceStatus,
                    FolderModified,
                    ActiveModified,
                    LinkModified
                FROM
                (
                SELECT
                    Folder.ID	            as ID,
                    Folder.ParentID		    as ParentID,
                    Folder.Name			    as Name,
                    Folder.Depth		    as Depth,
                    --
                    CASE WHEN LocationActive.FolderID IS NULL THEN 0 ELSE 1 END as IsActive,
                    LocationActive.SourceStatus as SourceStatus,
                    tempCount.LinkCount         as LinkCount,
                    --
                    Folder.DateModified	        as FolderModified,
                    LocationActive.DateModified as ActiveModified,
                    tempCount.LinkModified      as LinkModified
                FROM
	                Folder
                    LEFT JOIN LocationActive ON (Folder.ID = LocationActive.FolderID)
	                LEFT JOIN
	                (
		                SELECT	FolderID,
				                COUNT(PageID) as LinkCount,
				                MAX(DateModified) as LinkModified
		                FROM FolderPage
		                GROUP BY FolderID
	                ) tempCount ON Folder.ID = tempCount.FolderID

                UNION

	            SELECT
                    X'00000000000000000000000000000000' as ID,
                    X'00000000000000000000000000000000' as ParentID,
                    'Home'			                    as Name,
                    -1		                            as Depth,
                    --
                    0                                   as IsActive,
                    NULL                                as SourceStatus,
                    tempCount.LinkCount                 as LinkCount,
                    --
                    null	                            as FolderModified,
                    null	                            as ActiveModified,
                    tempCount.LinkModified              as LinkModified
                FROM
	                (SELECT 1) homeRow
	                LEFT JOIN
	                (
		                SELECT	FolderID,
				                COUNT(PageID) as LinkCount,
				                MAX(DateModified) as LinkModified
		                FROM FolderPage
                        WHERE   FolderID = X'00000000000000000000000000000000'
		                GROUP BY FolderID
	                ) tempCount ON 1 = 1
                ) folderView"
			);
		}

		/// <summary>
		/// Yields the folder, active-entry and link timestamps in that order for the delta monitor.
		/// </summary>
		private IEnumerable<DateTime?> GetModified( FolderViewConstruct folderView )
		{
			yield return folderView.FolderModified;
			yield return folderView.ActiveModified;
			yield return folderView.LinkModified;
		}
	}
}
