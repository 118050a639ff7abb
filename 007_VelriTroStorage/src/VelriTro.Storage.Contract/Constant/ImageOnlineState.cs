/*
 * Four stored image download states, 0 to 3, plus synonyms. A synonym shares its target's value,
 * so Downloaded and Available cannot be told apart once stored.
 */
namespace VelriTro.Storage.Contract.Constant
{
    public enum ImageOnlineState
    {
        Pending = 0,

        Downloading = 1 ,

        Missing = 2,

        Available = 3,

        // Synonyms used by callers (same stored value)
        None = Pending,             // reset value (ImageStatus=0)
        NotDownloaded = Pending,
        Unchecked = Pending,
        InProgress = Downloading,
        Loading = Downloading,
        FileLossing = Missing,
        Downloaded = Available,
        Image = Available,
        Successful = Available,
        Live = Available,
        Online = Available
    }
}
