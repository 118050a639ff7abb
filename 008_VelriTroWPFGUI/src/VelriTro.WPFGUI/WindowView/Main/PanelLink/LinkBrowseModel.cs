/*
 * Shows the online page of the one selected link as an HTML string. A fetch starts on selection
 * change or when the refresh manager calls StartRefresh. At most one fetch runs at a time: a new
 * request cancels the running one and sets _bReprocess, and the completion handler then starts the
 * fresh fetch. Completion arrives off the UI thread and is dispatched back to it. PageDocument,
 * LoadingMessage and IsLoading are then raised for the view.
 */
using System;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Result;
using VelriTro.Engine.Constant;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.WindowView.Main.Model;
using VelriTro.WPFGUI.WindowView.Main.PanelLink.Shared;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink
{
    /// <summary>
    /// Sidebar that shows the page of the selected link, fetched online and made ready for display.
    /// </summary>
    public class LinkBrowseModel : LinkBaseModel
    {
        private string _pageDocument;
        private ITracker _trackerLoad;
        /// <summary>
        /// Set when a request arrived while a fetch was running; the completion handler restarts
        /// the fetch instead of showing the stale result.
        /// </summary>
        private bool _bReprocess;

        public LinkBrowseModel(ZoneArea zoneAreaParent) : base(zoneAreaParent)
        {
            if (!InDesignMode())
            {
                AlignModels();
            }
        }

        public string PageDocument
        {
            get => _pageDocument;
            private set => SetAndNotify(ref _pageDocument, value);
        }

        public string LoadingMessage
        {
            get
            {
                if (_trackerLoad != null)
                {
                    return "Loading...";
                }
                if (LinkSelection.LinkSingle == null)
                {
                    return "Select one link";
                }
                // With no fetch running and one link selected, a null page means the last fetch
                // failed or gave no text.
                return _pageDocument == null ? "The page could not be fetched" : string.Empty;
            }
        }

        /// <summary>
        /// Stays true after a failed fetch too, because the page is still null.
        /// </summary>
        public bool IsLoading => _trackerLoad != null || _pageDocument == null;

        public override bool IsLarge => true;

        public override LinkPanelType PanelType => LinkPanelType.Page;

        public override DisplayElements Elements => DisplayElements.LinkView;

        /// <summary>
        /// The refresh manager starts this panel's refresh at most once per 300 milliseconds.
        /// </summary>
        public override int Frequency => 300;

        public override void StartRefresh(DisplayElements displayElements)
        {
            StartFetchPage();
        }

        protected override void OnDocumentChanging()
        {
            // Dropping the tracker makes the old document's completion fail the identity check in
            // SyncFetchPageComplete, so it is ignored.
            _trackerLoad = null;
            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            PageDocument = null;
            base.OnDocumentChanged();
        }

        protected override void OnSelectionChanged()
        {
            StartFetchPage();
            base.OnSelectionChanged();
        }

        private void StartFetchPage()
        {
            if (!HaveDocument)
            {
                return;
            }
            if (_trackerLoad == null)
            {
                _bReprocess = false;
                // Clears the page before fetching, so the view shows the loading state rather than
                // the previous link's page.
                PageDocument = null;
                if (LinkSelection.LinkSingle != null)
                {
                    IVelriTroResourceService resources = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();
                    _trackerLoad = resources.AquisitionManager.FetchDisplayPage(LinkSelection.LinkSingle.FullPath, AsyncFetchPageComplete);
                }
                RaisePropertyChanged(nameof(LoadingMessage));
                RaisePropertyChanged(nameof(IsLoading));
            }
            else
            {
                _trackerLoad.Cancel();
                _bReprocess = true;
            }
        }

        private void AsyncFetchPageComplete(ITracker tracker)
        {
            // Runs on whatever thread the fetch completes on; BeginInvoke moves the handling to
            // the UI thread, where the fields and bound properties are touched.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<ITracker>(SyncFetchPageComplete), tracker);
        }

        private void SyncFetchPageComplete(ITracker tracker)
        {
            // A completion from a tracker that is no longer current (dropped on document change)
            // is ignored.
            if (tracker != _trackerLoad)
            {
                return;
            }
            _trackerLoad = null;
            if (_bReprocess)
            {
                StartFetchPage();
                return;
            }
            if (tracker.IsSucessful())
            {
                // Any other result type or a missing buffer leaves the page null, which shows as
                // "The page could not be fetched".
                PageDocument = (tracker.Result as ResultDisplayPageAquired)?.TextBuffer?.ToString();
            }
            RaisePropertyChanged(nameof(LoadingMessage));
            RaisePropertyChanged(nameof(IsLoading));
        }
    }
}
