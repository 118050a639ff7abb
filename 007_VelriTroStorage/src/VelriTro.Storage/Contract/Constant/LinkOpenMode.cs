namespace VelriTro.Storage.Contract.Constant
{
    public enum LinkOpenMode
    {
        Normal = 0,

        NewWindow = 1,

        Private = 2
    }
}
