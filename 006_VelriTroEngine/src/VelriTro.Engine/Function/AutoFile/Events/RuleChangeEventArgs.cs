/*
 * An immutable record of one change to a rule container: what kind of change it was, which
 * container it hit and which item was involved.
 */
using VelriTro.Engine.Function.AutoFile.Rules.Interface;



namespace VelriTro.Engine.Function.AutoFile.Events
{
    public class RuleChangeEventArgs
    {
        private readonly RuleChangeAction _changeAction;
        private readonly IItemContainer _ruleContainer;
        /// <summary>
        /// Held as object because IItemContainer items can be rules or plain strings, as in
        /// TargetCollection.
        /// </summary>
        private readonly object _ruleRule;

        public RuleChangeEventArgs(RuleChangeAction changeAction, IItemContainer ruleContainer, object ruleRule)
        {
            _changeAction = changeAction;
            _ruleContainer = ruleContainer;
            _ruleRule = ruleRule;
        }

        public RuleChangeAction Action=> _changeAction;
        public IItemContainer Container => _ruleContainer;
        public object Item => _ruleRule;
    }
}
