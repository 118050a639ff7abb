/*
 * Maps an undo action to the rule-level element it affected, so callers can find the rule
 * involved.
 */
using WelmeLio.Core.ActionUndoStructure.Interfaces;
using VelriTro.Engine.Function.AutoFile.Rules.Interface;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.Engine.Function.AutoFile.Rules.UndoAction;

namespace VelriTro.Engine.Function.AutoFile.Rules.Helper
{
    public static class ActionUndoExtensions
    {
        public static IRuleElement GetElement(this IActionUndo undoAction)
        {
            // For a property change, returns the outermost element whose container sits directly
            // under the root; if there is none, control falls through to the container check.
            if (undoAction is UndoElementProperty undoProp && undoProp.RuleElement is IRuleElement ruleElement)
            {
                 IRuleElement element= ruleElement.GetLastElement();
                if (element != null)
                {
                    return element;
                }
            }

            if (undoAction is UndoContainerAdd undoContainerAdd)
            {
                // An add to the root's rule list resolves to the rule now at the recorded index.
                // An add to a nested container resolves to the outermost rule-level element above
                // it, and any other action gives null.
                if (undoContainerAdd.Container is RuleCollection ruleCollection)
                {
                    return ruleCollection[undoContainerAdd.Index];
                }
                else
                {
                    if (undoContainerAdd.Container.GetLastElement() is IRuleElement containerElement)
                    {
                        return containerElement;
                    }
                }

            }

            return null;
        }

    }
}
