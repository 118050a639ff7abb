/*
 * Rule that removes a link's filing. It has no settings beyond the base rule and always reports it
 * can execute. It produces a Processor_LinkDelete that clears the link's tags and folders. Cloning
 * goes through a private copy constructor that only copies base state.
 */
using System;
using System.Xml.Serialization;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.Engine.Function.AutoFile.Rules.Interface;
using VelriTro.Engine.Function.AutoFile.Rules.Helper;
using VelriTro.Engine.Function.AutoFile.RuleProcessors;
using VelriTro.Engine.Function.AutoFile.Constants;

namespace VelriTro.Engine.Function.AutoFile.Rules
    {
    public class Rule_LinkDelete : Rule_Base
        {
        public Rule_LinkDelete() { }

        #region Copy Constructors
        /// <summary>
        /// Used only by Clone; the base copy constructor carries all state, since this type adds no
        /// fields.
        /// </summary>
        private Rule_LinkDelete(Rule_LinkDelete ruleCopy) : base(ruleCopy) { }
        #endregion Copy Constructors

        #region Static methods
        /// <summary>
        /// Computed per type, so it is excluded from XML serialization.
        /// </summary>
        [XmlIgnore]
        public override string TypeName { get { return "Delete link(s)"; } }

        [XmlIgnore]
        public override RuleType RuleType { get { return RuleType.LinkDelete; } }
        #endregion Static methods

        #region Dynamic methods
        [XmlIgnore]
        public override bool CanExecute { get { return true; } }

        #region Processor Creation
        /// <summary>
        /// Returns a new processor built from this rule on each call.
        /// </summary>
        protected internal override Processor_Base CreateProcessor()
            {
            return new Processor_LinkDelete(this);
            }
        #endregion Processor Creation
        #endregion Dynamic methods

        #region ICloneable
        protected internal override Rule_Base Clone()
            {
            return new Rule_LinkDelete(this);
            }
        #endregion ICloneable

        #region Ownership
        /// <summary>
        /// The base owner change runs only when the owner actually differs; object.Equals treats
        /// two nulls as equal.
        /// </summary>
        protected internal override void SetOwner(IItemContainer rcOwner)
            {
            if (!object.Equals(Owner, rcOwner))
                {
                base.SetOwner(rcOwner);
                }
            }
        #endregion Ownership
        }
    }
