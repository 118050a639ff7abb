using VelriTro.Engine.Exchange.Common;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Exchange.Export.Interfaces;
using VelriTro.Engine.Exchange.Export.Storage;
using VelriTro.Engine.Exchange.Model;

namespace VelriTro.Engine.Exchange.Export.TargetEx
{
    /// <summary>
    /// Output a list of tabbed URL
    /// </summary>
    public class ExternalTargetText : ExternalTarget
    {
        #region Instance variables

        /// <summary>
        /// Used to keep track of the link inside which folder
        /// </summary>
        private readonly PathTracker _pathTracker = new PathTracker();

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalTargetText"/> class.
        /// </summary>
        public ExternalTargetText(LinkStorageText storageText, IExtractSource extraSource, ExportOptions exportOptions) : base(storageText, extraSource, exportOptions)
        {
        }

        /// <summary>
        /// Called when [start export].
        /// </summary>
        protected internal override void OnStartExport()
        {
            base.OnStartExport();
        }

        /// <summary>
        /// Called when [enter folder].
        /// </summary>
        /// <param name="folderExport">The folder export.</param>
        protected internal override void OnEnterFolder(string folderExport)
        {
            // Entering first makes the printed path and Depth include the new folder.
            _pathTracker.EnterFolder(folderExport);

            Storage.Output.WriteLine(_pathTracker.CurrentPath);
            Storage.Output.WriteLine();

            base.OnEnterFolder(folderExport);
        }

        /// <summary>
        /// Called when [export link].
        /// </summary>
        /// <param name="lnkExport">The LNK export.</param>
        protected internal override void OnExportLink(LinkEx lnkExport)
        {
            string strUrl = lnkExport.PageURL;

            // One tab per nesting level: a link two folders deep gets two leading tabs.
            Storage.Output.Write(new string('\t', _pathTracker.Depth));
            Storage.Output.WriteLine(strUrl);

            base.OnExportLink(lnkExport);
        }

        /// <summary>
        /// Called when [exit folder].
        /// </summary>
        protected internal override void OnExitFolder()
        {
            // A blank line closes the folder block. Each enter must be paired with an exit, or the
            // tracked depth drifts for the links that follow.
            Storage.Output.WriteLine();

            _pathTracker.ExitFolder();
        }

        /// <summary>
        /// Called when [finished export].
        /// </summary>
        protected internal override void OnFinishedExport()
        {
            Storage.Close();
        }
    }
}
