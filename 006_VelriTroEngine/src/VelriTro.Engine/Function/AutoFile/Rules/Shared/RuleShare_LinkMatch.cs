/*
 * Holds the matching criteria attached to one rule: online states, the link element to test, a
 * comparison value with its comparison kind, and an invert flag. Each setter normalises its input
 * and calls SetAndNotifyChanging with NotifyChange, which passes the property name and old value
 * to the rule root reached through the owning rule. Rule_Base.SetOwner sets that owner only while
 * the rule is in a container, so edits made while the rule is detached are not reported.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using WelmeLio.Core.Common;

using VelriTro.Engine.Function.AutoFile.Rules.Constants;
using VelriTro.Engine.Function.AutoFile.Rules.Helper;
using VelriTro.Engine.Function.AutoFile.Rules.Interface;
using VelriTro.Storage.Contract.Constant;


namespace VelriTro.Engine.Function.AutoFile.Rules.Shared
{
    public class RuleShare_LinkMatch : NotificationObject, IRuleElement
    {

        /// <summary>
        /// Null while the owning rule is detached.
        /// </summary>
        private Rule_Base _rcOwner;

        private List<OnlineState> _listStates;
        private LinkElement _elementAppliesTo = LinkElement.Content;

        private string _strValueCompare = string.Empty;
        private ElementComparision _comparisonValue = ElementComparision.Contain;
        private bool _bInvertComparison;

        internal RuleShare_LinkMatch()
        {
        }

        protected RuleShare_LinkMatch(RuleShare_LinkMatch tagSelectorCopy)
        {
            // The state list is copied so the clone and the source do not share it. The owner is
            // not copied, so a clone starts detached.
            _listStates = tagSelectorCopy._listStates == null ? null : new List<OnlineState>(tagSelectorCopy._listStates);
            _elementAppliesTo = tagSelectorCopy._elementAppliesTo;
            _strValueCompare = tagSelectorCopy._strValueCompare;
            _comparisonValue = tagSelectorCopy._comparisonValue;
            _bInvertComparison = tagSelectorCopy._bInvertComparison;
        }

        public List<OnlineState> StatesMatch
        {
            get => _listStates;
            set
            {
                // An empty list is stored as null, so an empty state list never appears here.
                value = value?.Count == 0 ? null : value;
                SetAndNotifyChanging(ref _listStates, value , nameof(StatesMatch) , NotifyChange);
            }
        }

        public LinkElement AppliesTo
        {
            get => _elementAppliesTo;
            set => SetAndNotifyChanging(ref _elementAppliesTo, value, nameof(AppliesTo), NotifyChange);
        }

        public string ValueCompare
        {
            get => _strValueCompare;
            set
            {
                // Null and empty both become string.Empty, so the getter never returns null.
                value = string.IsNullOrEmpty(value) ? string.Empty : value;
                SetAndNotifyChanging(ref _strValueCompare, value, nameof(ValueCompare), NotifyChange);
                
            }
        }

        public ElementComparision ValueComparison
        {
            get => _comparisonValue;
            set => SetAndNotifyChanging(ref _comparisonValue, value, nameof(ValueComparison),NotifyChange);
        }

        public bool InvertComparison
        {
            get => _bInvertComparison;
            set => SetAndNotifyChanging(ref _bInvertComparison , value, nameof(InvertComparison), NotifyChange);
        }



        /// <summary>
        /// Kept out of XML so that serialising does not climb back into the owning rule.
        /// </summary>
        [XmlIgnore]
        IRuleElement IRuleElement.Parent => _rcOwner;

        protected internal RuleShare_LinkMatch Clone()
        {
            return new RuleShare_LinkMatch(this);
        }

        protected internal void SetOwner(Rule_Base rcOwner)
        {
            if (!Equals(_rcOwner, rcOwner))
            {
                _rcOwner = rcOwner;
            }
        }

        protected void NotifyChange(string propertyName, object oldValue)
        {
            // With no owner, GetRootElement gets a null start and returns null, so the change goes
            // unreported instead of throwing.
            _rcOwner.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
        }
    }
}
