using WelmeLio.Core.Data.Model.Interfaces.StorageDelta;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using System;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.Batch;
using VelriTro.Storage.Contract.Interface.Storage.Location;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Interface.Storage.Other;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Parameter;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using VelriTro.Storage.Persistence.Macro;
using VelriTro.Storage.Persistence.Model.Table;
using VelriTro.Storage.Persistence.Storage.Batch;
using VelriTro.Storage.Persistence.Storage.Location;
using VelriTro.Storage.Persistence.Storage.ListDelta;
using VelriTro.Storage.Persistence.Storage.LinkView.Fetch;
using VelriTro.Storage.Persistence.Storage.LinkView.Update;
using VelriTro.Storage.Persistence.Storage.Other;
using VelriTro.Storage.Persistence.Storage.Relation;

namespace VelriTro.Storage.Persistence.Storage
{
	/// <summary>
	/// Primary VelriTro Storage interface
	/// </summary>
	public class VelriTroStorage : IVelriTroStorage
	{
		/// <summary>
		/// Track disposable status of object
		/// </summary>
		private bool _bDisposed = false;

		/// <summary>
		/// Primary connection to storage
		/// </summary>
		private IScopeConnection? _scopeConnection;

		/// <summary>
		/// Each sub-storage is created on first access, cached for the life of this object, and
		/// shares _scopeConnection.
		/// </summary>
		private IFolderStorage _folderStorage;
		private ITagStorage _tagStorage;
		private ISettingStorage _settingsStorage;
		private IAutoFilerStorage _autoFilerStorage;
		private ILocationActiveStorage _locationActiveStorage;
		private ILocationGroupStorage _locationGroupStorage;
		private ILocationMetaStorage _locationMetaStorage;
		private ILinkStorage _linkEditStorage;
		private ILinkListTagStorage _linkListTagStorage;
		private ILinkListNoteStorage _linkListNoteStorage;
		private ILinkListContentStorage _linkListContentStorage;
		private IPageImageStorage _pageImageStorage;
		private IOnlineImageStorage _onlineImageStorage;
		private IFolderLinkStorage _linkFolderStorage;
		private ITagLinkStorage _linkTagStorage;

		private IListDeltaStorage<Guid, TagView> _tagFetch;
		private IListDeltaStorage<Guid, FolderView> _folderFetch;

		/// <summary>
		/// Configure access to storage instance
		/// </summary>
		public VelriTroStorage( IScopeConnection scopeConnection )
		{
			_scopeConnection = scopeConnection;
		}

