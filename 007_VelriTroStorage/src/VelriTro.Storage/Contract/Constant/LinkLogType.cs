namespace VelriTro.Storage.Contract.Constant
{
    public enum LinkLogType
    {
        /* Item is stored locally and the set date has passed */
        LifeTime = 0,

            /* Item was automatically downloaded from the active location  */
        Automatic = 1,

            /* Item was downloaded via a user click */
        User_Click = 1000
    }
}
