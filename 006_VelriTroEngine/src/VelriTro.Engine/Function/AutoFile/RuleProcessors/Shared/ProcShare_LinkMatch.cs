/*
 * Holds one rule's match criteria as a snapshot: accepted online states, the element mask, the
 * comparison text and mode, and an invert flag. FilerExecutor tests the element first, then the
 * state, then the text. Contain patterns are rewritten into wildcard form at construction, so
 * Contain and MatchWildCard share one matching path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Text.Extensions;
using VelriTro.Engine.Function.AutoFile.Rules.Constants;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Engine.Function.AutoFile.RuleProcessors.Shared
   {
   public class ProcShare_LinkMatch
        {
        private readonly Processor_Base _processorBase;

        /// <summary>
        /// Null means any state is accepted; otherwise it is a copy of the rule's list, so later
        /// changes to the rule's list do not affect it.
        /// </summary>
        private readonly HashSet<OnlineState> _setStates;
        private readonly LinkElement _elementAppliesTo;
        private readonly string _strValueCompare;
        private readonly ElementComparision _comparisonValue;
        private readonly bool _bInvertComparison;

        public ProcShare_LinkMatch(Processor_Base processorBase, RuleShare_LinkMatch linkMatch)
            {
            _processorBase = processorBase;

            _setStates = linkMatch.StatesMatch == null ? null : new HashSet<OnlineState>(linkMatch.StatesMatch);
            _elementAppliesTo = linkMatch.AppliesTo;

            _strValueCompare = linkMatch.ValueCompare;
            _comparisonValue = linkMatch.ValueComparison;
            _bInvertComparison = linkMatch.InvertComparison;

            switch (_comparisonValue)
                {
                case ElementComparision.Contain:
                    // An empty comparison value is left unchanged, without stars.
                    if (_strValueCompare.Length > 0)
                        {
                        #region Normalise to Wildcard form
                        // Whitespace runs become stars, then stray edge stars are trimmed and one
                        // star is added at each end. Example: "  foo bar " becomes "*foo*bar*",
                        // then "foo*bar", then "*foo*bar*", so both words must appear in that
                        // order with anything between.
                        _strValueCompare = System.Text.RegularExpressions.Regex.Replace(_strValueCompare, @"\s+", "*").Trim(new char[] { '*' });
                        _strValueCompare = '*' + _strValueCompare + '*';            // Normalise to WildCard
                        #endregion Normalise to Wildcard form
                        }
                    break;
                }
            }

        public LinkElement ElementAppliesTo { get { return _elementAppliesTo; } }

        /// <summary>
        /// No state set accepts anything, including a missing state; with a set, a missing state is
        /// rejected and a present one must be in the set.
        /// </summary>
        public bool IsStateMatch(OnlineState? onlineState)
            {
            if (_setStates == null)     // NULL matches any state
                return true;

            if (!onlineState.HasValue)
                return false;

            return _setStates.Contains(onlineState.Value);
            }

        public bool IsElementMatch(LinkElement elementLinkText)
            {
            // Bitwise test, so a mask with several flags matches any one of them.
            return (elementLinkText & _elementAppliesTo) != 0;
            }

        public bool IsTextMatch(string strLinkText, LinkElement elementLinkText)
            {
            // Null text returns false before the invert step, so even an inverted rule never
            // matches a missing value.
            if (strLinkText == null) return false;

            if ((elementLinkText & _elementAppliesTo) == 0) return false;

            bool blnMatched = false;
            // Empty text can only match Equal with an empty comparison value; every other mode
            // yields false here, which the invert flag then turns to true.
            if (string.IsNullOrEmpty(strLinkText))
                {
                switch (_comparisonValue)
                    {
                    case ElementComparision.Equal:
                        blnMatched = string.IsNullOrEmpty(_strValueCompare);
                        break;
                    }
                }
            else
                {
                switch (_comparisonValue)
                    {
                    // Equal, StartWith and EndWith all ignore case.
                    case ElementComparision.Equal: blnMatched = string.Equals(_strValueCompare, strLinkText, StringComparison.OrdinalIgnoreCase); break;
                    case ElementComparision.StartWith: blnMatched = strLinkText.StartsWith(_strValueCompare, StringComparison.OrdinalIgnoreCase); break;
                    case ElementComparision.EndWith: blnMatched = strLinkText.EndsWith(_strValueCompare, StringComparison.OrdinalIgnoreCase); break;
                    case ElementComparision.Contain:
                    case ElementComparision.MatchWildCard:
                        // Contain reaches the wildcard matcher with the star-wrapped pattern built
                        // in the constructor.
                        blnMatched = WelmeLio.Core.Text.Extensions.Search.IsWildcardMatch(strLinkText, _strValueCompare, true);
                        break;
                    }
                }

            // Inversion applies to every non-null outcome, including the empty-text cases above.
            return _bInvertComparison ? !blnMatched : blnMatched;
            }
        }
    }