		#region Standard Dispose
		/// <summary>
		/// Dispose of the instance
		/// </summary>
		public void Dispose()
		{
			this.DisposeObject( true );
			// The connection has already been released, so the finalizer would have nothing left
			// to do.
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Dispose of object from both garbage collection and direct dispose call
		/// </summary>
		protected virtual void DisposeObject( bool bDisposing )
		{
			// Repeat calls do nothing after the first, and _bDisposed is set on both the Dispose
			// path and the finalizer path.
			if( ! _bDisposed )
			{
				// The connection is disposed only on an explicit Dispose. On the finalizer path
				// (bDisposing false), other managed objects may already have been finalized, so
				// they are left alone.
				if( bDisposing )
				{
					if( null != _scopeConnection )
					{
						_scopeConnection.Dispose();
						_scopeConnection = null;
					}
				}
			}
			_bDisposed = true;
		}

		/// <summary>
		/// Determine if object has been disposed
		/// </summary>
		protected bool Disposed
		{
			get { return _bDisposed; }
		}

		/// <summary>
		/// Throw disposed exception if base class has been disposed of 
		/// </summary>
		protected void ThrowIfDisposed()
		{
			if ( _bDisposed )
			{
				throw new ObjectDisposedException( this.GetType().FullName );
			}
		}

		/// <summary>
		/// Deconstructor
		/// </summary>
		~VelriTroStorage()
		{
			DisposeObject( false );
		}
		#endregion  Standard Dispose

		/// <summary>
		/// Create a copy of the storage class
		/// </summary>
		public IVelriTroStorage Clone()
		{
			return new VelriTroStorage( _scopeConnection!.Clone() );
		}

		/// <summary>
		/// Access to CRUD operations for path elements
		/// </summary>
		public IFolderStorage FolderStorage
		{
			get
			{
				ThrowIfDisposed();
				// ThrowIfDisposed runs before the cache check, so a cached instance is never
				// returned after Dispose. The same pattern repeats in every getter below.
				return _folderStorage ?? ( _folderStorage = new FolderStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Access to CRUD operations for search tag elements
		/// </summary>
		public ITagStorage TagStorage
		{
			get
			{
				ThrowIfDisposed();
				return _tagStorage ?? ( _tagStorage = new TagStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Setting level opertaions
		/// </summary>
		public ISettingStorage SettingsStorage
		{
			get
			{
				ThrowIfDisposed();
				return _settingsStorage ?? ( _settingsStorage = new SettingStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// AutoFiler operations of note
		/// </summary>
		public IAutoFilerStorage AutoFilerStorage
		{
			get
			{
				ThrowIfDisposed();
				return _autoFilerStorage ?? ( _autoFilerStorage = new AutoFilerStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Access to retrieve paths from LinkIDs
		/// </summary>
		public ILocationActiveStorage LocationActiveStorage
		{
			get
			{
				ThrowIfDisposed();
				return _locationActiveStorage ?? ( _locationActiveStorage = new LocationActiveStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Link group calls for compiled data
		/// </summary>
		public ILocationGroupStorage LocationGroupStorage
		{
			get
			{
				ThrowIfDisposed();
				return _locationGroupStorage ?? ( _locationGroupStorage = new LocationGroupStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Extract of page level metadata
		/// </summary>
		public ILocationMetaStorage LocationMetaStorage
		{
			get
			{
				ThrowIfDisposed();
				return _locationMetaStorage ?? ( _locationMetaStorage = new LocationMetaStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Access operations for PageID records
		/// </summary>
		public ILinkStorage LinkEditStorage
		{
			get
			{
				ThrowIfDisposed();
				return _linkEditStorage ?? ( _linkEditStorage = new LinkStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Batch Tag operations
		/// </summary>
		public ILinkListTagStorage LinkListTagStorage
		{
			get
			{
				ThrowIfDisposed();
				return _linkListTagStorage ?? ( _linkListTagStorage = new LinkListTagStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Batch Note operations
		/// </summary>
		public ILinkListNoteStorage LinkListNoteStorage
		{
			get
			{
				ThrowIfDisposed();
				return _linkListNoteStorage ?? ( _linkListNoteStorage = new LinkListNoteStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Batch Content operations
		/// </summary>
		public ILinkListContentStorage LinkListContentStorage
		{
			get
			{
				ThrowIfDisposed();
				return _linkListContentStorage ?? ( _linkListContentStorage = new LinkListContentStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Access to PageImage operations
		/// </summary>
		public IPageImageStorage PageImageStorage
		{
			get
			{
				ThrowIfDisposed();
				return _pageImageStorage ?? ( _pageImageStorage = new PageImageStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Access to ImageCache operations
		/// </summary>
		public IOnlineImageStorage OnlineImageStorage
		{
			get
			{
				ThrowIfDisposed();
				return _onlineImageStorage ?? ( _onlineImageStorage = new OnlineImageStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Folder and PageID link operations
		/// </summary>
		public IFolderLinkStorage LinkFolderStorage
		{
			get
			{
				ThrowIfDisposed();
				return _linkFolderStorage ?? ( _linkFolderStorage = new FolderLinkStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Tag and PageID link operations
		/// </summary>
		public ITagLinkStorage LinkTagStorage
		{
			get
			{
				ThrowIfDisposed();
				return _linkTagStorage ?? ( _linkTagStorage = new TagLinkStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Access fetching of tag views
		/// </summary>
		public IListDeltaStorage<Guid, TagView> TagFetch
		{
			get
			{
				ThrowIfDisposed();
				return _tagFetch ?? ( _tagFetch = new TagFetch( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// Access fetching of folder views
		/// </summary>
		public IListDeltaStorage<Guid, FolderView> FolderFetch
		{
			get
			{
				ThrowIfDisposed();
				return _folderFetch ?? ( _folderFetch = new FolderFetch( _scopeConnection! ) );
			}
		}

		private LinkIDStorage? _linkIDStorage;
		/// <summary>
		/// Private and created lazily like the public storages. Its getter runs ThrowIfDisposed for
		/// every link-check method that goes through it.
		/// </summary>
		private LinkIDStorage LinkIDStorage
		{
			get
			{
				ThrowIfDisposed();
				return _linkIDStorage ?? ( _linkIDStorage = new LinkIDStorage( _scopeConnection! ) );
			}
		}

		/// <summary>
		/// The click is recorded first, then a LinkClicked log entry is written. These are two
		/// separate calls, not one combined step.
		/// </summary>
		public void LinkClicked( ILinkIDEquate linkID, string browserID )
		{
			LinkIDStorage.UpdateLinkClicked( linkID, browserID );
			LinkEditStorage.AddLog( linkID, LinkLogType.LinkClicked, "Link Clicked." );
		}

		/// <summary>
		/// Get unchecked
		/// </summary>
		public IEnumerable<LinkURL> GetUncheckedLinks()
		{
			return LinkIDStorage.GetUncheckedLinks();
		}

		/// <summary>
		///  Get unchecked folder links
		/// </summary>
		public IEnumerable<LinkURL> GetUncheckedFolderLinks( Guid guidFolderID, bool bInvalid )
		{
			return LinkIDStorage.GetUncheckedFolderLinks( guidFolderID, bInvalid );
		}

		public IEnumerable<LinkURL> GetLinksToCheck( TimeSpan spanWindow )
		{
			return LinkIDStorage.GetLinksToCheck( spanWindow );
		}

		public DateTime? GetOldestCheck()
		{
			return LinkIDStorage.GetOldestCheck();
		}

		/// <summary>
		/// Takes the check lock that ResetLoadingStatus later releases for the same link.
		/// </summary>
		public void SetLoadingStatus( ILinkID linkID )
		{
			LinkIDStorage.SetCheckLock( linkID );
		}

		public void SetLoadingStatus( IEnumerable<ILinkID> enumLinkIDs )
		{
			LinkIDStorage.SetCheckLock( enumLinkIDs );
		}

		public void ResetLoadingStatus( ILinkIDEquate linkID )
		{
			LinkIDStorage.ResetCheckLock( linkID );
		}

		/// <summary> 
		/// Generate link fetch
		/// </summary>
		public ILinkViewFetch CreateLinkViewFetchFolder( Folder? folderOpen, ListFilterQP listFilter )
		{
			ThrowIfDisposed();
			// A null folder is passed on as Guid.Empty. The Folder overload of
			// CreateLinkViewUpdateFolder maps null the same way.
			return new LinkViewFetchFolder( _scopeConnection!, listFilter, ( folderOpen is null ) ? Guid.Empty : folderOpen.ID );
		}

		/// <summary>
		/// Generate link fetch for tags ( OpenTags)
		/// </summary>
		public ILinkViewFetch CreateLinkViewFetchTags( IEnumerable<Tag> tagsOpen, ListFilterQP listFilter )
		{
			ThrowIfDisposed();
			return new LinkViewFetchTags( _scopeConnection!, listFilter, tagsOpen );
		}

		/// <summary>
		/// Generate link fetch for compile group
		/// </summary>
		public ILinkViewFetch CreateLinkViewFetchGroup( LocationGroupCompiled locationGroup, ListFilterQP listFilter )
		{
			ThrowIfDisposed();
			return new LinkViewFetchGroup( _scopeConnection!, listFilter, locationGroup );
		}

		/// <summary>
		/// Generate link fetch for inbox or staging 
		/// </summary>
		public ILinkViewFetch CreateLinkViewFetchOpen( OpenType viewType, ListFilterQP listFilter )
		{
			ThrowIfDisposed();
			return new LinkViewFetchOpen( _scopeConnection!, listFilter, viewType );
		}

		/// <summary>
		/// Generate link fetch for paste to root
		/// </summary>
		public ILinkViewFetch CreateLinkViewFetchConstruct( ListFilterQP listFilter )
		{
			ThrowIfDisposed();
			return new LinkViewFetchConstruct( _scopeConnection!, listFilter );
		}

		/// <summary> 
		/// Create update operation for open view selection
		/// </summary>
		public ILinkViewUpdate CreateLinkViewUpdateOpen( OpenType viewType )
		{
			ThrowIfDisposed();
			return new LinkViewUpdateOpen( _scopeConnection!, viewType );
		}

		/// <summary> 
		/// Create update operation for folder selection
		/// </summary>
		public ILinkViewUpdate CreateLinkViewUpdateFolder( Guid folderID )
		{
			ThrowIfDisposed();
			return new LinkViewUpdateFolder( _scopeConnection!, folderID );
		}

		/// <summary> 
		/// Create update operation for folder selection
		/// </summary>
		public ILinkViewUpdate CreateLinkViewUpdateFolder( Folder? folderOpen )
		{
			ThrowIfDisposed();
			// A null folder maps to Guid.Empty, matching CreateLinkViewFetchFolder.
			return new LinkViewUpdateFolder( _scopeConnection!, folderOpen == null ? Guid.Empty : folderOpen.ID );
		}

		/// <summary> 
		/// Create update operation for tag selection
		/// </summary>
		public ILinkViewUpdate CreateLinkViewUpdateTags( IEnumerable<Tag> enumTags )
		{
			ThrowIfDisposed();
			return new LinkViewUpdateTag( _scopeConnection!, enumTags.Select( o => o.ID ) );
		}

		/// <summary> 
		/// Create update operation for directory selection
		/// </summary>
		public ILinkViewUpdate CreateLinkViewUpdateGroup( LocationGroupCompiled locationGroup )
		{
			ThrowIfDisposed();
			return new LinkViewUpdateGroup( _scopeConnection!, locationGroup );
		}

		/// <summary> 
		/// Create update operation for paste to root
		/// </summary>
		public ILinkViewUpdate CreateLinkViewUpdateConstruct()
		{
			ThrowIfDisposed();
			return new LinkViewUpdateConstruct( _scopeConnection! );
		}

		public IDisposable EnterLargeLinkUpdate()
		{
			ThrowIfDisposed();
			// The caller owns the returned handle and must dispose it to leave the lock scope.
			return _scopeConnection!.EnterLock();
		}

		public long GetTableDataSize<TTable>()
		{
			// A null filter measures the whole table for TTable.
			return DatabaseOperations.GetTableSize<TTable>( _scopeConnection!, null );
		}

		public long GetIconsDataSize()
		{
			// Icons and images share the OnlineImageEntity table and are split only by this
			// ImageType filter. Both literals must stay in step with the values ImageType holds.
			return DatabaseOperations.GetTableSize<OnlineImageEntity>( _scopeConnection!, "ImageType = 0" );
		}

		public long GetImagesDataSize()
		{
			return DatabaseOperations.GetTableSize<OnlineImageEntity>( _scopeConnection!, "ImageType = 1" );
		}

		public int RemoveEmptyFolders()
		{
			return RemoveEmptyOperations.DeleteEmptyFolders( _scopeConnection! );
		}

		public int RemoveEmptyTags()
		{
			return RemoveEmptyOperations.DeleteEmptyTags( _scopeConnection! );
		}

		public void CleanOrphanedFolders()
		{
			// Folders are removed first, so the next two calls also catch links and active entries
			// that pointed at the folders just removed. Depth repair runs last, over the folders
			// that remain.
			DatabaseOperations.RemoveOrphaned_Folders( _scopeConnection! );
			DatabaseOperations.RemoveOrphaned_FolderLinks( _scopeConnection! );
			DatabaseOperations.RemoveOrphaned_FolderActives( _scopeConnection! );

			DatabaseOperations.RepairDepth_Folders( _scopeConnection! );
		}

		public void CleanOrphanedTags()
		{
			DatabaseOperations.RemoveOrphaned_TagLinks( _scopeConnection! );
		}

		/// <summary>
		/// Reset all check locks based on longest reasonable period in which to complete load
		/// </summary>
		public void ResetCheckLocks()
		{
			// Database state is cleared first, then image load locks, then location check locks.
			DatabaseOperations.CleanState( _scopeConnection! );
			OnlineImageStorage.ClearLoadLocks();
			LocationActiveStorage.ClearCheckLocks();
		}

		public void CleanOrphanedData()
		{
			// Orphan removal runs before Maintenance_Cleanup and ExecuteCleanup, so the final
			// cleanup works on the reduced data. Unlike CleanOrphanedFolders, this does not remove
			// folder actives or repair depth.
			DatabaseOperations.RemoveOrphaned_Folders( _scopeConnection! );
			DatabaseOperations.RemoveOrphaned_FolderLinks( _scopeConnection! );
			
			DatabaseOperations.RemoveOrphaned_TagLinks( _scopeConnection! );

			DatabaseOperations.RemoveOrphaned_LocationLinks( _scopeConnection! );
			DatabaseOperations.RemoveOrphaned_Link( _scopeConnection! );

			DatabaseOperations.Maintenance_Cleanup( _scopeConnection! );

			_scopeConnection!.ExecuteCleanup();
		}
	}
}
