namespace VelriTro.Storage.Contract.Constant
{
    public enum LocationType
    {
        Folder = 0,

        Tag = 1,

        Group = 2,

        Open = 3,
    }
}
