/*
 * Data target whose link view update storage is made once, at construction, from the storage's
 * construct view. LinkViewStorage hands out that instance until Close drops it.
 */
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Interface.Storage;

namespace VelriTro.Engine.Exchange.Import.Target
{
   public class DataTargetConstruct : DataTarget
   {
      private ILinkViewUpdate _linkViewStorage;

      public DataTargetConstruct(IVelriTroStorage docCurrent)
         : base(docCurrent)
      {
         _linkViewStorage = VelriTroStorage.CreateLinkViewUpdateConstruct();
      }

      public override void Close()
      {
         _linkViewStorage = null;
         base.Close();
      }

      protected override ILinkViewUpdate OpenLinkViewStorage()
      {
         return _linkViewStorage;
      }
   }
}
