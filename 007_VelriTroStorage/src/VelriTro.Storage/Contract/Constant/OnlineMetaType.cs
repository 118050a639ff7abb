namespace VelriTro.Storage.Contract.Constant
{
    public enum OnlineMetaType
    {
            Fact = 0,

            Link = 1,

            Embedded = 2
    }
}
