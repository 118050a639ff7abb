/*
 * The view model behind the tag import dialog. The user puts text into Source by typing or by
 * pasting from the clipboard, and the Add command splits that text into tag names. Each name is
 * cleaned, blank names and names already listed are skipped, and each new name becomes a TagView
 * with a random display colour and a fresh Guid. Delete and Clear edit that list. When the dialog
 * completes with "import", the models of all listed tags are written into Parameters.TagsImport.
 * Message holds a prompt while Source is empty and is recomputed on each change of Source.
 */
using VelriTro.Engine.Shared;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.WPFGUI.Model.Collection;
using VelriTro.WPFGUI.Model.Helper;
using VelriTro.WPFGUI.WindowView.ImportOther.Params;
using WelmeLio.Core.Collections;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;
using WelmeLio.Core.Text.Splitter.Parsed;
using System.Linq;
using System.Windows;

namespace VelriTro.WPFGUI.WindowView.ImportOther
{
    public class WindowImportTagsModel : WelmeLio.ApplicationCore.WPF.ViewModel.BaseWindowViewModel
    {
        #region Class Members

        private ImportParamsTags _importParams;

        private readonly DisplayColorCollection _displayColors = DisplayColorCollection.Instance;
        private string _strSource;
        private SelectTagViewCollection _viewTags;

        private RelayCommand _cmdAdd;
        private RelayCommand _cmdDelete;
        private RelayCommand _cmdClear;
        private RelayCommand _cmdPaste;

        private string _strMessage = string.Empty;

        #endregion Class Members

        #region Initialisation

        public WindowImportTagsModel()
        {
            _viewTags = new SelectTagViewCollection();
            // Sets the initial prompt without raising change events, since Source starts null.
            UpdateState(false);
        }

        #endregion Initialisation

        #region Interface IWindowView

        /// <summary>
        /// Only stores the value. It must be set before CompleteOperation("import"), because
        /// UpdateReturnParams writes into this object.
        /// </summary>
        public ImportParamsTags Parameters
        {
            get => _importParams;
            set
            {
                if (!Equals(_importParams, value))
                {
                    _importParams = value;
                }
            }
        }

        #endregion Interface IWindowView

        #region Interface IReturnContext

        /// <summary>
        /// Only "import" writes the result and returns true. Any other parameter, for example
        /// "cancel", returns false and leaves Parameters untouched.
        /// </summary>
        public bool? CompleteOperation(string parameter)
        {
            if (parameter == "import")
            {
                UpdateReturnParams();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any parameter other than "import" is always allowed. "import" needs at least one tag in
        /// the list.
        /// </summary>
        public bool CanCompleteOperation(string parameter) => (parameter != "import") || (_viewTags.Count > 0);

        /// <summary>
        /// Nothing needs undoing, because the result is written only on a successful "import".
        /// </summary>
        public void ResetResult()
        {
            // no actions
        }

        #endregion Interface IReturnContext

        #region Commands

        /// <summary>
        /// Each command is created on first access and the same instance is returned afterwards.
        /// </summary>
        public RelayCommand CommandAdd => _cmdAdd ??= new RelayCommand(ActionAdd, ActionCanAdd);

        public RelayCommand CommandDelete => _cmdDelete ??= new RelayCommand(ActionDelete, ActionCanDelete);

        public RelayCommand CommandClear => _cmdClear ??= new RelayCommand(ActionClear, ActionCanClear);

        public RelayCommand CommandPaste => _cmdPaste ??= new RelayCommand(ActionPaste, ActionCanPaste);

        #endregion Commands

        #region Properties

        public string Source
        {
            get => _strSource;
            set
            {
                if (!Equals(_strSource, value))
                {
                    _strSource = value;
                    UpdateState(true);
                    RaisePropertyChanged(nameof(Source));
                }
            }
        }

        public SelectTagViewCollection Tags => _viewTags;

        public string Message => _strMessage;

        public bool ShowMessage => !string.IsNullOrEmpty(_strMessage);

        #endregion Properties

        #region Helpers

        private void ActionAdd(object objParams)
        {
            // The parameter "overwrite" empties the list first, so the parsed text replaces it.
            // Any other value appends new tags to the existing ones.
            string strOverwrite = objParams.GetParameter(string.Empty);

            if (strOverwrite == "overwrite")
            {
                _viewTags.Clear();
            }

            ProcessTagText(Source);
        }

        private bool ActionCanAdd(object objParams) => !string.IsNullOrWhiteSpace(_strSource);

        private void ActionDelete(object objParams)
        {
            // ToList takes a snapshot of the selection, so removing items does not change the
            // sequence being enumerated.
            foreach (TagView viewTag in _viewTags.GetSelectedItems().ToList())
            {
                _ = _viewTags.Remove(viewTag);
            }
        }

        private bool ActionCanDelete(object objParam) => (_viewTags != null) && (_viewTags.SelectedCount > 0);

        private void ActionClear(object objParams) => _viewTags.Clear();

        private bool ActionCanClear(object objParams) => _viewTags.Count > 0;

        private void ActionPaste(object objParams)
        {
            // Pasting only replaces Source, which refreshes the message. Tags are still created
            // only when Add runs.
            string strText = Clipboard.GetData(DataFormats.Text) as string;

            if (!string.IsNullOrEmpty(strText))
            {
                Source = strText;
            }
        }

        private bool ActionCanPaste(object objParams) => Clipboard.ContainsData(DataFormats.Text);

        /// <summary>
        /// Example: if the text splits into "red", " red" and "" and cleaning makes the first two
        /// equal, only one tag "red" is added. The empty piece is dropped. A name already listed
        /// keeps its existing TagView and colour.
        /// </summary>
        private void ProcessTagText(string sourceText)
        {
            foreach (string strTag in new TextSplitterTag().Split(sourceText))
            {
                string strName = TagHelper.CleanTagName(strTag);
                if (!string.IsNullOrWhiteSpace(strName))
                {
                    if (!_viewTags.ContainsName(strName))
                    {
                        TagView viewTag = TagView.Create(strName, _displayColors.GetRandomColor());
                        // Every new tag gets its own Guid, so tags with different names never
                        // share an ID.
                        viewTag.ID = System.Guid.NewGuid();
                        _viewTags.Add(viewTag);
                    }
                }
            }
        }

        private void UpdateState(bool bNotify)
        {
            // The message is reset on every call, so it is non-empty only while Source is null or
            // empty.
            _strMessage = string.Empty;

            // A whitespace-only Source hides this prompt, while ActionCanAdd, which tests for
            // whitespace, still keeps Add disabled.
            if (string.IsNullOrEmpty(_strSource))
            {
                _strMessage = "Please add text to parse for Tags into the box to the left.";
            }

            if (bNotify)
            {
                RaisePropertyChanged(nameof(Message));
                RaisePropertyChanged(nameof(ShowMessage));
            }
        }

        private void UpdateReturnParams()
        {
            // Takes the model of every listed tag at the moment of import and puts them into a
            // read-only set on the parameters object.
            _importParams.TagsImport = new ReadOnlySet<Storage.Contract.Model.Storage.Tag>(_viewTags.Select(item => item.Model));
        }

        #endregion Helpers
    }
}
