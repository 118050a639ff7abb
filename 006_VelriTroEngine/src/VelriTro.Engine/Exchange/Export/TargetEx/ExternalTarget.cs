using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Exchange.Export.Interfaces;
using VelriTro.Engine.Exchange.Export.Storage;
using VelriTro.Engine.Exchange.Model;

namespace VelriTro.Engine.Exchange.Export.TargetEx
{
    /// <summary>
    /// Base class for all external targets
    /// </summary>
    public abstract class ExternalTarget
    {
        #region Instance variables

        private readonly LinkStorageText _storageText;

        private readonly IExtractSource _extraSource;

        private readonly ExportOptions _exportOptions;

        /// <summary>
        /// The numner of folders documented
        /// </summary>
        private int _folderCount;

        /// <summary>
        /// The numner of bookmarks documented
        /// </summary>
        private int _linkCount;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalTarget"/> class.
        /// </summary>
        protected ExternalTarget(LinkStorageText storageText, IExtractSource extraSource, ExportOptions exportOptions)
        {
            _storageText = storageText;
            _extraSource = extraSource;
            _exportOptions = exportOptions;
        }

        /// <summary>
        /// Gets the storage.
        /// </summary>
        /// <value>The storage.</value>
        protected LinkStorageText Storage
        {
            get { return _storageText; }
        }

        /// <summary>
        /// Gets the extra source.
        /// </summary>
        /// <value>The extra source.</value>
        protected IExtractSource ExtraSource
        {
            get { return _extraSource; }
        }

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>The options.</value>
        protected ExportOptions Options
        {
            get { return _exportOptions; }
        }

        /// <summary>
        /// Gets the folder count.
        /// </summary>
        /// <value>The folder count.</value>
        public int FolderCount
        {
            get { return _folderCount; }
        }

        /// <summary>
        /// Gets the link count.
        /// </summary>
        /// <value>The link count.</value>
        public int LinkCount
        {
            get { return _linkCount; }
        }

        /// <summary>
        /// Called when [start export].
        /// </summary>
        protected internal virtual void OnStartExport()
        {
            // Counts reset at each start, so an instance can be reused. Overrides must call base,
            // or the previous run's counts carry over.
            _folderCount = 0;
            _linkCount = 0;
        }

        /// <summary>
        /// Called when [enter folder].
        /// </summary>
        /// <param name="folderExport">The folder export.</param>
        protected internal virtual void OnEnterFolder(string folderExport)
        {
            // Only counts when an override calls base. The CSV target's empty override never does,
            // so its FolderCount stays 0.
            _folderCount++;
        }

        /// <summary>
        /// Called when [export link].
        /// </summary>
        /// <param name="linkExport">The link export.</param>
        protected internal virtual void OnExportLink(LinkEx linkExport)
        {
            // Both shown targets call this after writing their output for the link, so a link is
            // counted only once it has been written.
            _linkCount++;
        }

        /// <summary>
        /// Called when [exit folder].
        /// </summary>
        protected internal abstract void OnExitFolder();

        /// <summary>
        /// Called when [finished export].
        /// </summary>
        protected internal abstract void OnFinishedExport();
    }
}
