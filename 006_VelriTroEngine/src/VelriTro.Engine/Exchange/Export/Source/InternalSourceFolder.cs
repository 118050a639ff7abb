/*
 * Exports the links of a set of root folders, optionally descending into child folders, and
 * deletes those folders. Export clears the completed-folder set, notifies the targets to start,
 * runs _ExportFolder for each root ID and notifies them to finish in a finally block.
 * _ExportFolder brackets each folder with OnEnterFolder and OnExitFolder, exports its links, marks
 * it complete and then, when Recurse is set, recurses into its children, so child enter/exit pairs
 * nest inside the parent's. Because the completed set is shared by all roots of one Export, a
 * folder reached twice is exported only once.
 */
namespace VelriTro.Engine.Exchange.Export.Source
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WelmeLio.Core.Architecture.Interface;
    using WelmeLio.Core.Text.Serialisation.Extensions;
    using VelriTro.Engine.Exchange.Export.Target;
    using VelriTro.Storage.Contract.Interface.Storage;
    using VelriTro.Storage.Contract.Model.Storage;

    /// <summary>
    /// Represents the internal source link list.
    /// </summary>
    public class InternalSourceFolder : InternalSource
    {
        /// <summary>
        /// Root folder IDs; being a set, a folder passed twice is still one root.
        /// </summary>
        private readonly HashSet<Guid> _folderIDs;
        /// <summary>
        /// Filled as folders finish during one Export and cleared at its start, so a second Export
        /// sends everything again.
        /// </summary>
        private readonly HashSet<Guid> _foldersComplete = new HashSet<Guid>();
        
        /// <summary>
        /// Recursion is on unless the caller turns it off.
        /// </summary>
        private bool _bRecurse = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalSourceFolder" /> class.
        /// </summary>
        /// <param name="docCurrent">Current document.</param>
        /// <param name="folder">The folder containing links to export.</param>
        public InternalSourceFolder(IVelriTroStorage docCurrent, Folder folder)
            : base(docCurrent)
        {
            _folderIDs = new HashSet<Guid>();
            _folderIDs.Add(folder.ID);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalSourceFolder" /> class.
        /// </summary>
        /// <param name="docCurrent">Current document.</param>
        /// <param name="folders">The folders containing links to export.</param>
        public InternalSourceFolder(IVelriTroStorage docCurrent, IEnumerable<Folder> folders)
            : base(docCurrent)
        {
            // The folder sequence is read once here; only the IDs are kept.
            _folderIDs = new HashSet<Guid>(folders.Select(folder => folder.ID));
        }

        /// <summary>
        /// Gets or sets a value indicating whether recurse into folder.
        /// </summary>
        /// <value>
        ///   <c>true</c> if recurse; otherwise, <c>false</c>.
        /// </value>
        public bool Recurse
        {
            get { return _bRecurse; }
            set { _bRecurse = value;  }
        }

        /// <inheritdoc />
        public override void Export(IMonitor monitor, InternalTarget[] aExternalTargets)
        {
            try
            {
                // Without this clear, folders done by an earlier Export would be skipped as
                // already complete.
                _foldersComplete.Clear();

                aExternalTargets.ForEach(t => t.OnStartExport());

                foreach (var folderID in _folderIDs)
                {
                    _ExportFolder(monitor, aExternalTargets, folderID);
                }
            }
            finally
            {
                aExternalTargets.ForEach(t => t.OnFinishedExport());
            }
        }

        /// <inheritdoc />
        public override void DeleteSource()
        {
            // Each root is looked up, deleted, its links marked modified, and orphaned folders
            // cleaned; an ID that no longer resolves is skipped.
            foreach (var folderID in _folderIDs)
            {
                var folder = VelriTroStorage.FolderStorage.GetItem(folderID);
                if (folder != null)
                {
                    VelriTroStorage.FolderStorage.DeleteItem(folder);
                    VelriTroStorage.LinkEditStorage.UpdateLinksModified(new[] {folder});
                    VelriTroStorage.CleanOrphanedFolders();
                }
            }
        }

        private void _ExportFolder(
            IMonitor monitor,
            InternalTarget[] aExternalTargets,
            Guid folderID)
        {
            // Checked before OnEnterFolder, so a repeated folder sends no enter/exit pair and no
            // links a second time.
            if (_foldersComplete.Contains(folderID))
            {
                return;
            }

            Folder folderExport;
            // The empty ID stands for the home folder, which is built with Folder.CreateHome
            // instead of being looked up in folder storage.
            if (folderID == Guid.Empty)
            {
                folderExport = Folder.CreateHome();
            }
            else
            {
                folderExport = VelriTroStorage.FolderStorage.GetItem(folderID);
            }

            // If the folder is not found, no enter or exit call is made and its children are not
            // visited.
            if (folderExport != null)
            {
                aExternalTargets.ForEach(t => t.OnEnterFolder(folderExport));
                int iTargetProcessed = 0;
                var viewLink = VelriTroStorage.CreateLinkViewFetchFolder(folderExport, null);
                foreach (var urlLink in viewLink.FetchAllURLs())
                {
                    if (!monitor.Running)
                    {
                        break;
                    }

                    var linkRecord = EditLinkStorage.OpenLink(urlLink);
                    aExternalTargets.ForEach(t => t.OnExportLink(linkRecord));
                    iTargetProcessed += 1;
                }

                // Marked complete after its own links but before its children, so a child path
                // that leads back to this folder returns at once.
                _foldersComplete.Add(folderExport.ID);

                // Now descend
                if (_bRecurse)
                {
                    iTargetProcessed = 0;
                    // Children are fetched by the ID passed in, so the home folder's children are
                    // looked up with the empty ID.
                    foreach (var folderChild in VelriTroStorage.FolderStorage.FetchChildren(folderID))
                    {
                        // Cancelling stops the descent, but the exit call below still runs for
                        // every folder already entered.
                        if (!monitor.Running)
                        {
                            break;
                        }

                        _ExportFolder(monitor, aExternalTargets, folderChild.ID);
                        iTargetProcessed += 1;
                    }
                }

                // Paired with the OnEnterFolder call above for every folder that was found,
                // including when the link or child loops broke early.
                aExternalTargets.ForEach(t => t.OnExitFolder(folderExport));
            }
        }
    }
}
