/*
 * Exports and deletes the links of one open link list, chosen by the OpenType given at
 * construction. Export and DeleteSource each build a fetch view for that open type and walk its
 * URLs; deletion uses a matching update view, while Export opens each link through the base
 * class's edit storage and passes it to the targets between start and finish notifications. The
 * finish calls sit in a finally block.
 */
namespace VelriTro.Engine.Exchange.Export.Source
{
    using WelmeLio.Core.Architecture.Interface;
    using WelmeLio.Core.Text.Serialisation.Extensions;
    using VelriTro.Engine.Exchange.Export.Target;
    using VelriTro.Storage.Contract.Interface.Storage;
    using VelriTro.Storage.Contract.Interface.Storage.ListView;

    /// <summary>
    /// Represents the internal source link list.
    /// </summary>
    public class InternalSourceView : InternalSource
    {
        /// <summary>
        /// Selects the link list used by both Export and DeleteSource; fixed for the object's
        /// lifetime.
        /// </summary>
        private readonly OpenType _openType;

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalSourceView" /> class.
        /// </summary>
        /// <param name="docCurrent">Current document.</param>
        /// <param name="openType">The type of link list to export.</param>
        public InternalSourceView(
            IVelriTroStorage docCurrent,
            OpenType openType)
            : base(docCurrent)
        {
            _openType = openType;
        }

        /// <inheritdoc />
        public override void Export(IMonitor monitor, InternalTarget[] aExternalTargets)
        {
            // The try/finally pairs every OnStartExport with an OnFinishedExport even after a
            // cancel or an exception.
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
            // The fetch view supplies the URLs and the update view for the same open type removes
            // each one.
            var viewLinkConstruct = VelriTroStorage.CreateLinkViewFetchOpen(_openType, null);
            var viewLinkUpdate = VelriTroStorage.CreateLinkViewUpdateOpen(_openType);
            foreach (var urlLink in viewLinkConstruct.FetchAllURLs())
            {
                viewLinkUpdate.DeleteLink(urlLink);
            }
        }

        private void _ExportLinks(IMonitor monitor, InternalTarget[] aExternalTargets)
        {
            int iTargetProcessed = 0;
            // A fresh view is built for each Export call.
            var viewURLs = VelriTroStorage.CreateLinkViewFetchOpen(_openType, null);
            var enumURL = viewURLs.FetchAllURLs();
            foreach (var urlLink in enumURL)
            {
                // Checked before each link; a cancel leaves the rest unexported.
                if (!monitor.Running)
                {
                    break;
                }

                // The edit storage is created on first use by the base class and reused for every
                // later link.
                var linkRecord = EditLinkStorage.OpenLink(urlLink);
                aExternalTargets.ForEach(t => t.OnExportLink(linkRecord));
                iTargetProcessed += 1;
            }
        }
    }
}
