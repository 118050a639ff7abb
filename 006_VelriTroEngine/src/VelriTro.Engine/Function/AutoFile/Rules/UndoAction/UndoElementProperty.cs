using WelmeLio.Core.ActionUndoStructure.UndoAction;
using VelriTro.Engine.Function.AutoFile.Rules.Interface;
using VelriTro.Engine.Function.AutoFile.Rules.Helper;

namespace VelriTro.Engine.Function.AutoFile.Rules.UndoAction
    {
    public class UndoElementProperty : UndoPropertySet
        {
        #region Instance Variables
        private readonly IRuleElement _ruleElement;
        #endregion Instance Variables

        /// <summary>
        /// IElement is what is recorded and we drill-down to get the Rule owning it (if any)
        /// </summary>
        public UndoElementProperty(IRuleElement ruleContainer, string propertyName, object oldValue) : base(ruleContainer, propertyName, oldValue)
            {
            // Base records the old value against ruleContainer. Only RuleElement exposes the
            // GetElement result.
            _ruleElement = ruleContainer.GetElement();
            }

        public object RuleElement { get { return _ruleElement; } }
        }
    }
