/*
 * Data target whose link view update storage is made once, at construction, for the given tags.
 * LinkViewStorage returns that same instance until Close clears it.
 */
using System.Collections.Generic;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Exchange.Import.Target
{
   public class DataTargetTags : DataTarget
   {
      private ILinkViewUpdate _linkViewStorage;

      public DataTargetTags(IVelriTroStorage docCurrent, IEnumerable<Tag> enumTags)
         : base(docCurrent)
      {
         _linkViewStorage = VelriTroStorage.CreateLinkViewUpdateTags(enumTags);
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
