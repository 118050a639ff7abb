/*
 * A sorted list of target strings using ordinal comparison, attached to any rule element rather
 * than directly to the root. Like RuleCollection it acts as an IItemContainer, but the sort order
 * decides positions. Changes are forwarded to whatever root GetRootElement finds above the owner.
 */
using System;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;

using VelriTro.Engine.Function.AutoFile.Rules.Helper;
using VelriTro.Engine.Function.AutoFile.Rules.Interface;
using VelriTro.Storage.Contract;

namespace VelriTro.Engine.Function.AutoFile.Rules.Shared
{
    public class TargetCollection : SyncableSorted<string>, IItemContainer,IRuleElement
    {
        private readonly IRuleElement _ruleRoot;
      
        /// <summary>
        /// Ordinal comparison makes sorting and lookup case-sensitive and independent of culture.
        /// </summary>
        internal TargetCollection(IRuleElement rsOwner) : base(StringComparer.Ordinal)
        {
            _ruleRoot = rsOwner;
        }

        internal TargetCollection(IRuleElement rsOwner, TargetCollection collectionCopy) :
                    base(collectionCopy, StringComparer.Ordinal)
        {
            _ruleRoot = rsOwner;
        }

        IRuleElement IRuleElement.Parent => _ruleRoot;

        int IItemContainer.Count => Count;

        object IItemContainer.this[int index] => this[index];

        int IItemContainer.IndexOf(object ruleElement)
        {
            return ruleElement is string strItem ? IndexOf(strItem) : -1;
        }

        void IItemContainer.Insert(int index, object ruleElement)
        {
            if (ruleElement is string strItem)
            {
                // The requested index is ignored; Add places the string where the sort order puts
                // it.
                Add(strItem);
            }
        }

        void IItemContainer.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        /// <summary>
        /// Positions are fixed by the sort order, so a move has no effect here.
        /// </summary>
        void IItemContainer.MoveItem(int index, int offset)
        {

        }

        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            switch (changeAction)
            {
                case CollectionChangeAction.NoChange:
                    break;
                case CollectionChangeAction.Add:
                    break;
                case CollectionChangeAction.Remove:
                    break;
                case CollectionChangeAction.Clear:
                    break;
            }

            // Skipped when no root can be reached from the owner.
            _ruleRoot.GetRootElement()?.OnContainerChange(this, changeAction, intIndex);
            base.OnCollectionChanged(changeAction, intIndex);
        }

        internal int ResetChanges()
        {
            return ChangeCountReset();
        }


    }
}
