// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Data.Model.Interfaces.Lifetime
{
    /// <summary>A stored row that records when it was created and last changed.</summary>
    public interface ITrackItem
    {
        DateTime DateCreated { get; set; }

        DateTime? DateModified { get; set; }
    }

    /// <summary>A tracked row that also records when it was deleted.</summary>
    public interface ITrackDeleteItem : ITrackItem
    {
        DateTime? DateDeleted { get; set; }
    }
}
