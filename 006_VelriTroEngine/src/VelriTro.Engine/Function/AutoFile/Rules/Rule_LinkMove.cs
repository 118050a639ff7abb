/*
 * Rule that moves or copies links into folders. It keeps its target folder collection, owned by
 * the rule, and a FolderOperation that defaults to CopyTo. It can execute only once at least one
 * folder is set. Changes to Operation go through SetAndNotifyChanging with NotifyChange. Clone
 * builds a new rule whose folder collection is seeded from the source's.
 */
using System;
using System.Xml.Serialization;
using VelriTro.Engine.Function.AutoFile.RuleProcessors;
using VelriTro.Engine.Function.AutoFile.Rules.Interface;
using VelriTro.Engine.Function.AutoFile.Rules.Constants;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.Engine.Function.AutoFile.Constants;

namespace VelriTro.Engine.Function.AutoFile.Rules
    {
    public class Rule_LinkMove : Rule_Base
        {
        #region Instance Variables
        /// <summary>
        /// The reference never changes; only the collection's contents are edited, and the
        /// collection is created with this rule as its owner.
        /// </summary>
        private readonly TargetCollection _foldersFile;
        /// <summary>
        /// Defaults to CopyTo when no other operation is set.
        /// </summary>
        private FolderOperation _folderOperation = FolderOperation.CopyTo;
        #endregion Instance Variables

        public Rule_LinkMove() : base()
            {
            _foldersFile = new TargetCollection(this);
            }

        #region Copy Constructors
        private Rule_LinkMove(Rule_LinkMove ruleCopy) : base(ruleCopy)
            {
            // The clone gets its own collection, owned by the clone and seeded from the source's,
            // rather than sharing the source's instance.
            _foldersFile = new TargetCollection(this, ruleCopy._foldersFile);
            _folderOperation = ruleCopy._folderOperation;
            }
        #endregion Copy Constructors

        #region Static methods
        [XmlIgnore]
        public override string TypeName { get { return "Move/copy link(s) to Folder(s)"; } }

        [XmlIgnore]
        public override RuleType RuleType { get { return RuleType.LinkMove; } }
        #endregion Static methods

        #region Dynamic methods
        [XmlIgnore]
        public override bool CanExecute { get { return _foldersFile.Count > 0; } }

        public TargetCollection FoldersFile { get { return _foldersFile; } }

        /// <summary>
        /// The "Operation" string passed to the change notification must stay in step with the
        /// property name if it is renamed.
        /// </summary>
        public FolderOperation Operation { get { return _folderOperation; } set { this.SetAndNotifyChanging<FolderOperation>(ref _folderOperation, value, "Operation", NotifyChange); } }
        #endregion Dynamic methods

        #region Processor Creation
        /// <summary>
        /// Returns a new processor built from this rule on each call.
        /// </summary>
        protected internal override Processor_Base CreateProcessor()
            {
            return new Processor_LinkMove(this);
            }
        #endregion Processor Creation

        #region Clone Methods
        protected internal override Rule_Base Clone()
            {
            return new Rule_LinkMove(this);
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
