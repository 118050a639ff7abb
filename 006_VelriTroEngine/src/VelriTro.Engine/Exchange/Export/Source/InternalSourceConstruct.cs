/*
 * Exports every link returned by the storage's construct fetch view, and deletes those links the
 * same way. Export first calls OnStartExport on the targets, then walks the view's URLs, opening
 * each link record through the base class's EditLinkStorage and passing it to the targets.
 * OnFinishedExport runs in a finally block, so targets are closed even when the walk is cancelled
 * or throws.
 */
namespace VelriTro.Engine.Exchange.Export.Source
{
    using WelmeLio.Core.Architecture.Interface;
    using WelmeLio.Core.Text.Serialisation.Extensions;
    using VelriTro.Engine.Exchange.Export.Target;
    using VelriTro.Storage.Contract.Interface.Storage;

    /// <summary>
    /// Represents the internal source link list.
    /// </summary>
    public class InternalSourceConstruct : InternalSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InternalSourceConstruct" /> class.
        /// </summary>
        /// <param name="docCurrent">Current document.</param>
        public InternalSourceConstruct(IVelriTroStorage docCurrent)
            : base(docCurrent)
        {
        }

        /// <inheritdoc />
        public override void Export(IMonitor monitor, InternalTarget[] aExternalTargets)
        {
            try
            {
                // Start comes before any link is sent; if a target throws here, the finally block
                // still calls OnFinishedExport on the targets.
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
            // Deletion needs two views of the same storage: the fetch view supplies the URLs and
            // the update view removes each one.
            var viewLinkConstruct = VelriTroStorage.CreateLinkViewFetchConstruct(null);
            var viewLinkUpdate = VelriTroStorage.CreateLinkViewUpdateConstruct();
            foreach (var urlLink in viewLinkConstruct.FetchAllURLs())
            {
                viewLinkUpdate.DeleteLink(urlLink);
            }
        }

        private void _ExportLinks(IMonitor monitor, InternalTarget[] aExternalTargets)
        {
            int iTargetProcessed = 0;
            var viewURLs = VelriTroStorage.CreateLinkViewFetchConstruct(null);
            var enumURL = viewURLs.FetchAllURLs();
            foreach (var urlLink in enumURL)
            {
                // Checked before each link, so cancelling leaves the remaining links unexported
                // while the finish calls still run.
                if (!monitor.Running)
                {
                    break;
                }

                // The base class creates the edit storage on first use and reuses it for every
                // later link.
                var linkRecord = EditLinkStorage.OpenLink(urlLink);
                aExternalTargets.ForEach(t => t.OnExportLink(linkRecord));
                iTargetProcessed += 1;
            }
        }
    }
}
