namespace VelriTro.Storage.Contract.Constant
{
    /// <summary>
    /// Stored by value. None, Undefined and AutoFiler are all the stored value 0.
    /// </summary>
    public enum ActiveLocationType
    {
        None = 0,

            NewsFeed = 1,

        // Synonyms used by callers (same stored value)
        Undefined = None,
        AutoFiler = None,           // column default; LocationActive defaults to None
        Feed = NewsFeed
    }
}
