/*
 * Rule that adds, replaces or removes tags on matched links. It keeps an owned collection of tag
 * names and a TagOperation that has no initializer, so it starts at the enum's default value. It
 * can execute only when at least one tag name is present. Processor_LinkTag copies the names and
 * the operation when it is created. Clone builds an independent rule through the private copy
 * constructor.
 */
using System;
using System.Xml.Serialization;
using VelriTro.Engine.Function.AutoFile.RuleProcessors;
using VelriTro.Engine.Function.AutoFile.Rules.Interface;
using VelriTro.Engine.Function.AutoFile.Rules.Constants;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.Engine.Function.AutoFile.Constants;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Engine.Function.AutoFile.Rules
    {
    public class Rule_LinkTag : Rule_Base
        {
        #region Instance Variables
        /// <summary>
        /// The reference never changes; edits go to the contents, and the collection is created
        /// with this rule as its owner.
        /// </summary>
        private readonly TargetCollection _tagsFile;
        private TagOperation _tagOperation;
        #endregion Instance Variables

        public Rule_LinkTag() : base()
            {
            _tagsFile = new TargetCollection(this);
            }

        #region Copy Constructors
        private Rule_LinkTag(Rule_LinkTag ruleCopy) : base(ruleCopy)
            {
            _tagsFile = new TargetCollection(this, ruleCopy._tagsFile);
            // The clone gets its own tag collection and the same operation.
            _tagOperation = ruleCopy._tagOperation;
            }
        #endregion Copy Constructors

        #region Static methods
        [XmlIgnore]
        public override string TypeName { get { return "Tag link(s)"; } }

        [XmlIgnore]
        public override RuleType RuleType { get { return RuleType.LinkTag; } }
        #endregion Static methods

        #region Dynamic methods
        [XmlIgnore]
        public override bool CanExecute { get { return _tagsFile.Count > 0; } }

        public TargetCollection TagsFile { get { return _tagsFile; } }

        /// <summary>
        /// The "Operation" string passed to the change notification must match the property name.
        /// </summary>
        public TagOperation Operation { get { return _tagOperation; } set { this.SetAndNotifyChanging<TagOperation>(ref _tagOperation, value, "Operation", NotifyChange); } }
        #endregion Dynamic methods

        #region Processor Creation
        /// <summary>
        /// The processor copies TagsFile when it is built, so later edits to this rule need a new
        /// processor before they apply.
        /// </summary>
        protected internal override Processor_Base CreateProcessor()
            {
            return new Processor_LinkTag(this);
            }
        #endregion Processor Creation

        #region Clone Methods
        /// <summary>
        /// Clone goes through the private copy constructor.
        /// </summary>
        protected internal override Rule_Base Clone()
            {
            return new Rule_LinkTag(this);
            }
        #endregion Clone Methods

        #region Ownership
        /// <summary>
        /// The base owner change runs only when the owner actually differs.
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
