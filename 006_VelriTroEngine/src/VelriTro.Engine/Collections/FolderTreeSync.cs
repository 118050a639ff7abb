using System;
using WelmeLio.Core.Data.Model.Structure;
using WelmeLio.Core.Text;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Collections
{
    #region Folder Tree
    /// <summary>
    /// Represent tree node specfic to the folders
    /// </summary>
    public class FolderTreeSync : TreeRoot<Guid, Folder>
    {
        /// <summary>
        /// Default constructor, will create the tree with the the home folder inside
        /// </summary>
        public FolderTreeSync() : base(Folder.CreateHome())
        {
        }


        /// <summary>
        /// Creates an item based on a string name, and a parent leaf.
        /// </summary>
        /// <param name="treeLeafParent">Tree leaf parent reference</param>
        /// <param name="strName">Name of the folder</param>
        /// <returns></returns>
        public override Folder CreateItem(TreeLeaf<Guid, Folder> treeLeafParent, string strName)
        {
            // The new folder is tied to the tree only by the parent leaf's ID. The root leaf holds
            // the home folder that the constructor passes to the base.
            return Folder.Create(treeLeafParent.ID, strName);
        }
    }
    #endregion
}
