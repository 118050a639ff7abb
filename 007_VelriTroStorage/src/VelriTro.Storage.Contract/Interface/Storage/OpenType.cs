namespace VelriTro.Storage.Contract.Interface.Storage
{
    /// <summary>
    /// Values up to Deleted (10) are implicit, and Folder is fixed at 11. A name inserted before
    /// Deleted would shift the values after it and make Deleted collide with Folder.
    /// </summary>
    public enum OpenType
    {
        All,
        New,
        Page_with_Feed,
        Expired,
        Redirected,
        Missing,
        Errored,
        Multiple_Folders,
        No_Folders,
        No_Tags,
        Deleted,

        // Views without an equivalent above
        Folder = 11,
        FolderAll = 12,
        FolderBase = 13,
        FolderCollapse = 14,
        Search = 15,
        Notes = 16,
        Bookmarks = 17,

        // Synonyms used by callers (same value)
        Local = All,                // default view when none is selected
        Public = All,               // export of the whole document
        ReadOnly = All,             // auto-filing of all links
        FolderDeep = All,           // filter applied to all links
        Expunged = All,             // only the All view deletes links permanently (LinkViewUpdateOpen)
        NewItems = New,
        RecentVisits = New,         // links created within LinkEdit.RecentWindow
        Unorganised = New,
        History = New,
        RSSAggregators = Page_with_Feed,
        JumpList = Page_with_Feed,
        RSS = Page_with_Feed,
        NotChecked = Expired,       // "link-time" icon
        LinkInPage = Redirected,
        Named = Missing,            // PageOnline.OnlineStatus = Missing
        Broken = Missing,
        ImportError = Errored,      // Page path differs from PageOnline path
        Old = Errored,
        MultiFolder = Multiple_Folders,
        Queue = Multiple_Folders,
        Unfiled = No_Folders,
        Collection = No_Folders,
        NoTags = No_Tags,
        TaggedWith = No_Tags,
        Misfits = Deleted           // links without folders and tags (recycle bin)
    }
}
