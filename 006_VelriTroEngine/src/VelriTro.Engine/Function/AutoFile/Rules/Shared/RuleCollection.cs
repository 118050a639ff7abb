/*
 * An indexed, change-notifying list of Rule_Base steps owned by a rule root. It exposes itself as
 * an IItemContainer for generic editing code and as an IRuleElement whose parent is that root.
 * Every change is reported to the root first and then passed on to the base class.
 */
using System;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;
using VelriTro.Engine.Function.AutoFile.Rules.Helper;
using VelriTro.Engine.Function.AutoFile.Rules.Interface;

namespace VelriTro.Engine.Function.AutoFile.Rules.Shared
{
    public class RuleCollection : SyncableIndexedNotify<Rule_Base>, IItemContainer, IRuleElement
    {
        private readonly IRuleRoot _ruleRoot;

        internal RuleCollection(IRuleRoot rsOwner)
        {
            _ruleRoot = rsOwner;
        }

        IRuleElement IRuleElement.Parent => _ruleRoot;

        int IItemContainer.Count => Count;

        object IItemContainer.this[int index] => this[index];

        int IItemContainer.IndexOf(object ruleElement)
        {
            // Objects that are not Rule_Base can never be members, so they report -1.
            return ruleElement is Rule_Base rule ? IndexOf(rule) : -1;
        }

        void IItemContainer.Insert(int index, object ruleElement)
        {
            // Objects that are not Rule_Base are ignored without error.
            if (ruleElement is Rule_Base rule)
            {
                Insert(index, rule);
            }
        }

        void IItemContainer.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        void IItemContainer.MoveItem(int index, int offset)
        {
            MoveItem(index, offset);
        }

        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            switch (changeAction)
            {
                case CollectionChangeAction.NoChange:
                    break;
                case CollectionChangeAction.Add:
                    // Keeps each rule's Owner, and through it the link match's owner, in step with
                    // membership. On Remove the rule at intIndex gets a null owner, so its later
                    // edits are no longer reported to the root.
                    this[intIndex].SetOwner(this);
                    break;
                case CollectionChangeAction.Remove:
                    this[intIndex].SetOwner(null);
                    break;
                case CollectionChangeAction.Clear:
                    break;
            }

            // The root hears of the change before the base handler runs.
            _ruleRoot.OnContainerChange(this, changeAction, intIndex);
            base.OnCollectionChanged(changeAction, intIndex);

        }

        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
        {
            // Changes with two indices bring no ownership update and are only forwarded.
            _ruleRoot.OnContainerChange(this, changeAction, intIndex, intOtherIndex);
            base.OnCollectionChanged(changeAction, intIndex, intOtherIndex);
        }

        internal int ResetChanges()
        {
            return ChangeCountReset();
        }
    }
}
