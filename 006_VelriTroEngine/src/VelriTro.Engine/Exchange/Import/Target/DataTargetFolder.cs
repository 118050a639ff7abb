/*
 * Places imported links into a folder tree. A TreeNavigator over the stored folders starts at
 * Home, tracks the current folder and builds missing folders through CreateFolder. MoveTo, Enter
 * and Exit move the navigator. When the folder changes they drop the cached link view, so the next
 * LinkViewStorage call opens one bound to the new folder. All three always return false.
 */
using System;
using WelmeLio.Core.Data.Model.Structure.Extras;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Exchange.Import.Target
{
   public class DataTargetFolder : DataTarget
   {
      private readonly TreeNavigator<Guid, Folder> _treeNavigator;
      private Folder _folderTarget;
      private readonly string _strRootPath;

      public DataTargetFolder(IVelriTroStorage docCurrent, string strRootPath)
         : base(docCurrent)
      {
         _treeNavigator = new TreeNavigator<Guid, Folder>(VelriTroStorage.FolderStorage, Folder.CreateHome(), CreateFolder, FolderHelper.CleanFolderPath);
         _treeNavigator.MoveTo(strRootPath);
         _strRootPath = strRootPath;

         _folderTarget = _treeNavigator.Location;
      }

      public DataTargetFolder(IVelriTroStorage docCurrent, TreeNavigator<Guid, Folder> treeNavigator)
         : base(docCurrent)
      {
         // Works on a clone, so moves made here do not shift the navigator that was passed in.
         _treeNavigator = treeNavigator.Clone();
         // The root for later MoveTo calls is the navigator's position at construction.
         _strRootPath = _treeNavigator.MakePath();

         _folderTarget = _treeNavigator.Location;
      }

      public Folder FolderTarget
      {
         get { return _folderTarget; }
      }

      /// <summary>
      /// The path is relative to the root path, not to Home: root "Imports" and path "A" lead to
      /// Imports then A.
      /// </summary>
      public override bool MoveTo(string strFolderPath)
      {
         // From the target's root folder (the navigator's paths start at Home).
         _treeNavigator.MoveTo(_strRootPath);
         Folder folder = _treeNavigator.Enter(strFolderPath);
         
         // Dropping the cached view only when the folder differs keeps the open view across moves
         // that land on the same folder.
         if (!Equals(_folderTarget, folder))
         {
            _folderTarget = folder;
            CloseLinkViewStorage();
         }
         
         return false;
      }

      public override bool Enter(string strFolderPath)
      {
         Folder folder = _treeNavigator.Enter(strFolderPath);
         
         if (!Equals(_folderTarget, folder))
         {
            _folderTarget = folder;
            CloseLinkViewStorage();
         }
         
         return false;
      }

      public override bool Exit()
      {
         Folder folder = _treeNavigator.Exit();
         
         if (!Equals(_folderTarget, folder))
         {
            _folderTarget = folder;
            CloseLinkViewStorage();
         }
         
         return false;
      }

      public override void Close()
      {
         _treeNavigator.Clear();
         _folderTarget = null;

         base.Close();
      }

      protected override ILinkViewUpdate OpenLinkViewStorage()
      {
         return VelriTroStorage.CreateLinkViewUpdateFolder(_folderTarget);
      }

      /// <summary>
      /// The new folder's parent is the navigator's current location and its depth is the
      /// navigator's depth at that moment.
      /// </summary>
      private Folder CreateFolder(TreeNavigator<Guid, Folder> treeNavigator, string strName)
      {
         Folder newFolder = Folder.Create(treeNavigator.Location.ID, strName);
         newFolder.Depth = treeNavigator.Depth;
         
         return newFolder;
      }
   }
}
