using System;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using VelriTro.Storage.Contract.Interface.Sync;
using VelriTro.Storage.Contract.Interface.Sync.Relation;
using VelriTro.Storage.Persistence.Macro;
using VelriTro.Storage.Persistence.Sync.Relation;

namespace VelriTro.Storage.Persistence.Sync
{
    /// <summary>
    /// Hands out the sync storage objects, which all share one scope connection. Each storage is
    /// created on first access and kept for the life of this object.
    /// </summary>
    public class VelriTroSync : IVelriTroSync, IDisposable
    {
        private bool _bDisposed;
        private readonly IScopeConnection _scopeConnection;
        private ISummaryStorage _summaryStorage;
        private ITagStorage _tagStorage;
        private IFolderStorage _folderStorage;
        private ITagPageStorage _tagPageStorage;
        private IFolderPageStorage _folderPageStorage;
        private ILinkStorage _linkStorage;
        private ILinkNoteStorage _linkNoteStorage;

        public VelriTroSync
        (
            IScopeConnection scopeConnection
        )
        {
            _scopeConnection = scopeConnection;
        }


        #region IDisposable

        /// <span class="code-SummaryComment"><summary></span>
        /// Cleans up any memory that this object is using.<br />
        /// <span class="code-SummaryComment"></summary></span>
        public void Dispose()
        {
            // true marks an explicit dispose, while the finalizer passes false. SuppressFinalize
            // stops the finalizer from running DisposeObject a second time.
            this.DisposeObject(true);
            GC.SuppressFinalize (this);
        }

        /// <span class="code-SummaryComment"><summary></span>
        /// Cleans up any memory that this object is using.<br />
        /// <span class="code-SummaryComment"></summary></span>
        /// <param name="bDisposing">
        /// Whether or not the managed objects should be disposed of.
        /// </param>
        protected virtual void DisposeObject
        (
            bool bDisposing
        )
        {
            if( ! _bDisposed )
            {
            }

            // Set on every call, including repeated ones. Once set, each storage property throws
            // ObjectDisposedException. Nothing here disposes _scopeConnection, so its lifetime
            // stays with whoever supplied it.
            _bDisposed = true;
        }

        /// <span class="code-SummaryComment"><summary></span>
        /// Determines whether or not this object has been disposed.<br />
        /// <span class="code-SummaryComment"></summary></span>
        /// <value>
        /// Whether or not this object has been disposed already.
        /// </value>
        protected bool Disposed
        {
            get { return _bDisposed; }
        }

        /// <span class="code-SummaryComment"><summary></span>
        /// Verifies that this object has been disposed or not.<br />
        /// <span class="code-SummaryComment"></summary></span>
        /// <exception cref="ObjectDisposedException">
        /// This object has already been disposed.
        /// </exception>
        protected void ThrowIfDisposed()
        {
            if( _bDisposed )
            {
                throw new ObjectDisposedException( GetType().FullName );
            }
        }

        /// <span class="code-SummaryComment"><summary></span>
        /// Destructor, in case Dispose is never called.<br />
        /// <span class="code-SummaryComment"></summary></span>
        ~VelriTroSync()
        {
            this.DisposeObject(false);
        }

        #endregion


        /// <summary>
        /// The clone gets a cloned connection and none of the cached storages. Its storages are
        /// built fresh against the new connection on first access. Clone does not check whether
        /// this instance is disposed.
        /// </summary>
        public IVelriTroSync Clone()
        {
            return new VelriTroSync(
                _scopeConnection.Clone()
            );
        }

        #region Properties

        /// <span class="code-SummaryComment"><summary></span>
        /// Gets to the storage object for any version summaries<br />
        /// <span class="code-SummaryComment"></summary></span>
        public ISummaryStorage SummaryStorage
        {
            get
            {
                // Checked before the cache is consulted, so a disposed instance throws even when
                // the storage was created earlier.
                ThrowIfDisposed();
                // The first access creates and stores the storage. Every later access returns that
                // same instance.
                return _summaryStorage ?? (
                    _summaryStorage = new SummaryStorage(_scopeConnection)
                );
            }
        }

