namespace VelriTro.Storage.Contract.Constant
{
    public enum OnlineImageType
    {
            SiteIcon = 0,

            PageImage = 1
    }
}
