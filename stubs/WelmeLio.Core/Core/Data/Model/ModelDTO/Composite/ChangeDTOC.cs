// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Data.Model.ModelDTO.Composite
{
    /// <summary>The newest change and deletion dates of a set of rows (columns LastModified, LastDeleted).</summary>
    public class ChangeDTOC
    {
        public DateTime? LastModified { get; set; }

        public DateTime? LastDeleted { get; set; }
    }
}
