namespace VelriTro.Storage.Contract.Constant
{
    public enum LinkContentType
    {
        Page = 0,

            /* Item was Downloaded from the active location  */
        ActiveLocation = 1
    }
}
