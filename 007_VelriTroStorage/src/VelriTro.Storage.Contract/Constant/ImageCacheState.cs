namespace VelriTro.Storage.Contract.Constant
{
    /// <summary>
    /// Values are not in step order: DownloadPending (download not started) is 3 but Loading is 2,
    /// so compare states only for equality.
    /// </summary>
    public enum ImageCacheState
    {
            New = 0,

            Check = 1,

            Loading = 2,
            
            DownloadPending = 3,

            Available = 4,

            NotAvailable = 5,

            DownloadRejected = 6,   // image reported missing online (ImageOnlineState.Missing)

            // Synonyms used by callers (same value)
            CacheIdle = New,
            AssessedAsAvailable = DownloadPending,  // image should be fetched, download not started
            DownloadingImage = Loading,
            GotImage = Available,
            Cached = Available,
            NoImageAvaliable = NotAvailable,
            Failed = NotAvailable,
    }
}
