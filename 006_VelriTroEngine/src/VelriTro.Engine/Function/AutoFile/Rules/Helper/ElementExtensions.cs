/*
 * Helpers that walk up the IRuleElement parent chain. A rule-level element is one whose parent is
 * a container whose own parent is the root; the walks stop at the root, and a null start gives
 * null or false.
 */
using VelriTro.Engine.Function.AutoFile.Rules.Interface;

namespace VelriTro.Engine.Function.AutoFile.Rules.Helper
{
    public static class ElementExtensions
    {
        public static IItemContainer GetContainer(this IRuleElement ruleElement)
        {
            return ruleElement?.Parent as IItemContainer;
        }

     
        /// <summary>
        /// Returns the nearest rule-level element, starting with the element itself. For a
        /// RuleShare_LinkMatch, its parent Rule_Base sits in a RuleCollection owned by the root, so
        /// that Rule_Base is returned.
        /// </summary>
        public static IRuleElement GetElement(this IRuleElement ruleElement)
        {

            IRuleElement element = ruleElement;
            while (element != null && !(element is IRuleRoot))
            {
                if (element.IsRuleElement())
                {
                    return element;
                }
                element = element.Parent;
            }

            return null;
        }

        /// <summary>
        /// Same walk as GetElement, but it keeps going and returns the rule-level element farthest
        /// from the start.
        /// </summary>
        public static IRuleElement GetLastElement(this IRuleElement ruleElement)
        {
            IRuleElement element = ruleElement;
            IRuleElement elementFound = null;
            while (element != null && !(element is IRuleRoot))
            {
                if (element.IsRuleElement())
                {
                    elementFound= element;
                }
                element = element.Parent;
            }

            return elementFound;
        }
        public static IRuleRoot GetRootElement(this IRuleElement ruleElement)
        {
            IRuleElement element = ruleElement;
            // Includes the start element itself, and returns null if the chain ends without
            // reaching a root.
            while (element != null)
            {
                if (element is IRuleRoot rootElement )
                {
                    return rootElement;
                }
                element = element.Parent;
            }

            return null;
        }

        public static bool IsRuleElement(this IRuleElement ruleElement)
        {
            // False when there is no parent or the parent is not a container.
            if (!(ruleElement?.Parent is IItemContainer container)) 
            {
                return false;
            }

            return container.Parent is IRuleRoot;

        }
    }
}
