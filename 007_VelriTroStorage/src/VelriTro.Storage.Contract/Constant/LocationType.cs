namespace VelriTro.Storage.Contract.Constant
{
    /// <summary>
    /// Stored by value. The plural names are synonyms, not separate location types.
    /// </summary>
    public enum LocationType
    {
        Folder = 0,

        Tag = 1,

        Group = 2,

        Open = 3,

        // Synonyms used by callers (same stored value)
        Folders = Folder,
        Tags = Tag,
        Groups = Group,
        LocationGroup = Group,
        Views = Open,
    }
}
