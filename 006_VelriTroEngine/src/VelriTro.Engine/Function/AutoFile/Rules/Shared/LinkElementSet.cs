/*
 * Sorted string set that takes part in the rule element tree. It exposes IItemContainer so the
 * generic undo actions can work on it, and reports its parent rule element. Every collection
 * change is forwarded to the root element before the base class raises it. Index-based insert and
 * move have limited meaning here because the sort order decides each item's position.
 */
using System;
using WelmeLio.Core.Collections;
using VelriTro.Engine.Function.AutoFile.Rules.Interface;
using VelriTro.Engine.Function.AutoFile.Rules.Helper;

namespace VelriTro.Engine.Function.AutoFile.Rules.Shared
    {
    public class LinkElementSet : SyncableSorted<string>, IItemContainer, IRuleElement
        {
        #region Instance Variables
        private readonly IRuleElement _ruleRoot;
        #endregion Instance Variables

        #region Constructors
        /// <summary>
        /// Ordinal comparison is case-sensitive, so "Tag" and "tag" are kept as separate entries.
        /// </summary>
        internal LinkElementSet(IRuleElement rsOwner) : base(StringComparer.Ordinal)
            {
            _ruleRoot = rsOwner;
            }

        /// <summary>
        /// Seeds the set from an existing collection, under the same ordinal comparer.
        /// </summary>
        internal LinkElementSet(IRuleElement rsOwner, TargetCollection collectionCopy) : base(collectionCopy, StringComparer.Ordinal)
            {
            _ruleRoot = rsOwner;
            }
        #endregion Constructors

        #region Interface IItemContainer
        IRuleElement IRuleElement.Parent {  get { return _ruleRoot; } }
        int IItemContainer.Count { get { return Count; } }

        object IItemContainer.this[int index] { get { return this[index]; } }

        /// <summary>
        /// Non-string elements are never found, and their lookup returns -1.
        /// </summary>
        int IItemContainer.IndexOf(object ruleElement)
            {
            if (ruleElement is string)
                return IndexOf((string)ruleElement);
            return -1;
            }

        /// <summary>
        /// The index is ignored and the sort decides where the item lands; non-string elements are
        /// dropped without notice.
        /// </summary>
        void IItemContainer.Insert(int index, object ruleElement)
            {
            if (ruleElement is string)
                Add((string)ruleElement);
            }

        void IItemContainer.RemoveAt(int index)
            {
            RemoveAt(index);
            }

        /// <summary>
        /// A no-op, so an UndoContainerMove on this container changes nothing.
        /// </summary>
        void IItemContainer.MoveItem(int index, int offset)
            {
            //No logical meaning in a SET
            }
        #endregion Interface IItemContainer

        #region Collection Change Raise
        /// <summary>
        /// The root element hears of the change first, then the base class raises its event; if
        /// there is no root, only the base class is notified.
        /// </summary>
        protected override void OnCollectionChanged(WelmeLio.Core.Collections.Events.CollectionChangeAction changeAction, int intIndex)
            {
            #region Notify Change
            _ruleRoot.GetRootElement()?.OnContainerChange(this, changeAction, intIndex);
            #endregion Notify Change

            base.OnCollectionChanged(changeAction, intIndex);
            }
        #endregion Collection Change Raise

        #region Reset Changes
        /// <summary>
        /// Returns the base class's change count and resets it.
        /// </summary>
        internal int ResetChanges()
            {
            return base.ChangeCountReset();
            }
        #endregion Reset Changes
        }
    }