        /// <span class="code-SummaryComment"><summary></span>
        /// Gets to the storage object for tags<br />
        /// <span class="code-SummaryComment"></summary></span>
        public ITagStorage TagStorage
        {
            get
            {
                ThrowIfDisposed();
                return _tagStorage ?? (
                    _tagStorage = new TagStorage(_scopeConnection)
                );
            }
        }

        /// <span class="code-SummaryComment"><summary></span>
        /// Gets to the storage object for quick folders<br />
        /// <span class="code-SummaryComment"></summary></span>
        public IFolderStorage FolderStorage
        {
            get
            {
                ThrowIfDisposed();
                return _folderStorage ?? (
                    _folderStorage = new FolderStorage(_scopeConnection)
                );
            }
        }

        /// <span class="code-SummaryComment"><summary></span>
        /// Gets to the storage object for tag pages<br />
        /// <span class="code-SummaryComment"></summary></span>
        public ITagPageStorage TagPageStorage
        {
            get
            {
                ThrowIfDisposed();
                return _tagPageStorage ?? (
                    _tagPageStorage = new TagPageStorage(_scopeConnection)
                );
            }
        }

        /// <span class="code-SummaryComment"><summary></span>
        /// Gets to the storage object for folder pages<br />
        /// <span class="code-SummaryComment"></summary></span>
        public IFolderPageStorage FolderPageStorage
        {
            get
            {
                ThrowIfDisposed();
                return _folderPageStorage ?? (
                    _folderPageStorage = new FolderPageStorage(_scopeConnection)
                );
            }
        }

        /// <span class="code-SummaryComment"><summary></span>
        /// Gets to the storage object for page links<br />
        /// <span class="code-SummaryComment"></summary></span>
        public ILinkStorage LinkStorage
        {
            get
            {
                ThrowIfDisposed();
                return _linkStorage ?? (
                    _linkStorage = new LinkStorage(_scopeConnection)
                );
            }
        }

        /// <span class="code-SummaryComment"><summary></span>
        /// Gets the storage object for page link notes<br />
        /// <span class="code-SummaryComment"></summary></span>
        public ILinkNoteStorage LinkNoteStorage
        {
            get
            {
                ThrowIfDisposed();
                return _linkNoteStorage ?? (
                    _linkNoteStorage = new LinkNoteStorage(_scopeConnection)
                );
            }
        }

        #endregion


        #region Clean Methods

        /// <span class="code-SummaryComment"><summary></span>
        /// Cleans up any objects that are not being used<br />
        /// <span class="code-SummaryComment"></summary></span>
        public void CleanOrphanedFolders()
        {
            // These cleanups run on the shared connection and, unlike the storage properties, do
            // not check for disposal.
            DatabaseOperations.DeleteOrphaned_Folders(_scopeConnection);
            DatabaseOperations.DeleteOrphaned_FolderLinks(_scopeConnection);
            DatabaseOperations.DeleteOrphaned_FolderActives(_scopeConnection);
        }

        /// <span class="code-SummaryComment"><summary></span>
        /// Cleans up any tags that are not being used<br />
        /// <span class="code-SummaryComment"></summary></span>
        public void CleanOrphanedTags()
        {
            DatabaseOperations.DeleteOrphaned_TagLinks(_scopeConnection);
        }

        /// <span class="code-SummaryComment"><summary></span>
        /// Cleans up any links that are not being used<br />
        /// <span class="code-SummaryComment"></summary></span>
        public void CleanOrphanedLinks()
        {
            // Link notes are removed before unsynced links, the same order used for every call.
            DatabaseOperations.DeleteOrphaned_LinkNotes(_scopeConnection);
            DatabaseOperations.RemoveOrphaned_LinkUnsynced(_scopeConnection);
        }

        #endregion
    }
}
