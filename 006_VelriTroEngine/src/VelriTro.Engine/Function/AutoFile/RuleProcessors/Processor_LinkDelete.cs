/*
 * Processor for a delete rule: on a match it empties the link's tag and folder sets in the
 * ContextLink.
 */
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Engine.Function.AutoFile.Rules;

namespace VelriTro.Engine.Function.AutoFile.RuleProcessors
    {
    public class Processor_LinkDelete : Processor_Base
        {
        public Processor_LinkDelete(Rule_LinkDelete rbBuild) : base(rbBuild)
            {
            Initialize();
            }
        #region Initialization
            private void Initialize()
                {
                }
        #endregion Initialization

        /// <summary>
        /// Both sets are cleared unconditionally, and contextLocation is not consulted.
        /// </summary>
        public override void ApplyFilling(ContextLocation contextLocation, ContextLink contextLink)
            {
            contextLink.LinkTags.Clear();
            contextLink.LinkFolders.Clear();
            }
        }
    }
