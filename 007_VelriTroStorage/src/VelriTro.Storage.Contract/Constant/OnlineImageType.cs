namespace VelriTro.Storage.Contract.Constant
{
    /// <summary>
    /// A favicon stored without a type reads back as SiteIcon, the value 0.
    /// </summary>
    public enum OnlineImageType
    {
            SiteIcon = 0,

            PageImage = 1,

            // Synonyms used by callers (same stored value)
            None = SiteIcon,        // favicons are stored without setting a type
            Icon = SiteIcon,
            Image = PageImage,
            Preview = PageImage,
            Content = PageImage,
            eWide = PageImage
    }
}
