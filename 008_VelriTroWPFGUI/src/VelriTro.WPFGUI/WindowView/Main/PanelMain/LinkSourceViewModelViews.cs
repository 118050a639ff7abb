using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WelmeLio.Core.Text.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.WindowView.Shared;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain
{
    /// <summary>
    /// The views page of the source panel: one open view of the document's links is selected.
    /// </summary>
    public class LinkSourceViewModelViews : VelriTroDocumentViewModel, ISourceLinkOpen
    {
        private readonly LinkSourceViewModel _linkSourceViewModel;
        private OpenType? _viewSelected;

        public LinkSourceViewModelViews(LinkSourceViewModel linkSourceViewModel) : base(linkSourceViewModel.Zone)
        {
            _linkSourceViewModel = linkSourceViewModel;
        }

        /// <summary>
        /// The views to choose from (the folder views that follow them need a folder).
        /// </summary>
        public IEnumerable<ListEntry<OpenType>> ViewList => Enum<OpenType>.GetDisplayList().Where(entry => entry.Value < OpenType.Folder);

        public OpenType? ViewSelected
        {
            get { return _viewSelected; }
            set
            {
                if (SetAndNotify(ref _viewSelected, value))
                {
                    _linkSourceViewModel.SendSelectorChangedMessage();
                }
            }
        }

        /// <summary>
        /// The key of the selected view's stored layout.
        /// </summary>
        public Guid? ViewSelectedID
        {
            get { return _viewSelected == null ? null : new Guid((int)_viewSelected.Value, 0, 0, new byte[8]); }
        }

        public ICommand CommandCut => null;
        public ICommand CommandCopy => null;
        public ICommand CommandPaste => null;

        public void MoveTo(OpenType openType)
        {
            ViewSelected = openType;
        }
    }
}
