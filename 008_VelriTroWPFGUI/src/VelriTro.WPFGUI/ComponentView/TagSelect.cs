/*
 * Keeps two tag lists in step for a picker: the names chosen so far, and every other tag offered
 * by the parameters' source. Assigning Parameters fetches the source tags and takes the caller's
 * sorted selection list. It then rebuilds the available list from the difference and links the
 * selection list to the bound selected view through an adaptor. The commands move names across:
 * adding writes into the shared selection list, while deleting removes from it and returns known
 * tags to the available list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Engine;
using VelriTro.Engine.Collections;
using VelriTro.WPFGUI.Model.DataBind;
using VelriTro.WPFGUI.Model.Collection;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ListSync;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Common;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.WPFGUI.ComponentView {
    public class TagSelectModel : NotificationObject {

        #region Member Variables

        private TagSelectParams _tagSelectParams = null;
        private TagCollection _tagCollectionSource = null;
        /// <summary>
        /// Owned by the caller's TagSelectParams rather than created here, so the commands' edits
        /// land directly in that shared list.
        /// </summary>
        private SyncableSorted<string> _sortedTagsSelected = null;
        /// <summary>
        /// Mirrors _sortedTagsSelected into _viewTagsSelected. It exists only while parameters are
        /// set and is disposed before being replaced, so two adaptors never feed the same view.
        /// </summary>
        private ObservableToBoundAdaptor<string, ItemSelect<string>> _viewsortedTagsAdaptor = null;

        private readonly BoundItemCollectionSelect<string, ItemEdit<string>> _viewTagsSelected = null;
        private readonly SelectTagCollection _viewTagsAvailable = null;
        private string _strTagAdd = string.Empty;

    

        private RelayCommand _relayCmdAddTagDirect = null;
        private RelayCommand _relayCmdAddTag = null;
        private RelayCommand _relayCmdDeleteTag = null;

        #endregion

        #region Constructor.

        public TagSelectModel() {
            // Items are keyed by Ordinal comparison, so "Work" and "work" are two entries. The
            // SortComparer below orders them ignoring case, so such names sit next to each other.
            _viewTagsSelected = new BoundItemCollectionSelect<string, ItemEdit<string>>(
                (name) => { return new ItemEdit<string>(name); },
                StringComparer.Ordinal
            );

            _viewTagsAvailable = new SelectTagCollection();

            _viewTagsSelected.SortComparer = StringComparer.OrdinalIgnoreCase;
        }

        #endregion

        #region View Binding Properties.

        public TagSelectParams Parameters {
            get { return _tagSelectParams; }
            set {
                if (!Object.Equals(_tagSelectParams, value)) {

                    //first clean up old
                    _tagCollectionSource = null;

                    if (_tagSelectParams != null) {
                        if (_viewsortedTagsAdaptor != null) {
                            _viewsortedTagsAdaptor.Dispose();
                            _viewsortedTagsAdaptor = null;
                        }
                    }


                    //assign new
                    _tagSelectParams = value;

                    if (_tagSelectParams != null) {
                        _tagCollectionSource = _tagSelectParams.FetchTags();
                        _sortedTagsSelected = _tagSelectParams.TagsSelected;
                    }

                    // Runs before the new adaptor exists, using the new source and selection. With
                    // null parameters the source is null, so the available list ends up empty.
                    Tags_Load();


                    if (_tagSelectParams != null)
                        _viewsortedTagsAdaptor = new ObservableToBoundAdaptor<string, ItemSelect<string>>(
                            _sortedTagsSelected,
                            _viewTagsSelected,
                            true
                        );


                    RaisePropertyChanged("ShowNew");
                    RaisePropertyChanged("TagsSelected");
                    RaisePropertyChanged("TagsAvailable");
                }

            }
        }

        public bool ShowNew {
            get {
                if (_tagSelectParams == null)
                    return false;
                return _tagSelectParams.AllowNew;
            }
        }

        public string TagAdd {
            get { return _strTagAdd; }
            set {
                // Cleaning happens on every set, so the field and anything bound to TagAdd hold
                // the edited form rather than the raw input.
                value = TagHelper.CleanTagNameEdit(value);
                SetAndNotify(ref _strTagAdd, value, "TagAdd");
            }
        }

        public BoundItemCollectionSelect<string, ItemEdit<String>> TagsSelected {
            get { return _viewTagsSelected; }
        }

        public SelectTagCollection TagsAvailable {
            get { return _viewTagsAvailable; }
        }

        /// <summary>
        /// Rebuilds only the available list from the current source and selection; the selected
        /// view is left to the adaptor.
        /// </summary>
        public void RefreshSelected() {
            Tags_Load();
        }

        #endregion

        #region Commands.

        public RelayCommand CommandAddTagDirect {
            get {
                // Created once on first read and cached, so the view always gets the same command
                // instance.
                if (_relayCmdAddTagDirect == null)
                    _relayCmdAddTagDirect = new RelayCommand(ActionAddTagDirect, ActionCanAddTagDirect);

                return _relayCmdAddTagDirect;
            }
        }

        public RelayCommand CommandAddTag {
            get {
                if (_relayCmdAddTag == null)
                    _relayCmdAddTag = new RelayCommand(ActionAddTag, ActionCanAddTag);

                return _relayCmdAddTag;
            }
        }

        public RelayCommand CommandDeleteTag {
            get {
                if (_relayCmdDeleteTag == null)
                    _relayCmdDeleteTag = new RelayCommand(ActionDeleteTag, ActionCanDeleteTag);

                return _relayCmdDeleteTag;
            }
        }

        #endregion

        #region Action Methods.

        private void ActionAddTagDirect(Object objParams) {
            String strAdd = TagHelper.CleanTagName(_strTagAdd);

            _sortedTagsSelected.AddReplace(strAdd);
            // The indexer lookup relies on the adaptor having already copied the new name into
            // _viewTagsSelected. Marking the name selected enables CommandDeleteTag for it
            // straight away.
            _viewTagsSelected[strAdd].IsSelected = true;
        }

        private bool ActionCanAddTagDirect(Object objParams) {
            return (!String.IsNullOrWhiteSpace(_strTagAdd));
        }



        private void ActionAddTag(Object objParams) {

            // ToList takes a snapshot because the loop removes each item from _viewTagsAvailable,
            // the same collection its selected items come from.
            foreach (var item in _viewTagsAvailable.GetSelectedItems().ToList()) {
                _sortedTagsSelected.AddReplace(item.Name);
                _viewTagsAvailable.Remove(item);
                _viewTagsSelected[item.Name].IsSelected = true;
            }
        }

        private bool ActionCanAddTag(Object objParam) {
            if (_viewTagsAvailable == null)
                return false;
            return (_viewTagsAvailable.SelectedCount > 0);
        }

        private void ActionDeleteTag(Object objParams) {

            // Snapshot again, since removing a name from the selection list can shrink
            // _viewTagsSelected through the adaptor while the loop runs.
            foreach (var item in _viewTagsSelected.GetSelectedItems().ToList()) {

                _sortedTagsSelected.Remove(item);

                // Only names found in the source return to the available list; a tag typed in
                // directly and absent from the source simply disappears. Returned tags are marked
                // selected, which enables CommandAddTag to add them straight back.
                if (_tagCollectionSource != null) {
                    Tag tagSelect = _tagCollectionSource[item];

                    if (tagSelect != null) {
                        _viewTagsAvailable.AddReplace(tagSelect);
                        _viewTagsAvailable[tagSelect].IsSelected = true;
                    }
                }

            }

        }


        private bool ActionCanDeleteTag(Object objParam) {
            if (_viewTagsSelected == null)
                return false;
            return (_viewTagsSelected.SelectedCount > 0);
        }

        #endregion

        #region Helper Methods.

        /// <summary>
        /// Available is the source minus the selection: with source {a, b, c} and selection {b},
        /// the list becomes {a, c}. Clearing first keeps repeated calls from leaving stale or
        /// doubled entries.
        /// </summary>
        private void Tags_Load() {

            //clean and rebuild the tags
            _viewTagsAvailable.Clear();

            if (_tagCollectionSource != null) {
                foreach (Tag tagItem in _tagCollectionSource) {
                    if (!IsTagSelected(tagItem.Name))
                        _viewTagsAvailable.Add(tagItem);
                }
            }
        }

        private bool IsTagSelected(String strTagName) {
            // With no selection list yet, every source tag counts as available.
            if (_sortedTagsSelected == null) return false;
            return _sortedTagsSelected.Contains(strTagName);
        }

        #endregion

    }
}
