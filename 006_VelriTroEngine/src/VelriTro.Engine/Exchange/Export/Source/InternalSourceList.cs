/*
 * Exports a caller-supplied sequence of link URLs and deletes them through a caller-supplied
 * update view. The sequence is stored as given rather than copied, so Export and DeleteSource each
 * enumerate it separately, and a lazily built sequence is evaluated again for each. Export wraps
 * the link walk in start and finish notifications to the targets, with the finish calls in a
 * finally block so they still run after a cancel or an exception.
 */
namespace VelriTro.Engine.Exchange.Export.Source
{
    using System.Collections.Generic;
    using WelmeLio.Core.Architecture.Interface;
    using WelmeLio.Core.Text.Serialisation.Extensions;
    using VelriTro.Engine.Exchange.Export.Target;
    using VelriTro.Storage.Contract.Interface.Storage;
    using VelriTro.Storage.Contract.Interface.Storage.ListView;
    using VelriTro.Storage.Contract.Structure;

    /// <summary>
    /// Represents the internal source link list.
    /// </summary>
    public class InternalSourceList : InternalSource
    {
        /// <summary>
        /// May be null, in which case DeleteSource does nothing.
        /// </summary>
        private readonly ILinkViewUpdate _linkViewUpdate;
        /// <summary>
        /// The URLs to export and delete, kept as the reference passed in.
        /// </summary>
        private readonly IEnumerable<LinkURL> _enumLinkView;

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalSourceList" /> class.
        /// </summary>
        /// <param name="docCurrent">Current document.</param>
        /// <param name="linkViewUpdate">List of links to export.</param>
        /// <param name="enumLinkView">List of links to export.</param>
        public InternalSourceList(
            IVelriTroStorage docCurrent,
            ILinkViewUpdate linkViewUpdate,
            IEnumerable<LinkURL> enumLinkView)
            : base(docCurrent)
        {
            _linkViewUpdate = linkViewUpdate;
            _enumLinkView = enumLinkView;
        }

        /// <inheritdoc />
        public override void Export(IMonitor monitor, InternalTarget[] aExternalTargets)
        {
            // The try/finally pairs every OnStartExport with an OnFinishedExport even if the walk
            // throws.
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
            // Without an update view there is no way to delete, so the call returns without
            // touching the links.
            if (_linkViewUpdate == null)
            {
                return;
            }

            foreach (var urlLink in _enumLinkView)
            {
                _linkViewUpdate.DeleteLink(urlLink);
            }
        }

        private void _ExportLinks(IMonitor monitor, InternalTarget[] aExternalTargets)
        {
            int iTargetProcessed = 0;

            // The stored sequence is enumerated afresh here, independent of any enumeration done
            // by DeleteSource.
            foreach (var urlLink in _enumLinkView)
            {
                // Checked before each URL; after a cancel the remaining URLs are not opened.
                if (!monitor.Running)
                {
                    break;
                }

                // Opened through the base class's lazily created edit storage, then passed to the
                // targets.
                var linkRecord = EditLinkStorage.OpenLink(urlLink);
                aExternalTargets.ForEach(t => t.OnExportLink(linkRecord));
                iTargetProcessed += 1;
            }
        }
    }
}
