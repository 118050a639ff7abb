/*
 * Export targets that write links back into VelriTro data instead of to a file. InternalTarget is
 * the base: it counts exported links and holds an optional tag filter, and its hooks follow a
 * start, enter-folder, export-link, exit-folder, finish sequence. InternalTargetDirect turns each
 * link into a LinkEx and passes it straight to an ImportProcessor working on the given storage.
 * InternalTargetCompiled instead gathers links into a LinkExCollection keyed by full path, merging
 * repeats and recording the folder path under which each was reached; its path tracking relies on
 * enter and exit calls being paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Engine.Exchange.Common;
using VelriTro.Engine.Exchange.Export.Common;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Exchange.Export.Interfaces;
using VelriTro.Engine.Exchange.Import;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Mapper;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Exchange.Export.Target
{
    public class InternalTargetDirect : InternalTarget
    {
        private readonly ImportProcessor _importProcessor;

        public InternalTargetDirect(IVelriTroStorage linkerStorage, IExtractSource extractSource, ExportOptions exportOptions) : base(extractSource, exportOptions)
        {
            // Empty folder and tag locations are passed here; the other constructor derives both
            // from a destination path.
            _importProcessor = new ImportProcessor(linkerStorage, null, string.Empty, string.Empty);
        }

        public InternalTargetDirect(IVelriTroStorage linkerStorage, string destPath, IExtractSource extraSource, ExportOptions exportOptions) : base(extraSource, exportOptions)
        {
            // The destination path is parsed once into a folder location and a tag location for
            // the import processor.
            LocationParser destPathParser = new LocationParser(destPath);

            _importProcessor = new ImportProcessor(linkerStorage, null, 
                                                   destPathParser.MakeFoldersLocation(), destPathParser.MakeTagsLocation());
        }

        protected internal override void OnStartExport()
        {
            base.OnStartExport();
        }

        protected internal override void OnEnterFolder(Folder folderExport)
        {
            base.OnEnterFolder(folderExport);
        }

        protected internal override void OnExportLink(LinkEdit lnkExport)
        {
            // Folders are not requested (false) here, while tags and notes follow the options; the
            // tags do not pass through FilterTags.
            LinkEx lnkImport = ExtractSource.GetLinkEx(lnkExport, false, Options.IncludeTags, Options.IncludeNotes, Options.IncludeNotesSecret);

            // Import into import processor's storage
            _importProcessor.UpdateDataStore(lnkImport, false);

            base.OnExportLink(lnkExport);
        }

        protected internal override void OnExitFolder(Folder catExport)
        {
            base.OnExitFolder(catExport);
        }

        protected internal override void OnFinishedExport()
        {
            base.OnFinishedExport();
        }
    }

    public class InternalTargetCompiled : InternalTarget
    {
        private readonly LinkExCollection _linkExCollection;
        /// <summary>
        /// Follows folder nesting from the enter and exit hooks so each link can record the folder
        /// it was reached under.
        /// </summary>
        private readonly PathTracker _pathTracker = new PathTracker();

        public InternalTargetCompiled(IExtractSource extraSource, ExportOptions exportOptions) : base(extraSource, exportOptions)
        {
            _linkExCollection = new LinkExCollection();
        }

        /// <summary>
        /// Passing an existing collection lets several exports merge their links into one result.
        /// </summary>
        public InternalTargetCompiled(LinkExCollection linkExCollection, IExtractSource extraSource, ExportOptions exportOptions) : base(extraSource, exportOptions)
        {
            _linkExCollection = linkExCollection;
        }

        public LinkExCollection Result => _linkExCollection;

        protected internal override void OnStartExport()
        {
            base.OnStartExport();
        }

        protected internal override void OnEnterFolder(Folder folderExport)
        {
            _pathTracker.EnterFolder(folderExport.Name);

            base.OnEnterFolder(folderExport);
        }

        protected internal override void OnExportLink(LinkEdit lnkExport)
        {
            // Add returns the entry already held for a full path with isNew false, so stored data
            // is copied only the first time while the traversal path below is added on every
            // visit; a link reached from two folders is filled once and ends with both paths.
            LinkEx lnkImport = _linkExCollection.Add(lnkExport.FullPath, out bool isNew);
            if (isNew)
            {
                LinkExMapper.ImportLink(lnkImport, lnkExport);
                if (Options.IncludeFolders)
                {
                    lnkImport.Folders.Add(ExtractSource.GetFolders(lnkExport));
                }

                if (Options.IncludeTags)
                {
                    // Tags go through FilterTags, so once a filter is set only tags in it survive.
                    lnkImport.Tags.Add(FilterTags(ExtractSource.GetTags(lnkExport)).Select(tag => tag.Name));
                }

                if (Options.IncludeNotes)
                {
                    string strNote = ExtractSource.GetNote(lnkExport);
                    if (!string.IsNullOrEmpty(strNote))
                    {
                        lnkImport.MetaData.SetValue(MetaID.PageNote, strNote);
                    }
                }

                if (Options.IncludeNotesSecret)
                {
                    string strNote = ExtractSource.GetSecretNote(lnkExport);
                    if (!string.IsNullOrEmpty(strNote))
                    {
                        lnkImport.MetaData.SetValue(MetaID.PageNoteSecret, strNote);
                    }
                }
            }

            if (_pathTracker.HavePath)
            {
                lnkImport.Folders.Add(_pathTracker.CurrentPath);
            }

            base.OnExportLink(lnkExport);
        }

        protected internal override void OnExitFolder(Folder catExport)
        {
            // Must mirror each EnterFolder, otherwise later links are recorded under the wrong
            // path.
            _pathTracker.ExitFolder();

            base.OnExitFolder(catExport);
        }

        protected internal override void OnFinishedExport()
        {
            base.OnFinishedExport();
        }
    }

    public abstract class InternalTarget
    {
        private readonly IExtractSource _extractSource;
        /// <summary>
        /// Tag IDs allowed in exports; null or empty means no filtering, and it only grows unless
        /// UpdateFilterTags is called with overwriteExisting.
        /// </summary>
        private HashSet<Guid> _setTagFilterIDs;
        private readonly ExportOptions _exportOptions;
        private int _linkCount;

        protected InternalTarget(IExtractSource extractSource, ExportOptions exportOptions)
        {
            _extractSource = extractSource;
            _exportOptions = exportOptions;
        }

        protected ExportOptions Options
        {
            get { return _exportOptions; }
        }

        protected IExtractSource ExtractSource
        {
            get { return _extractSource; }
        }

        public int LinkCount => _linkCount;

        /// <summary>
        /// An iterator, so the filter set is checked when the result is enumerated, not when this
        /// is called. With filter {A} and tags A, B only A is yielded; with an empty filter both
        /// pass.
        /// </summary>
        public IEnumerable<Tag> FilterTags(IEnumerable<Tag> enumTags)
        {
            if (_setTagFilterIDs == null)
            {
                _setTagFilterIDs = new HashSet<Guid>();
            }

            foreach (Tag tag in enumTags)
            {
                // Test if tag has been filtered in any way
                // If in this context add the tag
                if ((_setTagFilterIDs.Count == 0) || (_setTagFilterIDs.Contains(tag.ID)))
                {
                    yield return tag;
                }
            }
        }

        /// <summary>
        /// With overwriteExisting false the new IDs join those already there; true replaces them,
        /// and true with an empty sequence clears the filter so every tag passes again.
        /// </summary>
        public void UpdateFilterTags(IEnumerable<Tag> enumTags, bool overwriteExisting)
        {
            if (_setTagFilterIDs == null)
            {
                _setTagFilterIDs = new HashSet<Guid>();
            }

            // check if existing tags need to be cleared
            if (overwriteExisting)
            {
                _setTagFilterIDs.Clear();
            }

            _setTagFilterIDs.UnionWith(enumTags.Select(tag => tag.ID));
        }

        protected internal virtual void OnStartExport()
        {
            // Reset so LinkCount reflects only the current run.
            _linkCount = 0;
        }

        protected internal virtual void OnEnterFolder(Folder folderExport)
        {
        }

        protected internal virtual void OnExportLink(LinkEdit linkExport)
        {
            // Overrides call this last, so the count includes each link they handled.
            _linkCount++;
        }

        protected internal virtual void OnExitFolder(Folder folderExport)
        {
        }

        protected internal virtual void OnFinishedExport()
        {
        }
    }
}
