namespace VelriTro.Storage.Contract.Constant
{
    /// <summary>
    /// Normal (0) and all of its synonyms are the same stored mode.
    /// </summary>
    public enum LinkOpenMode
    {
        Normal = 0,

        NewWindow = 1,

        Private = 2,

        // Synonyms used by callers (same stored value)
        Default = Normal,
        DefaultApp = Normal,
        Undefined = Normal,
        AccordingTo = Normal
    }
}
