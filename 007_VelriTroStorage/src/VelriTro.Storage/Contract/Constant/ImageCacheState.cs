namespace VelriTro.Storage.Contract.Constant
{
    public enum ImageCacheState
    {
            New = 0,

            Check = 1,

            Loading = 2,
            
            DownloadPending = 3,

            Available = 4,

            NotAvailable = 5,
    }
}
