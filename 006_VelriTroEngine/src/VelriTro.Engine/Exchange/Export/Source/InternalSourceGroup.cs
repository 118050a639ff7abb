using System.Diagnostics.CodeAnalysis;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation.Extensions;
using VelriTro.Engine.Function.LocationGroupStore.Model;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Parameter;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using VelriTro.Engine.Exchange.Export.Target;

namespace VelriTro.Engine.Exchange.Export.Source
{
    /// <summary>
    /// Holds the handles to the external source supplying proper bookmarks.
    /// </summary>
    public class InternalSourceGroup : InternalSource
    {
        private readonly LocationGroupCompiled _locationGroup;

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalSourceGroup"/> class.
        /// </summary>
        public InternalSourceGroup(IVelriTroStorage docCurrent, LocationGroup locationGroup) : base(docCurrent)
        {
            // The group is compiled once here, against the same storage handed to the base, and
            // every export reuses this compiled form.
            _locationGroup = locationGroup.Compile(docCurrent);
        }

        public LocationGroupCompiled Group
        {
            get { return _locationGroup; }
        }

        /// <summary>
        /// Exports the specified bookmark to the specified target.
        /// </summary>
        public override void Export(IMonitor monitor, InternalTarget[] aExternalTargets)
        {
            // OnFinishedExport runs for every target even when starting or exporting throws, or
            // when the monitor stops the loop early.
            try
            {
                // If one target's OnStartExport throws, later targets are never started but still
                // receive OnFinishedExport.
                aExternalTargets.ForEach(t => t.OnStartExport());
                _ExportLinks(monitor, aExternalTargets);
            }
            finally
            {
                aExternalTargets.ForEach(t => t.OnFinishedExport());
            }
        }

        /// <summary>
        /// Deletes this instance of the source internal - for a group nothing is stored (there is no temporary copy).
        /// </summary>
        public override void DeleteSource()
        {
        }

        [SuppressMessage("ReSharper", "AccessToModifiedClosure")]
        [SuppressMessage("ReSharper", "PossibleAccessOfModifiedClosure")]
        private void _ExportLinks(IMonitor monitor, InternalTarget[] aExternalTargets)
        {
            int intTotal = 0;

            foreach (LinkURL pageData in VelriTroStorage.CreateLinkViewFetchGroup(_locationGroup).FetchAllURLs())
            {
                // Checked before each link, so a stop takes effect between links and returns
                // without an error.
                if (!monitor.Running)
                {
                    return;
                }

                LinkEdit linkRecord = EditLinkStorage.OpenLink(pageData);

                // The same opened record goes to every target, in array order.
                aExternalTargets.ForEach(t => t.OnExportLink(linkRecord));

                intTotal++;
            }
        }
    }
}
