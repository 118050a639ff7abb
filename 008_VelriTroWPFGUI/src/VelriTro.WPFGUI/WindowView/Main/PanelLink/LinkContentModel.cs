/*
 * Shows the stored content of all selected links as one HTML document. It uses the same
 * single-fetch scheme as the other link panels: a request during a running fetch cancels it and
 * flags a restart. The UI-thread completion either restarts or publishes ContentDocument. No fetch
 * is skipped for an empty selection; LoadingMessage and IsLoading only read HaveLinks.
 */
using System;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Visuals.HTMLStyle;
using VelriTro.Engine.Actions.Read;
using VelriTro.Engine.Constant;
using VelriTro.WPFGUI.WindowView.Main.Model;
using VelriTro.WPFGUI.WindowView.Main.PanelLink.Shared;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink
{
    /// <summary>
    /// Sidebar that shows the stored page content of the selected links as one HTML page.
    /// </summary>
    public class LinkContentModel : LinkBaseModel
    {
        private string _pageDocument;
        private ITracker _trackerLoad;
        /// <summary>
        /// True when a fetch was asked for while one ran; the completion then starts a new fetch
        /// for the current selection.
        /// </summary>
        private bool _bReprocess;

        public LinkContentModel(ZoneArea zoneAreaParent) : base(zoneAreaParent)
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
                return HaveLinks ? string.Empty : "Select one or more links";
            }
        }

        /// <summary>
        /// Also true with no links selected, so the view stays in its placeholder state.
        /// </summary>
        public bool IsLoading => _trackerLoad != null || !HaveLinks;

        public override bool IsLarge => true;

        public override LinkPanelType PanelType => LinkPanelType.Content;

        public override DisplayElements Elements => DisplayElements.LinkContent;

        public override int Frequency => 300;

        public override void StartRefresh(DisplayElements displayElements)
        {
            StartFetchContent();
        }

        protected override void OnDocumentChanging()
        {
            // Forgets the running fetch so its later completion, belonging to the old document,
            // fails the identity check and is dropped.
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
            StartFetchContent();
            base.OnSelectionChanged();
        }

        private void StartFetchContent()
        {
            if (!HaveDocument)
            {
                return;
            }
            if (_trackerLoad == null)
            {
                _bReprocess = false;
                // Each fetch gets a fresh HTMLStyleColors, which the read uses to style the
                // generated HTML.
                _trackerLoad = VelriTroDocument.AsyncRead.StartFetchContent(LinkSelection.Links, new HTMLStyleColors(), AsyncFetchContentComplete);
                RaisePropertyChanged(nameof(LoadingMessage));
                RaisePropertyChanged(nameof(IsLoading));
            }
            else
            {
                // The restart is not done here; it waits for the cancelled fetch to report back
                // through SyncFetchContentComplete.
                _trackerLoad.Cancel();
                _bReprocess = true;
            }
        }

        private void AsyncFetchContentComplete(ITracker<FetchContentResult> tracker)
        {
            // Dispatched to the UI thread before any field or bound property is changed.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<ITracker<FetchContentResult>>(SyncFetchContentComplete), tracker);
        }

        private void SyncFetchContentComplete(ITracker<FetchContentResult> tracker)
        {
            // Stale completions, after a document change or from a replaced tracker, are dropped.
            if (tracker != _trackerLoad)
            {
                return;
            }
            _trackerLoad = null;
            if (_bReprocess)
            {
                StartFetchContent();
                return;
            }
            // A failed fetch clears the document instead of keeping the previous selection's
            // content.
            PageDocument = tracker.IsSucessful() ? tracker.Result.ContentDocument : null;
            RaisePropertyChanged(nameof(LoadingMessage));
            RaisePropertyChanged(nameof(IsLoading));
        }
    }
}
