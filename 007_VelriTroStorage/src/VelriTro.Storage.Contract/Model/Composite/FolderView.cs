using System;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Storage;
namespace VelriTro.Storage.Contract.Model.Composite {
    /// <summary>
    /// A folder as listed in the tree: the folder, whether it is an active (feed) location with the state
    /// of its last check, and the number of links filed in it.
    /// </summary>
    public class FolderView : Folder {
        private bool _bIsActive;
        private ActiveLocationState? _sourceStatus;
        private int _intLinkCount;

        /* Construction */
        public FolderView() {
        }

        /* Public Properties */

        /// <summary>
        /// True when the folder is filled from an active location (a feed).
        /// </summary>
        public bool IsActive {
            get { return this._bIsActive; }
            set { this.SetAndNotify(ref this._bIsActive, value); }
        }

        /// <summary>
        /// State of the active location's last check; null when the folder is not active.
        /// </summary>
        public ActiveLocationState? SourceStatus {
            get { return this._sourceStatus; }
            set { this.SetAndNotify(ref this._sourceStatus, value); }
        }

        public int LinkCount {
            get { return this._intLinkCount; }
            set { this.SetAndNotify(ref this._intLinkCount, value); }
        }

        /* Public Methods */

        /// <summary>
        /// Copies the columns of a fresher read of the same folder (as in a delta refresh).
        /// </summary>
        public void UpdateFrom(FolderView folderView) {
            // Copies the Folder columns first; the three lines after it copy the columns only a
            // FolderView has. A null argument fails.
            base.UpdateFrom(folderView);
            this.IsActive = folderView.IsActive;
            this.SourceStatus = folderView.SourceStatus;
            this.LinkCount = folderView.LinkCount;
        }

        /* Static Methods */

        /// <summary>
        /// The root folder ("Home").
        /// </summary>
        public static new FolderView CreateHome() {
            // Home has no parent (Guid.Empty), depth 0 and the fixed ID KnownFolder.Home. "new"
            // hides Folder.CreateHome, so a call through Folder still returns a plain Folder.
            return new FolderView() {
                ID = KnownFolder.Home,
                ParentID = Guid.Empty,
                Name = "Home",
                Depth = 0
            };
        }

        /// <summary>
        /// A new folder (no ID yet) under guidParentID.
        /// </summary>
        public static new FolderView Create(Guid guidParentID, string strName) {
            // ID stays Guid.Empty until the folder is stored. Depth is 0 whatever the parent is,
            // not the parent's depth plus one.
            return new FolderView() {
                ID = Guid.Empty,
                ParentID = guidParentID,
                Name = strName,
                Depth = 0
            };
        }
    }
}
