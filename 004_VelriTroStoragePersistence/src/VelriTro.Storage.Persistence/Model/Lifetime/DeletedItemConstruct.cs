/*
 * Shape for a row whose lifetime is tracked: a key of any type, a creation time, and optional
 * modified and deleted times.
 */
using System;
using System.ComponentModel.DataAnnotations;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;

namespace VelriTro.Storage.Persistence.Model.Lifetime
{
    public class DeletedItemConstruct<TKey> :  ITrackDeleteItem
    {
        [Key]
        public TKey ID { get; set; }


        public DateTime DateCreated { get; set; }

        public DateTime? DateModified { get; set; }

        public DateTime? DateDeleted { get; set; }

    }
}
