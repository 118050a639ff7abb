/*
 * Carries the choices made in the text-import window: target document, edit location, import
 * source, culture, target columns, checked links, folder and tags. StartImportUpdate starts the
 * import from the checked links, folder and tags. It passes these to the document's asynchronous
 * updater together with the completion callback and returns that updater's tracker. The
 * parameterless constructor leaves the document and location unset, which HaveDocument reports as
 * false.
 */
using System;
using System.Windows;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Navigation;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;
using VelriTro.Engine.Actions.Exchange.Import.General;

namespace VelriTro.WPFGUI.WindowView.ImportText.Params
{
    public class ImportParamsText
    {
        private readonly VelriTroDocument _linkerDocument;
        private readonly Location         _locationEdit;
        private          string           _strInitialPath;

        /// <summary>
        /// Folder and tags start as empty strings rather than null.
        /// </summary>
        private string                _strTargetFolder = string.Empty;
        private string                _strTargetTags   = string.Empty;
        private ImportSource?         _importSource;
        private string?               _cultureCode;
        private IColumnCollection?    _targetColumns;
        private ReadOnlySet<LinkEx>? _linksChecked;

        public ImportParamsText()
        {
        }

        public ImportParamsText(VelriTroDocument linkerDocument, string strLocation)
        {
            _linkerDocument = linkerDocument;
            // The location is built on the document's storage, so linkerDocument must be non-null.
            _locationEdit =
                new Location(_linkerDocument.VelriTroStorage,
                             strLocation, false);
        }

        public VelriTroDocument  Document      => _linkerDocument;
        public Location Location      => _locationEdit;
        public string   InitialPath   { get => _strInitialPath; set => _strInitialPath = value; }
        /// <summary>
        /// False after the parameterless constructor, and StartImportUpdate needs a document.
        /// </summary>
        public bool     HaveDocument  => _linkerDocument != null;
        public ImportSource? ImportSource { get => _importSource; set => _importSource = value; }

        public string? CultureCode { get => _cultureCode; set => _cultureCode = value; }

        public IColumnCollection? TargetColumns { get => _targetColumns; set => _targetColumns = value; }
        public ReadOnlySet<LinkEx>? LinksChecked
        {
            get => _linksChecked;
            set => _linksChecked = value;
        }

        public string FolderSelected { get => _strTargetFolder; set => _strTargetFolder = value; }
        public string TagsSelected   { get => _strTargetTags;   set => _strTargetTags   = value; }
        
        /// <summary>
        /// Only the links, folder and tags are passed on; the other properties here are not part of
        /// this call.
        /// </summary>
        public ITracker StartImportUpdate(Action<ITracker<ImportUpdateResult>> actComplete)
        {
            return _linkerDocument.AsyncUpdate.StartImportUpdate(_linksChecked, _strTargetFolder, _strTargetTags, actComplete);
        }
    }
}
