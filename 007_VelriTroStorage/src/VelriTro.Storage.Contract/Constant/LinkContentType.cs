namespace VelriTro.Storage.Contract.Constant
{
    /// <summary>
    /// Page (0) is the column default, so a row whose type was never set reads back as Page.
    /// </summary>
    public enum LinkContentType
    {
        Page = 0,

            /* Item was Downloaded from the active location  */
        ActiveLocation = 1,

        // Synonyms used by callers (same stored value)
        None = Page,
        ContentMessage = Page,      // column default
        PreferRender = Page,        // content of the checked page
        Online = Page,
        LocalizedContent = Page,
        HTML = ActiveLocation       // content of a feed item
    }
}
