/*
 * Applies a tag rule to a matched link. It copies the rule's tag names and operation when built,
 * so later edits to the rule do not reach this processor. On each match it resolves the names to
 * tag IDs through the ContextLocation and then merges, replaces, subtracts or clears the link's
 * tag set.
 */
using System;
using System.Collections.Generic;
using VelriTro.Engine.Navigation;
using VelriTro.Engine.Function.AutoFile.Rules.Constants;
using VelriTro.Engine.Function.AutoFile.Rules;

namespace VelriTro.Engine.Function.AutoFile.RuleProcessors
   {
    public class Processor_LinkTag : Processor_Base
       {
        /// <summary>
        /// Set of tag names, so duplicates collapse; it uses the default string comparer, which is
        /// case-sensitive.
        /// </summary>
        private readonly HashSet<string> _tagsFile;
        private readonly TagOperation _tagOperation;

        public Processor_LinkTag(Rule_LinkTag rbBuild) : base(rbBuild)
            {
            _tagsFile = new HashSet<string>(rbBuild.TagsFile);
            _tagOperation = rbBuild.Operation;

            Initialize();
            }
        #region Initialization
            private void Initialize()
                {
                }
        #endregion Initialization

        #region Methods
        public override void ApplyFilling(ContextLocation contextLocation, ContextLink contextLink)
            {
            // Names are resolved to IDs on every call, not cached, even for RemoveAll, which
            // ignores the result.
            HashSet<Guid> setTags = ResolveTagIDs(contextLocation);

            switch (_tagOperation)
                {
                case TagOperation.Tag:
                    contextLink.LinkTags.UnionWith(setTags);
                    break;
                // Clearing first and then unioning leaves exactly the resolved tags. Example: link
                // {A,B} and rule tags {B,C} give {B,C}.
                case TagOperation.TagRemoveOthers:
                    contextLink.LinkTags.Clear();
                    contextLink.LinkTags.UnionWith(setTags);
                    break;
                // Only the resolved IDs are removed, and names that resolve to nothing remove
                // nothing. Example: {A,B} minus {B} gives {A}.
                case TagOperation.Remove:
                    contextLink.LinkTags.ExceptWith(setTags);
                    break;
                case TagOperation.RemoveAll:
                    contextLink.LinkTags.Clear();
                    break;
                }
            }

        private HashSet<Guid> ResolveTagIDs(ContextLocation contextLocation)
            {
            HashSet<Guid> setTagIDs = new HashSet<Guid>();

            // GetTag receives false only for Remove and true for every other operation, including
            // RemoveAll; a null result is skipped, so unresolved names add no ID.
            bool blnAddAsNeeded = _tagOperation != TagOperation.Remove;
            foreach (string strTag in _tagsFile)
                {
                VelriTro.Storage.Contract.Model.Storage.Tag tag = contextLocation.GetTag(strTag, blnAddAsNeeded);
                if (tag != null) setTagIDs.Add(tag.ID);
                }

            return setTagIDs;
            }
        #endregion Methods
        }
    }
