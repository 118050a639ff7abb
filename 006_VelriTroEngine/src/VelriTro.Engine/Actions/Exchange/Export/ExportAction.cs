/*
 * Exports links from a chosen part of the link storage into one of several text formats, written
 * either to a file or to an in-memory string. Execute picks a source, a text sink and a
 * format-specific target. The source fills an InternalTargetCompiled, LinkExShaper reshapes that
 * result into a named tree, and the tree is walked depth-first through the target's start, folder
 * enter/exit, link and finish hooks. The sink, source and target are held in fields so the failure
 * path can close the sink and the result line can read the target's counts. On any exception the
 * file at the target path is removed and the exception is rethrown.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections.TreeNamed;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Common;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Exchange.Export.Interfaces;
using VelriTro.Engine.Exchange.Export.Source;
using VelriTro.Engine.Exchange.Export.Storage;
using VelriTro.Engine.Exchange.Export.Target;
using VelriTro.Engine.Exchange.Export.TargetEx;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Engine.Exchange.Export.Common;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Export.TargetSpecific;

namespace VelriTro.Engine.Actions.Exchange.Export
{
    internal class ExportAction : IAsynAction<ExportParams, ExportResult>
    {
        private InternalSource _internalSource;
        /// <summary>
        /// Kept as a field so the result message, built after both storage scopes have ended, can
        /// read FolderCount and LinkCount; it stays null when the format has no target.
        /// </summary>
        private ExternalTarget _target = null;
        /// <summary>
        /// Kept as a field so the catch block can close whatever sink was created before the
        /// failure.
        /// </summary>
        private LinkStorageText _storageText = null;

        public void Initialise(Monitor<ExportParams, ExportResult> monitor)
        {
        }

        public void Execute(Monitor<ExportParams, ExportResult> monitor)
        {
            // Stays empty for file exports; only an in-memory string sink fills it.
            string output = string.Empty;

            using (IVelriTroStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                //until export finishes the storage cannot be updated.
                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    try
                    {
                        // One extraction helper, built over the open storage and the secret
                        // manager, is shared by the format target and by the compiled target.
                        IExtractSource extraSource = new VelriTro.Engine.Exchange.Export.Common.ExtractSource(linkerStorage, monitor.Parameter.SecretManager);

                        monitor.SetMessageTemplate("Staring task");
                        _internalSource = CreateSource(linkerStorage, monitor.Parameter);
                        _storageText = CreateStorage(monitor.Parameter);
                        monitor.SetMessageTemplate("Exporting '" + monitor.Parameter.TargetPath + "'");
                        // The target receives the parameter's options as given; the folder setting
                        // decided by IncludeFolders goes only to the compiled target built below.
                        _target = CreateTarget(_storageText, monitor.Parameter, extraSource, monitor.Parameter.ExportOptions);

                        // CreateTarget returns null for a format it has no case for; nothing is
                        // then written, but the sink is still closed and the task reports done.
                        if (_target != null)
                        {
                            // includeFolders drives the tree shaping while exportOptions drives
                            // compilation, and the two can differ: for a Folder source the options
                            // are forced to false whatever CreateFolderTree returns.
                            bool includeFolders = CreateFolderTree(monitor.Parameter.ExportFormat, monitor.Parameter.IncludeFolderTree);
                            VelriTro.Engine.Exchange.Export.Helper.ExportOptions exportOptions = IncludeFolders(monitor.Parameter);

                            InternalTargetCompiled targetCompiled = new InternalTargetCompiled(extraSource, exportOptions);
                            LinkExShaper linkExShaper = new LinkExShaper(includeFolders);
                            // The source writes the links it yields into targetCompiled, whose
                            // Result is then reshaped into a tree rooted at export.
                            _internalSource.Export(monitor, targetCompiled);
                            TreeRoot<LinkEx> export = linkExShaper.Transform(targetCompiled.Result);

                            // The recursive walk must sit between OnStartExport and
                            // OnFinishedExport, each of which the target receives once per export.
                            _target.OnStartExport();
                            this.ExportChildren(monitor, export);
                            _target.OnFinishedExport();
                        }
                        // On success the sink is closed here, and on failure in the catch block,
                        // so it is closed on both paths before the storage scopes end.
                        _storageText.Close();

                        monitor.SetMessageTemplate("Done");

                        if (_storageText is LinkStorageTextString linkStorageString)
                        {
                            output = linkStorageString.Result;
                        }
                    }
                    catch (Exception)
                    {
                        //failure to throw error so close the storage and delete the file.
                        try
                        {
                            // _storageText is still null when the failure happened before
                            // CreateStorage ran. Each cleanup step has its own empty catch, so a
                            // second failure cannot replace the original exception.
                            _storageText?.Close();
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            // For a string export TargetPath is empty, File.Exists returns false,
                            // and nothing is deleted.
                            if (System.IO.File.Exists(monitor.Parameter.TargetPath))
                            {
                                System.IO.File.Delete(monitor.Parameter.TargetPath);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // A bare throw rethrows the original exception with its stack trace, after
                        // both cleanup steps have run even if they failed themselves.
                        throw;
                    }
                }
            }
            // Reached only when no exception escaped; when there is no target, both counts format
            // as empty text.
            monitor.Result = new ExportResult() { Message = string.Format("{0} folders and {1} links exported", _target?.FolderCount, _target?.LinkCount), Output = output, ExportFormat = monitor.Parameter.ExportFormat };
        }

        public void Abandon()
        {
        }

        /// <summary>
        /// Builds the options for the compiled target from the parameter's options and decides
        /// IncludeFolders in a fixed order. A Folder source forces false; otherwise the VelriTro
        /// format forces true; otherwise it is set to true when CreateFolderTree agrees and left as
        /// built from the parameter when it does not. Example: a Document source exported as XML
        /// with IncludeFolderTree true keeps the parameter's setting, because CreateFolderTree
        /// returns false for XML.
        /// </summary>
        private VelriTro.Engine.Exchange.Export.Helper.ExportOptions IncludeFolders(ExportParams exportParams)
        {
            VelriTro.Engine.Exchange.Export.Helper.ExportOptions options = new VelriTro.Engine.Exchange.Export.Helper.ExportOptions(exportParams.ExportOptions);

            if (exportParams.ExportSource == ExportSource.Folder)
            {
                //source is folder so ignore include folders, folders are ignored as the LinShaper Transform explodes them onto the output
                options.IncludeFolders = false;
                return options;
            }

            if (exportParams.ExportFormat == ExportFormat.VelriTro)
            {
                options.IncludeFolders = true;
                return options;
            }

            if ((this.CreateFolderTree(exportParams.ExportFormat, exportParams.IncludeFolderTree) == true))
            {
                options.IncludeFolders = true;
            }

            return options;
        }

        /// <summary>
        /// Returns true only when the folder tree was requested and the format is HTML,
        /// HTMLNetScape or VelriTro; XML, Content, CSV and any other format give false. Example:
        /// CSV with includeFolderTree true gives false, and HTML with it false also gives false.
        /// </summary>
        private bool CreateFolderTree(VelriTro.Engine.Exchange.ExportFormat exportFormat, bool includeFolderTree)
        {
            if (includeFolderTree)
            {
                switch (exportFormat)
                {
                    case ExportFormat.HTML:
                    case ExportFormat.HTMLNetScape:
                    case ExportFormat.VelriTro:
                        return true;
                    case ExportFormat.XML:
                    case ExportFormat.Content:
                    case ExportFormat.CSV:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the tree depth-first and hands folders and links to the target in sorted order. A
        /// node with children is reported as a folder, entered, walked and exited. A node that
        /// carries an item is then exported as a link, so a node with both is emitted after its own
        /// folder has closed.
        /// </summary>
        private void ExportChildren(IMonitor monitor, TreeLeaf<LinkEx> treeLeafParent)
        {
            foreach (TreeLeaf<LinkEx> leaf in treeLeafParent.Children
                .OrderBy(leaf => leaf.HasItem ? $"1:{leaf.Item.Name}" : $"0:{leaf.Name}"))
            {
                // Once the monitor stops running the loop breaks. The caller still runs its
                // OnExitFolder, and each outer level breaks at its next check, so the folders
                // already entered are exited as the walk unwinds.
                if (monitor.Running == false)
                {
                    break;
                }

                if (leaf.Children.Count > 0)
                {
                    _target.OnEnterFolder(leaf.Name);
                    ExportChildren(monitor, leaf);
                    _target.OnExitFolder(); 
                }

                if (leaf.Item != null)
                {
                    _target.OnExportLink(leaf.Item);
                }
            }
        }

        /// <summary>
        /// Maps the export source kind to an InternalSource. Document and Construct resolve fixed
        /// source names against the link storage, and LandingZone resolves the same name as
        /// Construct against the landing-zone storage opened here. Folder and Tags resolve the
        /// caller's SourcePath, Selection and View wrap the selected links in a list source, and
        /// any other kind yields null.
        /// </summary>
        private InternalSource CreateSource(IVelriTroStorage linkerStorage, ExportParams exportParams)
        {
            InternalSource exportSource = null;

            switch (exportParams.ExportSource)
            {
                case ExportSource.Document:
                    exportSource = ExchangeProcessor.ResolveDataSource(linkerStorage, $"[{OpenType.Public}]");
                    break;
                case ExportSource.Selection:
                case ExportSource.View:
                    exportSource = new InternalSourceList(linkerStorage, null, exportParams.SelectedLinks);
                    break;
                case ExportSource.Construct:
                    exportSource = ExchangeProcessor.ResolveDataSource(linkerStorage, "{CON}");
                    break;
                case ExportSource.LandingZone:
                    exportSource = ExchangeProcessor.ResolveDataSource(exportParams.Exchange.LandingZoneStorageOpen(), "{CON}");
                    break;
                case ExportSource.Folder:
                case ExportSource.Tags:
                    exportSource = ExchangeProcessor.ResolveDataSource(linkerStorage, exportParams.SourcePath);
                    break;
            }

            // Only a folder source gets the recursion flag, and it is taken from
            // IncludeFolderTree.
            if (exportSource is InternalSourceFolder)
            {
                (exportSource as InternalSourceFolder).Recurse = exportParams.IncludeFolderTree;
            }

            return exportSource;
        }

        /// <summary>
        /// A null or empty TargetPath selects an in-memory sink whose text Execute returns as
        /// Output; otherwise a file sink is created for that path.
        /// </summary>
        private LinkStorageText CreateStorage(ExportParams exportParams)
        {
            LinkStorageText storageText;

            if (string.IsNullOrEmpty(exportParams.TargetPath))
            {
                storageText = new LinkStorageTextString();
            }
            else
            {
                storageText = new LinkStorageTextFile(exportParams.TargetPath);
            }
            return storageText;
        }

        /// <summary>
        /// Picks the writer for the export format: XML and VelriTro share the exchange target, and
        /// a format with no case yields null, which Execute treats as nothing to export.
        /// </summary>
        private ExternalTarget CreateTarget(LinkStorageText linkStorage, ExportParams exportParams, IExtractSource extraSource, VelriTro.Engine.Exchange.Export.Helper.ExportOptions exportOptions)
        {
            ExternalTarget export = null;

            switch (exportParams.ExportFormat)
            {
                case ExportFormat.HTML:
                    export = new ExternalTargetHTML(linkStorage, extraSource, exportOptions);
                    break;
                case ExportFormat.HTMLNetScape:
                    export = new ExternalTargetHTMLNetScape(linkStorage, extraSource, exportOptions);
                    break;
                case ExportFormat.XML:
                case ExportFormat.VelriTro:
                    export = new ExternalTargetExchange(linkStorage, extraSource, exportOptions);
                    break;
                case ExportFormat.CSV:
                    export = new ExternalTargetCSV(linkStorage, extraSource, exportOptions);
                    break;
                case ExportFormat.Content:
                    export = new ExternalTargetContent(linkStorage, extraSource, exportOptions);
                    break;
            }
            return export;
        }
    }
}
