namespace VelriTro.Storage.Contract.Constant
{
    /// <summary>
    /// Stored by value. Tag, Reference, Path and LinkData add no new kinds.
    /// </summary>
    public enum OnlineMetaType
    {
            Fact = 0,

            Link = 1,

            Embedded = 2,

            // Synonyms used by callers (same stored value)
            Tag = Fact,
            Reference = Link,
            Path = Link,            // URL-valued meta excluded from "www"/"https" searches
            LinkData = Embedded     // embedded image link data
    }
}
