namespace VelriTro.Storage.Contract.Constant
{
    public enum ActiveLocationType
    {
        None = 0,

            NewsFeed = 1
    }
}
