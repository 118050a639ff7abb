namespace VelriTro.Storage.Contract.Constant
{
    public enum ImageOnlineState
    {
        Pending = 0,

        Downloading = 1 ,

        Missing = 2,

        Available = 3
    }
}
