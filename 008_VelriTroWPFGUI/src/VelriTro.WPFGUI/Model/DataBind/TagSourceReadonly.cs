/*
 * Mirrors the document's tags into several tag lists at once, using delta reads. Only one fetch
 * runs at a time. A refresh asked for while a fetch is running is remembered, and another fetch
 * starts when the current one completes. Each completion is moved to the UI dispatcher and ignored
 * unless its tracker is still the current one. The record a fetch returns is handed to the next
 * fetch.
 */
using System;
using System.Windows;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.MVVM.ViewModelListSync;
using VelriTro.Engine.Actions.ReadDelta;
using VelriTro.Storage.Contract.Model.Composite;

namespace VelriTro.WPFGUI.Model.DataBind
{
    /// <summary>
    /// Keeps lists of tags in step with the document's tags through delta reads; writes nothing back.
    /// </summary>
    public class TagSourceReadonly : DocumentSource
    {
        /// <summary>
        /// Every list receives the same updates. Null after disposal, which completions still
        /// queued on the dispatcher check for.
        /// </summary>
        private IListCollectionSync<Guid, TagView>[] _tagLists;
        /// <summary>
        /// The fetch in flight, or null when none is running; a completion is matched to it by
        /// reference.
        /// </summary>
        private ITracker _trackerLoad;
        private bool _bReprocess;
        /// <summary>
        /// Null after a document change, so the next fetch starts without a previous record.
        /// </summary>
        private DeltaRecord _deltaRecord;

        public TagSourceReadonly(IListCollectionSync<Guid, TagView>[] tagLists)
        {
            _tagLists = tagLists;
        }

        protected override void DisposeObject()
        {
            _tagLists = null;
            base.DisposeObject();
        }

        // syncItems: also drop the tags the document no longer has
        public void StartRefresh(bool syncItems)
        {
            StartFetchDeltaTags(syncItems);
        }

        protected override void OnDocumentChanged()
        {
            // Dropping the tracker makes a completion of the old document's fetch fail the
            // identity check. It also lets the fetch below start at once rather than being
            // deferred.
            _trackerLoad = null;
            _deltaRecord = null;
            foreach (IListCollectionSync<Guid, TagView> tagList in _tagLists)
            {
                tagList.Clear();
            }

            // The lists were just emptied, so there is nothing stale to drop.
            StartFetchDeltaTags(false);

            base.OnDocumentChanged();
        }

        private void StartFetchDeltaTags(bool syncItems)
        {
            if (!HaveDocument)
                return;

            if (_trackerLoad != null)
            {
                _bReprocess = true;
                return;
            }

            // Cleared before starting, so any request arriving during this fetch sets it again and
            // is not lost.
            _bReprocess = false;
            _trackerLoad = VelriTroDocument.AsyncRead.StartFetchDeltaTags(
                _deltaRecord, syncItems,
                AsyncFetchDeltaTagsComplete);
        }

        private void AsyncFetchDeltaTagsComplete(ITracker<FetchDeltaTagsResult> tracker)
        {
            Action<ITracker<FetchDeltaTagsResult>> actionSync = SyncFetchDeltaTagsComplete;
            // The tag lists are changed only on the application's dispatcher thread.
            Application.Current.Dispatcher.BeginInvoke(actionSync, tracker);
        }

        private void SyncFetchDeltaTagsComplete(ITracker<FetchDeltaTagsResult> tracker)
        {
            // Disposed, or a load of another document
            if (_tagLists == null || tracker != _trackerLoad)
                return;

            // Cleared before any reprocessing, so StartFetchDeltaTags below starts a new fetch
            // instead of deferring again.
            _trackerLoad = null;

            FetchDeltaTagsResult result = tracker.Result;
            // A null result leaves the lists and the record unchanged, but a deferred refresh
            // still runs.
            if (result != null)
            {
                foreach (IListCollectionSync<Guid, TagView> tagList in _tagLists)
                {
                    tagList.Update(result.TagsUpdate, UpdateTag);
                    tagList.RemoveNot(result.TagsSync);
                }

                _deltaRecord = result.ChangeMonitor;
            }

            if (_bReprocess)
            {
                // The deferred request's own syncItems was not kept, so true covers either choice.
                StartFetchDeltaTags(true);
            }
        }

        private static void UpdateTag(TagView tagSource, TagView tagDest)
        {
            tagDest.UpdateFrom(tagSource);
            tagDest.LinkCount = tagSource.LinkCount;
        }
    }
}
