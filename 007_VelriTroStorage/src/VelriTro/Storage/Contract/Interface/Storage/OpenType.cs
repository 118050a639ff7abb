namespace VelriTro.Storage.Contract.Interface.Storage
{
    public enum OpenType
    {
        All,
        New,
        Page_with_Feed,
        Expired,
        Redirected,
        Missing,
        Errored,
        Multiple_Folders,
        No_Folders,
        No_Tags,
        Deleted
    }
}
