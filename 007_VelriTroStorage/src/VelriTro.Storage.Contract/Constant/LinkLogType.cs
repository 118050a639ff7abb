namespace VelriTro.Storage.Contract.Constant
{
    /// <summary>
    /// Values are not contiguous: User_Click is 1000 while the others run 0 to 5. Processing and
    /// ProcessDetails store the same values as Created and Updated.
    /// </summary>
    public enum LinkLogType
    {
        /* Item is stored locally and the set date has passed */
        LifeTime = 0,

            /* Item was automatically downloaded from the active location  */
        Automatic = 1,

            /* Item was downloaded via a user click */
        User_Click = 1000,

        /* Link was created (import, feed, move/copy, online check) */
        Create = 2,

        /* Link was updated */
        Update = 3,

        /* Link was deleted */
        Removed = 4,

        /* Change made through the application (tags, notes, rating, cleared data) */
        System = 5,

        // Synonyms used by callers (same stored value)
        Created = Create,
        Processing = Create,        // "Created from Online check"
        Updated = Update,
        Computed = Update,          // "Update from '<source>'" on import
        IsUpdated = Update,
        ProcessDetails = Update,    // "Updated from Online check"
        Information = System,       // default entry type of a PageLog row
        LinkClicked = User_Click
    }
}
