namespace VelriTro.Storage.Contract.Constant
{
    /// <summary>
    /// Only two stored values exist. None, Pending and Transient are all 0.
    /// </summary>
    public enum LinkContentState
    {
        /* N/A -- Content wasnt checked against availble cache */
        Transient = 0,

        /* Item was stored in the publish/feed history */
        Stored = 1,

        // Synonyms used by callers (same stored value)
        None = Transient,
        Pending = Transient
    }
}
