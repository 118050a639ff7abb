// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Data.Model.Common
{
    /// <summary>What a delta read returned.</summary>
    public enum DeltaChange
    {
        NotSet,
        None,
        All,
        Delta,
        Complete,
        // No view to read: the list is emptied (CenterLinkListModel)
        Reset = NotSet,
        NoChange = None,
        Append = All,
        Reload = All,
        New = All,
        LastMoment = All,
        Update = Delta,
        Incremental = Delta,
        DeltaChange = Delta
    }
}
