/*
 * Shows the details of the single selected link and opens the link list's editor for it. Details
 * are fetched in the background, with at most one fetch running. A request during a fetch cancels
 * it, and the UI-thread completion restarts the fetch before publishing anything. With no single
 * link, the details are cleared without a fetch. Editing is delegated to the link container's own
 * edit command rather than done here.
 */
using System;
using System.Windows.Input;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using VelriTro.Engine.Actions.Read;
using VelriTro.Engine.Constant;
using VelriTro.WPFGUI.WindowView.Main.Model;
using VelriTro.WPFGUI.WindowView.Main.PanelLink.Shared;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink
{
    /// <summary>
    /// Sidebar that shows the selected link: its details, folders, tags, meta and log; edit opens the link editor.
    /// </summary>
    public class LinkViewModel : LinkBaseModel
    {
        /// <summary>
        /// The last fetched details; null while nothing or several links are selected, and after a
        /// failed fetch.
        /// </summary>
        private FetchLinkResult _linkDetails;
        private ITracker _trackerLoad;
        /// <summary>
        /// Marks that a newer request came while a fetch was running, so its completion must fetch
        /// again rather than show its result.
        /// </summary>
        private bool _bReprocess;
        private RelayCommand _cmdEditLink;

        public LinkViewModel(ZoneArea zoneAreaParent) : base(zoneAreaParent)
        {
            if (!InDesignMode())
            {
                AlignModels();
            }
        }

        public FetchLinkResult LinkDetails
        {
            get => _linkDetails;
            private set => SetAndNotify(ref _linkDetails, value);
        }

        public string LoadingMessage
        {
            get
            {
                if (_trackerLoad != null)
                {
                    return "Loading...";
                }
                return LinkSelection.LinkSingle == null ? "Select one link" : string.Empty;
            }
        }

        /// <summary>
        /// True with no single selection as well as during a fetch, so the view shows the
        /// placeholder in both cases.
        /// </summary>
        public bool IsLoading => _trackerLoad != null || LinkSelection.LinkSingle == null;

        /// <summary>
        /// Edits the link in the link editor of the link list (WindowEditLinkModel).
        /// </summary>
        public ICommand CommandEditLink => _cmdEditLink ??= new RelayCommand(ActionEditLink, CanEditLink);

        public override LinkPanelType PanelType => LinkPanelType.Link;

        public override DisplayElements Elements => DisplayElements.LinkView;

        /// <summary>
        /// The refresh manager triggers StartRefresh for this panel no more often than once per 300
        /// milliseconds.
        /// </summary>
        public override int Frequency => 300;

        public override void StartRefresh(DisplayElements displayElements)
        {
            StartFetchLink();
        }

        protected override void OnDocumentChanging()
        {
            // Clearing the tracker makes the completion of the old document's fetch fail the
            // identity check.
            _trackerLoad = null;
            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            LinkDetails = null;
            base.OnDocumentChanged();
        }

        protected override void OnSelectionChanged()
        {
            StartFetchLink();
            base.OnSelectionChanged();
        }

        private void ActionEditLink(object objParam)
        {
            // Runs the container's edit command with no parameter, so it acts on the list's own
            // selection, which is the same single link.
            LinkContainer.CommandEditItem.Execute(null);
        }

        private bool CanEditLink(object objParam)
        {
            // LinkContainer is checked for null before its command is used, so the button is off
            // until a container is attached.
            return LinkSelection.LinkSingle != null && LinkContainer != null && LinkContainer.CommandEditItem.CanExecute(null);
        }

        private void StartFetchLink()
        {
            if (!HaveDocument)
            {
                return;
            }
            if (_trackerLoad == null)
            {
                _bReprocess = false;
                // With no single link nothing is fetched; the details are cleared at once.
                if (LinkSelection.LinkSingle == null)
                {
                    LinkDetails = null;
                }
                else
                {
                    _trackerLoad = VelriTroDocument.AsyncRead.StartFetchLink(LinkSelection.LinkSingle, true, AsyncFetchLinkComplete);
                }
                RaisePropertyChanged(nameof(LoadingMessage));
                RaisePropertyChanged(nameof(IsLoading));
            }
            else
            {
                // The restart waits for the cancelled fetch to report back through
                // SyncFetchLinkComplete.
                _trackerLoad.Cancel();
                _bReprocess = true;
            }
        }

        private void AsyncFetchLinkComplete(ITracker<FetchLinkResult> tracker)
        {
            // Completion can come on a worker thread; BeginInvoke defers the handling to the UI
            // thread.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<ITracker<FetchLinkResult>>(SyncFetchLinkComplete), tracker);
        }

        private void SyncFetchLinkComplete(ITracker<FetchLinkResult> tracker)
        {
            // Ignores completions from a dropped or replaced tracker.
            if (tracker != _trackerLoad)
            {
                return;
            }
            _trackerLoad = null;
            if (_bReprocess)
            {
                StartFetchLink();
                return;
            }
            // A failed fetch clears the details instead of keeping the previous link's.
            LinkDetails = tracker.IsSucessful() ? tracker.Result : null;
            RaisePropertyChanged(nameof(LoadingMessage));
            RaisePropertyChanged(nameof(IsLoading));
        }
    }
}
