using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Exchange.Import.Target
{
   /// <summary>
   /// Base for import targets that write into storage. Its navigation methods do nothing and return
   /// false unless overridden.
   /// </summary>
   public class DataTarget
   {
      private readonly IVelriTroStorage _linkerStorage;
      private ILinkStorage _linkEditStorage;
      private ILinkViewUpdate _storageCurrent;

      public DataTarget(IVelriTroStorage linkerStorage)
      {
         _linkerStorage = linkerStorage;
      }

      internal protected IVelriTroStorage VelriTroStorage
      {
         get { return _linkerStorage; }
      }

      protected ILinkStorage EditLinkStorage
      {
         get
         {
            if (_linkEditStorage == null)
            {
               // Fetched from storage once and reused afterwards.
               _linkEditStorage = _linkerStorage.LinkEditStorage;
            }

            return _linkEditStorage;
         }
      }

      public ILinkViewUpdate LinkViewStorage
      {
         get
         {
            if (_storageCurrent == null)
            {
               // Opened lazily. Subclasses drop it with CloseLinkViewStorage when the target
               // folder changes, so the next access reopens it. In this base class it stays null
               // and is retried on every access.
               _storageCurrent = OpenLinkViewStorage();
            }

            return _storageCurrent;
         }
      }

      public LinkEdit OpenLink(ILinkIDEquate linkID)
      {
         return EditLinkStorage.OpenLink(linkID);
      }

      /// <summary>
      /// Move the locater direct to root folder and switch it to the folder provided.
      /// </summary>
      public virtual bool MoveTo(string strFolderPath)
      {
         return false;
      }

      /// <summary>
      /// Switch locater to a child folder in its current folder.
      /// </summary>
      public virtual bool Enter(string strFolderPath)
      {
         return false;
      }

      /// <summary>
      /// Switch locater to parent folder of current directory.
      /// </summary>
      public virtual bool Exit()
      {
         return false;
      }

      /// <summary>
      /// Called when the data target is no longer required.  (Typically at end of import).
      /// </summary>
      public virtual void Close()
      {
         // Only forgets the view; nothing else is released here.
         _storageCurrent = null;
      }

      protected virtual ILinkViewUpdate OpenLinkViewStorage()
      {
         return null;
      }

      protected void CloseLinkViewStorage()
      {
         _storageCurrent = null;
      }
   }
}
