using System;
using System.Collections.Generic;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Engine.Function.AutoFile.Rules.Constants;
using VelriTro.Engine.Function.AutoFile.Rules;

namespace VelriTro.Engine.Function.AutoFile.RuleProcessors
    {
    public class Processor_LinkMove : Processor_Base
        {
        #region Instance Variables
        private readonly HashSet<string> _foldersFile;
        private readonly FolderOperation _folderOperation;
        #endregion Instance Variables

        public Processor_LinkMove(Rule_LinkMove rbBuild) : base(rbBuild)
            {
            // The set drops duplicate folder names.
            _foldersFile = new HashSet<string>(rbBuild.FoldersFile);
            _folderOperation = rbBuild.Operation;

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
            // Folders are resolved on every call.
            HashSet<Guid> setFolderIDs = ResolveFolderIDs(contextLocation);

            switch (_folderOperation)
                {
                case FolderOperation.CopyTo:
                    contextLink.LinkFolders.UnionWith(setFolderIDs);
                    break;
                case FolderOperation.MoveTo:
                    // MoveTo replaces all folders. If no folder resolves, the link ends up in
                    // none.
                    contextLink.LinkFolders.Clear();
                    contextLink.LinkFolders.UnionWith(setFolderIDs);
                    break;
                case FolderOperation.RemoveFrom:
                    contextLink.LinkFolders.ExceptWith(setFolderIDs);
                    break;
                // RemoveAll ignores the resolved IDs.
                case FolderOperation.RemoveAll:
                    contextLink.LinkFolders.Clear();
                    break;
                }
            }

        private HashSet<Guid> ResolveFolderIDs(ContextLocation contextLocation)
            {
            HashSet<Guid> setFolderIDs = new HashSet<Guid>();

            // Only RemoveFrom asks GetFolder without adding. Names that return null are skipped.
            bool blnAddAsNeeded = _folderOperation != FolderOperation.RemoveFrom;
            foreach (string strFolder in _foldersFile)
                {
                VelriTro.Storage.Contract.Model.Storage.Folder folder = contextLocation.GetFolder(strFolder, blnAddAsNeeded);
                if (folder != null) setFolderIDs.Add(folder.ID);
                }

            return setFolderIDs;
            }

        #endregion Methods
        }
    }
