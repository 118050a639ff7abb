/*
 * Holds the link filter's criteria (search text, online state, rating range, and include/exclude
 * tag check lists) and exposes them to bindings and, through ISourceLinkFilter, to filtering code.
 * When a criterion changes, its setter recomputes HaveFilter and then, unless updates are held or
 * the filter is disabled, broadcasts MsgSourceFilterChanged through the zone mediator. The tag
 * collections follow the current document through a shared TagSourceReadonly, and their check
 * handlers keep a tag from being checked in both lists at once. ResetFilter holds messages while
 * it clears every criterion, then may send a single message once the hold is released.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.Events;
using WelmeLio.Core.MVVM.ViewModelListSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.Extensions;

using VelriTro.Engine;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Model;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.Model.Collection;
using VelriTro.WPFGUI.Model.DataBind;
using VelriTro.WPFGUI.WindowView.Shared;

#endregion

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain
{
    public class LinkSourceViewModelFilter : VelriTroDocumentViewModel, ISourceLinkFilter, IRefreshable
    {
        #region Private Fields

        /// <summary>
        /// Owning view model; the constructor takes the Zone from it.
        /// </summary>
        private readonly LinkSourceViewModel _linkSourceViewModel;

        private ISourceSelector _sourceSelector;
        private SourceSelection _sourceSelection;

        /// <summary>
        /// Disposed and set to null in DisposeObject, after which CanReset reports false for every
        /// command parameter.
        /// </summary>
        private TagSourceReadonly _tagSource;

        private bool _bFilterEnabled;
        private bool _bHaveFilter;
        private string _strSearch;
        private bool _applyToAll;
        private bool _showAdvancedSearch;

        /// <summary>
        /// Null means no online-state criterion, matching the "All" entry of OnlineStateList.
        /// </summary>
        private OnlineState? _onlineState;
        /// <summary>
        /// With the defaults 0 and 5 the rating range counts as no filter in UpdateHaveFilter; the
        /// setters keep RatingMin no greater than RatingMax.
        /// </summary>
        private int _intRatingMin;
        private int _intRatingMax = 5;


        private readonly CheckTagViewCollection _viewTagsInclude;
        private readonly CheckTagViewCollection _viewTagsExclude;

        #endregion

        #region Private Fields

        /// <summary>
        /// While held, SendFilterChangedMessage and SendFilterChangedMessageEnabled return without
        /// sending, so ResetFilter can change many properties without a message for each one.
        /// </summary>
        private readonly HoldState _holdUpdate = new HoldState();

        #endregion

        #region Constructors

        public LinkSourceViewModelFilter(LinkSourceViewModel linkSourceViewModel)
            : base(linkSourceViewModel.Zone)
        {
            _linkSourceViewModel = linkSourceViewModel;

            _viewTagsInclude = new CheckTagViewCollection();
            _viewTagsExclude = new CheckTagViewCollection();

            // Both collections are handed to one tag source, which is given the document in
            // OnDocumentChanged and refreshed through IRefreshable.StartRefresh.
            _tagSource = new TagSourceReadonly(new IListCollectionSync<Guid, TagView>[] { _viewTagsInclude, _viewTagsExclude });

            // Keeps SourceSelection in step with the selector; see Handler_SourceSelectorChanged.
            Zone.Mediator.Register<MsgSourceSelectorChanged>(this, Handler_SourceSelectorChanged);

        }

        #endregion

        #region Overrides

        protected override void DisposeObject()
        {
            base.DisposeObject();

            // After disposal the field is null, so a second call skips the tag source.
            if (!(_tagSource is null))
            {
                _tagSource.Dispose();
                _tagSource = null;
            }
        }

        protected override void OnDocumentChanging()
        {
            // Handlers are attached only for a non-null document in OnDocumentChanged, so they are
            // detached under the same condition to avoid double subscription.
            if (!(VelriTroDocument is null))
            {
                _viewTagsInclude.CheckChanged -= _viewTagsInclude_CheckChanged;
                _viewTagsExclude.CheckChanged -= _viewTagsExclude_CheckChanged;
            }

            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            // Assigned even when the new document is null, so the tag source drops the old one.
            _tagSource.VelriTroDocument = VelriTroDocument;

            if (!(VelriTroDocument is null))
            {
                _viewTagsInclude.CheckChanged += _viewTagsInclude_CheckChanged;
                _viewTagsExclude.CheckChanged += _viewTagsExclude_CheckChanged;
            }

            // Lets bindings re-read both tag collections after the document switch.
            RaisePropertyChanged("TagsInclude");
            RaisePropertyChanged("TagsExclude");

            base.OnDocumentChanged();
        }

        #endregion

        #region Properties

        public bool Enabled
        {
            get => _bFilterEnabled;
            set
            {
                if (SetAndNotify(ref _bFilterEnabled, value))
                {
                    RaisePropertyChanged("ShowDisabled");
                    RaisePropertyChanged("FilterActive");
                    // Toggling Enabled only broadcasts when some criterion is set; with no
                    // criteria the filtered result cannot change.
                    SendFilterChangedMessageEnabled();
                }
            }
        }

        public bool ShowDisabled => !_bFilterEnabled;

        /// <summary>
        /// This value will not be persisted.
        /// </summary>
        /// <remarks>
        /// In the Model the VelriTroSettings class will contain a way to check
        /// if any filter has been set. But the Filter object created here will
        /// only exist in the WPFGUI space, so use this method in the ViewModel
        /// code to check for any filter that exists in the th Filter View Model
        /// and is updated.
        /// </remarks>
        public bool HaveFilter
        {
            get => _bHaveFilter;
            set
            {
                if (SetAndNotify(ref _bHaveFilter, value))
                {
                    RaisePropertyChanged("FilterActive");
                }
            }
        }

        /// <summary>
        /// Determines if this filter state is Active or Inactive, so denotes the filter
        /// is both enabled AND has any filter value set.
        /// </summary>
        /// <remarks>
        /// Use this value to advise the user that a filter is active (or not)
        /// for the current Filter's context (ie: current list, all lists etc...)
        /// </remarks>
        public bool FilterActive => _bFilterEnabled && _bHaveFilter;

        public string Search
        {
            get => _strSearch;
            set
            {
                if (SetAndNotify(ref _strSearch, value))
                {
                    // HaveFilter is recomputed before sending, so listeners and FilterActive see
                    // the new state.
                    UpdateHaveFilter();
                    SendFilterChangedMessage();
                }
            }
        }

        public bool ShowAdvancedSearch
        {
            get => _showAdvancedSearch;
            set => SetAndNotify(ref _showAdvancedSearch, value);
        }

        public bool ApplyCurrent
        {
            get => !_applyToAll;
            // Goes through ApplyAll so the notifications and the filter message are raised in one
            // place.
            set => ApplyAll = !value;
        }

        public bool ApplyAll
        {
            get => _applyToAll;
            set
            {
                if (SetAndNotify(ref _applyToAll, value))
                {
                    RaisePropertyChanged("ApplyCurrent");
                    // Scope is not a criterion, so HaveFilter is left alone; only the message is
                    // sent.
                    SendFilterChangedMessage();
                }
            }
        }

        public OnlineState? OnlineState
        {
            get => _onlineState;
            set
            {
                if (SetAndNotify(ref _onlineState, value))
                {
                    UpdateHaveFilter();
                    SendFilterChangedMessage();
                }
            }
        }

        /// <summary>
        /// Enum list for the comboboox; its first entry, "All", is null: no online-state filter.
        /// </summary>
        public IEnumerable<WelmeLio.Core.Text.Common.ListEntry<OnlineState?>> OnlineStateList => WelmeLio.Core.Text.Common.Enum<OnlineState>.GetDisplayList()
            .Select(entry => new WelmeLio.Core.Text.Common.ListEntry<OnlineState?>(entry.Name, entry.Value)).Prepend(new WelmeLio.Core.Text.Common.ListEntry<OnlineState?>("All", null));

        public int RatingMin
        {
            get => _intRatingMin;
            set
            {
                if (SetAndNotify(ref _intRatingMin, value))
                {
                    // Pushing RatingMax up lets its setter do the HaveFilter update and message,
                    // so this branch does not repeat them. Example: Min 0, Max 3, set Min to 4;
                    // RatingMax becomes 4, 4 < 4 is false, so that setter updates and sends once.
                    if (_intRatingMin > _intRatingMax)
                        RatingMax = _intRatingMin;
                    else
                    {
                        UpdateHaveFilter();
                        SendFilterChangedMessage();
                    }
                }
            }
        }

        public int RatingMax
        {
            get => _intRatingMax;
            set
            {
                if (SetAndNotify(ref _intRatingMax, value))
                {
                    // Mirror of RatingMin. Example: Min 2, Max 5, set Max to 1; RatingMin becomes
                    // 1, 1 > 1 is false, so RatingMin's setter updates and sends once.
                    if (_intRatingMax < _intRatingMin)
                        RatingMin = _intRatingMax;
                    else
                    {
                        UpdateHaveFilter();
                        SendFilterChangedMessage();
                    }
                }
            }

        }

        public CheckTagViewCollection TagsInclude => _viewTagsInclude;
        public CheckTagViewCollection TagsExclude => _viewTagsExclude;

        /// <summary>
        /// A reference to the main <see cref="ISourceSelector"/> ViewModel,
        /// so we can gather the current link list, and links selection set.
        /// </summary>
        public ISourceSelector SourceSelector
        {
            get
            {
                // Located from the zone registry on first access and cached for later calls.
                if (_sourceSelector is null)
                    _sourceSelector = Zone.Registery.Locate<ISourceSelector>();

                return _sourceSelector;
            }
        }

        public SourceSelection SourceSelection
        {
            get => _sourceSelection;
            private set => SetAndNotify(ref _sourceSelection, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Used by the interface PRopertyControlContainer.
        /// </summary>
        public void SilentlyApplyCurrent()
        {
            // Writes the field directly instead of using ApplyAll, so no filter-changed message is
            // sent, while bindings for both scope properties are still refreshed.
            _applyToAll = false;
            RaisePropertyChanged("ApplyCurrent");
            RaisePropertyChanged("ApplyAll");
        }

        #endregion

        #region ILinkFilter Interface

        /// <summary>
        /// The interface sees the raw field, so null still means no online-state criterion.
        /// </summary>
        OnlineState? ISourceLinkFilter.OnlineState => _onlineState;

        /// <summary>
        /// Only checked tags are passed to filtering; unchecked entries in the collections are
        /// ignored.
        /// </summary>
        IEnumerable<Tag> ISourceLinkFilter.TagsInclude => _viewTagsInclude.GetCheckedItems();
        IEnumerable<Tag> ISourceLinkFilter.TagsExclude => _viewTagsExclude.GetCheckedItems();

        void ISourceLinkFilter.Reset() => ResetFilter();

        #endregion

        #region ICommand Interface

        /// <summary>
        /// The filter offers no cut, copy or paste.
        /// </summary>
        public ICommand CommandCut => null;
        public ICommand CommandCopy => null;
        public ICommand CommandPaste => null;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public RelayCommand CommandReset => _relayCmdReset ?? (_relayCmdReset = new RelayCommand(ActionReset, CanReset));
        private RelayCommand _relayCmdReset;

        #endregion

        #region Private ICommand

        private void ActionReset(object objParams)
        {
            // The command parameter selects what to reset: "all", "taginc" or "tagexc"; any other
            // value, including an empty one, does nothing.
            string strType = objParams.GetParameter(string.Empty);

            switch (strType)
            {
                case "all":
                    ResetFilter();
                    break;
                case "taginc":
                    TagsInclude.SetCheckedItems(i => false);
                    break;
                case "tagexc":
                    TagsExclude.SetCheckedItems(i => false);
                    break;
            }
        }
        private bool CanReset(object objParams)
        {
            // Guards against use after disposal, when _tagSource is null.
            if (_tagSource is null) return false;
            if (_viewTagsInclude is null) return false;
            if (_viewTagsExclude is null) return false;

            string strType = objParams.GetParameter(string.Empty);

            switch (strType)
            {
                case "all":
                    // "all" is only enabled when UpdateHaveFilter last found some criterion set.
                    return _bHaveFilter;
                case "taginc":
                    return TagsInclude.CheckedCount > 0;
                case "tagexc":
                    return TagsExclude.CheckedCount > 0;
            }

            return false;
        }

        #endregion

        #region IRefreshable Interface

        DisplayElements IRefreshable.Elements => DisplayElements.Links;

        int IRefreshable.Frequency => 750;

        void IRefreshable.StartRefresh(DisplayElements displayElements)
        {
            // True when the Links flag is present in displayElements, whatever other flags are
            // set.
            bool bWithMedia = (displayElements & DisplayElements.Links) == DisplayElements.Links;

            _tagSource.StartRefresh(bWithMedia);
        }

        #endregion

        #region Private Event Handlers

        private bool Handler_SourceSelectorChanged(object sender, MsgSourceSelectorChanged sourceChanged)
        {
            SourceSelection = SourceSelector.Selection;

            return true;
        }

        private void _viewTagsInclude_CheckChanged(BoundItemCollectionSync<System.Guid, VelriTro.Storage.Contract.Model.Composite.TagView, ItemCheckSync<System.Guid, VelriTro.Storage.Contract.Model.Composite.TagView>> sender, BoundCheckChangeSyncEventArgs<System.Guid, VelriTro.Storage.Contract.Model.Composite.TagView> args)
        {
            //If the item is now included, remove it from the exclude collection
            if (args.Item.IsChecked.GetValueOrDefault())
            {
                // The index found in the include list is used directly in the exclude list, so
                // this relies on both collections holding the same tags in the same order.
                var iIndex = _viewTagsInclude.IndexOf(args.Item);

                _viewTagsExclude[iIndex].IsChecked = false;
            }

            UpdateHaveFilter();
            SendFilterChangedMessage();
        }

        private void _viewTagsExclude_CheckChanged(BoundItemCollectionSync<System.Guid, VelriTro.Storage.Contract.Model.Composite.TagView, ItemCheckSync<System.Guid, VelriTro.Storage.Contract.Model.Composite.TagView>> sender, BoundCheckChangeSyncEventArgs<System.Guid, VelriTro.Storage.Contract.Model.Composite.TagView> args)
        {
            //If the item is now excluded, remove it from the include collection.
            if (args.Item.IsChecked.GetValueOrDefault())
            {
                // Same index mapping as the include handler, in the other direction.
                var iIndex = _viewTagsExclude.IndexOf(args.Item);

                _viewTagsInclude[iIndex].IsChecked = false;
            }

            UpdateHaveFilter();
            SendFilterChangedMessage();
        }

        #endregion

        #region Private Methods

        private void SendFilterChangedMessageEnabled()
        {
            // Unlike SendFilterChangedMessage, this ignores _bFilterEnabled, since it runs for the
            // Enabled change itself, on and off.
            if (!_holdUpdate.EventTest()) return;

            if (HaveFilter)
                Zone.Mediator.SendAll(this, new MsgSourceFilterChanged());

        }

        private void SendFilterChangedMessage()
        {
            if (!_holdUpdate.EventTest()) return;

            // While disabled, criteria changes are still stored and HaveFilter stays current, but
            // nothing is broadcast.
            if (!_bFilterEnabled) return;

            Zone.Mediator.SendAll(this, new MsgSourceFilterChanged());
        }

        private void ResetFilter()
        {
            try
            {
                // Hold is taken inside the try so the finally always pairs it with Release, even
                // if a setter throws.
                _holdUpdate.Hold();

                Search = string.Empty;
                OnlineState = null;

                // Setting RatingMin to 0 first cannot trip the range check, and RatingMax 5 is
                // then at least RatingMin.
                RatingMin = 0;
                RatingMax = 5;

                // Unchecking every tag in both lists; the check handlers may still run, but their
                // messages are suppressed by the hold.
                TagsInclude.SetCheckedItems(i => false);
                TagsExclude.SetCheckedItems(i => false);
            }
            finally
            {
                // A message is sent only when Release returns true and the filter is enabled,
                // giving at most one broadcast for the whole reset.
                if (_holdUpdate.Release())
                {
                    if (_bFilterEnabled)
                        SendFilterChangedMessage();
                }
            }
        }

        /// <summary>
        /// Just updates the local 'has filter' flag.
        /// </summary>
        /// <remarks>
        /// If it changes, then it raises an update, so the calling code does
        /// not need to worry about it.
        /// </remarks>
        private bool UpdateHaveFilter()
        {
            // Defaults (empty or null search, null online state, range 0 to 5, no checked tags)
            // give false. Example: RatingMax 4 alone makes it true, since 4 < 5.
            HaveFilter = !string.IsNullOrEmpty(_strSearch)
                || _onlineState.HasValue
                || _intRatingMin > 0
                || _intRatingMax < 5
                || _viewTagsInclude.CheckedCount > 0
                || _viewTagsExclude.CheckedCount > 0;

            return HaveFilter;
        }

        #endregion

    }
}
