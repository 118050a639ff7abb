/*
 * Moves a folder to a destination path in link storage, renaming it if the destination already has
 * a child with that name, and rewrites the depth stored on every descendant. Execute records the
 * folder's current path, then resolves or creates the destination through a TreeNavigator. It
 * moves a clone of the folder unless the folder's parent already is the destination or the
 * navigator's Contains check matches it. FindNextName picks a free name by peeking at the
 * destination's children. UpdateChildrensDepth then walks the subtree level by level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Actions.Update.Folder
{
    using WelmeLio.Core.Architecture.AsyncWorker;
    using WelmeLio.Core.Architecture.Interface;
    using WelmeLio.Core.Data.Model.Structure.Extras;
    using System.Collections.Generic;
    using VelriTro.Engine.AsyncOperation.GUIOperation;
    using VelriTro.Storage.Contract.Structure;

    class FolderMoveParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// Not changed by the action; a clone is moved and this object is handed back in the
        /// result.
        /// </summary>
        public VelriTro.Storage.Contract.Model.Storage.Folder FolderMove { get; set; }
        public string FolderDest { get; set; }
    }

    public class FolderMoveResult : IRefreshResult, IMessageResult
    {
        public VelriTro.Storage.Contract.Model.Storage.Folder FolderMove { get; set; }
        public string Message { get; set; }
        public DisplayElements Elements
        {
            get
            {
                return (DisplayElements.Folders);
            }
        }
    }

    class FolderMoveAction : IAsynAction<FolderMoveParams, FolderMoveResult>
    {
        public void Initialise(Monitor<FolderMoveParams, FolderMoveResult> monitor)
        {
            monitor.SetMessageTemplate("Folder Move: <%Status%>");
        }

        public void Execute(Monitor<FolderMoveParams, FolderMoveResult> monitor)
        {
            using (IVelriTroStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    TreeNavigator<Guid, VelriTro.Storage.Contract.Model.Storage.Folder> treeNavigator
                        = new TreeNavigator<Guid, VelriTro.Storage.Contract.Model.Storage.Folder>(
                            linkerStorage.FolderStorage,
                            VelriTro.Storage.Contract.Model.Storage.Folder.CreateHome(),
                            CreateFolder,
                            (string strName) => { return (FolderHelper.CleanFolderPath(strName)); });

                    string strMove = String.Empty;

                    // Captures the path before the move for the message; the navigator is
                    // repositioned right after.
                    treeNavigator.MoveTo(monitor.Parameter.FolderMove.ID);
                    string strPath = treeNavigator.MakePath();

                    // Make sure destination exists
                    VelriTro.Storage.Contract.Model.Storage.Folder folderDest = treeNavigator.MoveTo(monitor.Parameter.FolderDest, true);

                    if (folderDest != null)
                    {
                        // Working on a clone leaves the caller's folder object unchanged.
                        VelriTro.Storage.Contract.Model.Storage.Folder folder = (VelriTro.Storage.Contract.Model.Storage.Folder)monitor.Parameter.FolderMove.Clone();

                        // Nothing is written when the folder already sits directly under the
                        // destination or the Contains check matches; the message then ends with an
                        // empty name.
                        if ((folder.ParentID != folderDest.ID) && (!treeNavigator.Contains(folder)))
                        {
                            // The navigator is still on folderDest here, so the name is checked
                            // against that folder's children.
                            strMove = FindNextName(treeNavigator, folder.Name);
                            folder.Name = strMove;
                            folder.MoveTo(folderDest);
                            linkerStorage.FolderStorage.UpdateItem(folder);
                            // Children get depth folder.Depth + 1 and below, so the moved folder's
                            // own Depth must be correct once MoveTo has run.
                            UpdateChildrensDepth(linkerStorage.FolderStorage, folder);
                        }
                    }

                    // The path is the folder's location before the move.
                    monitor.Result = new FolderMoveResult { FolderMove = monitor.Parameter.FolderMove, Message = "Folder '" + strPath + "' moved to '" + monitor.Parameter.FolderDest + "', '" + strMove + "'" };
                }
            }
        }

        public void Abandon()
        {

        }

        /// <summary>
        /// Breadth-first walk: each pass fetches all children of the previous level's IDs in one
        /// call and gives them the same depth. For example, a moved folder at depth 2 gives
        /// children depth 3 and grandchildren depth 4. The walk stops at the first level with no
        /// children.
        /// </summary>
        private void UpdateChildrensDepth(IFolderStorage folderStorage, VelriTro.Storage.Contract.Model.Storage.Folder folderParent)
        {
            HashSet<Guid> parentIDs;
            List<VelriTro.Storage.Contract.Model.Storage.Folder> lstChildren;

            int iDepth = folderParent.Depth + 1;
            parentIDs = new HashSet<Guid>(new Guid[] { folderParent.ID });

            lstChildren = folderStorage.FetchChildren(parentIDs).ToList();

            while (lstChildren.Count > 0)
            {
                foreach (VelriTro.Storage.Contract.Model.Storage.Folder fld in lstChildren)
                {
                    fld.Depth = iDepth;
                    folderStorage.UpdateItem(fld);
                }

                iDepth++;

                parentIDs = new HashSet<Guid>(lstChildren.Select((fld) => { return (fld.ID); }));

                lstChildren = folderStorage.FetchChildren(parentIDs).ToList();
            }
        }

        private VelriTro.Storage.Contract.Model.Storage.Folder CreateFolder(TreeNavigator<Guid, VelriTro.Storage.Contract.Model.Storage.Folder> treeNavigator, string strName)
        {
            VelriTro.Storage.Contract.Model.Storage.Folder folder = VelriTro.Storage.Contract.Model.Storage.Folder.Create(treeNavigator.Location.ID, strName);
            folder.Depth = treeNavigator.Depth;
            return (folder);
        }

        /// <summary>
        /// Returns the name unchanged when the current location has no child with that name.
        /// Otherwise it strips trailing whitespace and digits and appends a two-digit counter from
        /// 02 until the name is free. For example, if "Notes 02" is taken, it tries "Notes 02",
        /// then "Notes 03".
        /// </summary>
        private string FindNextName(TreeNavigator<Guid, VelriTro.Storage.Contract.Model.Storage.Folder> treeNavigator, string strName)
        {
            string strNewName = strName;
            VelriTro.Storage.Contract.Model.Storage.Folder folder = treeNavigator.Peek(strName);

            if (null != folder)
            {
                Regex regEx = new Regex("[\\s\\d]+$");
                int i = 2;

                strName = regEx.Replace(strName, String.Empty);
                // The post-increment formats the current value and then advances it; the format
                // pads to two digits, so 2 gives "02" and 100 gives "100".
                strNewName = $"{strName} {i++:00}";
                folder = treeNavigator.Peek(strNewName);

                while (folder != null)
                {
                    strNewName = $"{strName} {i++:00}";
                    folder = treeNavigator.Peek(strNewName);
                }
            }

            return (strNewName);
        }
    }
}
