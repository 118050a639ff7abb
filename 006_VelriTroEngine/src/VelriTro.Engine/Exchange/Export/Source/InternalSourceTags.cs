/*
 * Exports the links selected by a set of tags, and deletes those tags. The tags are copied into a
 * list when the object is built, and the Tags property returns that same list, so changes made
 * through it affect both Export and DeleteSource. Export notifies the targets to start, fetches a
 * link view for the tag list, opens each link and passes it to the targets, then notifies them to
 * finish in a finally block.
 */
namespace VelriTro.Engine.Exchange.Export.Source
{
    using System.Collections.Generic;
    using WelmeLio.Core.Architecture.Interface;
    using WelmeLio.Core.Text.Serialisation.Extensions;
    using VelriTro.Engine.Exchange.Export.Target;
    using VelriTro.Storage.Contract.Interface.Storage;
    using VelriTro.Storage.Contract.Interface.Storage.ListView;
    using VelriTro.Storage.Contract.Model.Storage;

    /// <summary>
    /// Represents the internal source Tag list.
    /// </summary>
    public class InternalSourceTags : InternalSource
    {
        private readonly List<Tag> _listTags;

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalSourceTags" /> class.
        /// </summary>
        /// <param name="docCurrent">Current document.</param>
        /// <param name="enumTags">Link collection.</param>
        public InternalSourceTags(IVelriTroStorage docCurrent, IEnumerable<Tag> enumTags)
            : base(docCurrent)
        {
            // Copying means later changes to the caller's sequence do not change what is exported
            // or deleted.
            _listTags = new List<Tag>(enumTags);
        }

        /// <summary>
        /// Gets the links to export.
        /// </summary>
        public List<Tag> Tags
        {
            // Returns the live list, not a copy; adding or removing tags here changes the next
            // Export or DeleteSource.
            get { return _listTags; }
        }

        /// <inheritdoc />
        public override void Export(IMonitor monitor, InternalTarget[] aExternalTargets)
        {
            try
            {
                aExternalTargets.ForEach(t => t.OnStartExport());
                _ExportLinks(monitor, aExternalTargets);
            }
            finally
            {
                aExternalTargets.ForEach(t => t.OnFinishedExport());
            }
        }

        /// <inheritdoc />
        public override void DeleteSource()
        {
            // All tags are deleted first; links are then marked modified in one call for the whole
            // list, and orphaned tags are cleaned last.
            foreach (var tag in _listTags)
            {
                VelriTroStorage.TagStorage.DeleteItem(tag);
            }

            VelriTroStorage.LinkEditStorage.UpdateLinksModified(_listTags);
            VelriTroStorage.CleanOrphanedTags();
        }

        private void _ExportLinks(IMonitor monitor, InternalTarget[] aExternalTargets)
        {
            int iTargetProcessed = 0;
            // The view is built from the current tag list, so it reflects any changes made through
            // Tags.
            var viewLink = VelriTroStorage.CreateLinkViewFetchTags(_listTags, null);
            foreach (var urlLink in viewLink.FetchAllURLs())
            {
                // Checked before each link, so a cancel stops further exports while the finish
                // calls in Export still run.
                if (!monitor.Running)
                {
                    break;
                }

                // Each link record is opened through the base class's edit storage, which is
                // created on first use.
                var linkRecord = EditLinkStorage.OpenLink(urlLink);
                aExternalTargets.ForEach(t => t.OnExportLink(linkRecord));
                iTargetProcessed += 1;
            }
        }
    }
}
