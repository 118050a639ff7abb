/*
 * Base for rule processors: it keeps the source rule's ID and builds the ProcShare_LinkMatch
 * selector from the rule's match settings. FilerExecutor consults that selector before calling the
 * subclass's ApplyFilling on a link.
 */
using System;
using VelriTro.Engine.Navigation;
using VelriTro.Engine.Function.AutoFile.Interfaces;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.Engine.Function.AutoFile.RuleProcessors.Shared;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Engine.Function.AutoFile.Rules.Constants;

namespace VelriTro.Engine.Function.AutoFile.RuleProcessors
    {
    public abstract class Processor_Base : IRuleProcessor
        {
        private readonly long _lnRuleID;
        private readonly ProcShare_LinkMatch _linkMatch;

        protected Processor_Base(Rule_Base rbBuild)
            {
            _lnRuleID = rbBuild.ID;
            // Passing this gives the selector a back-reference to the processor that owns it.
            _linkMatch = new ProcShare_LinkMatch(this, rbBuild.LinkMatch);
            }

        public long RuleID { get { return _lnRuleID; } }

        #region Index property - set only for Filer Execution Management
        /// <summary>
        /// Stays -1 until FilerExecutor.AddFiler assigns the rule's position; the setter is
        /// internal so only engine code can set it.
        /// </summary>
        private int _intIndex = -1;
        public int Index { get { return _intIndex; } internal set { _intIndex = value; } }
        #endregion Index property - set only for Filer Execution Management
        
        public ProcShare_LinkMatch LinkSelector {  get { return _linkMatch; } }

        /// <summary>
        /// Called once for each matching element text; implementations change the tags or folders
        /// held by the ContextLink.
        /// </summary>
        public abstract void ApplyFilling(ContextLocation contextLocation, ContextLink contextLink);
        }
    }
