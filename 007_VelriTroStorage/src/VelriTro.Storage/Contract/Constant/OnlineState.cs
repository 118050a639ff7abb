namespace VelriTro.Storage.Contract.Constant
{
    public enum OnlineState
    {
            NotChecked = 0,

            Error = 1,

            TimeOut = 2,
            
            Missing = 3,

            Valid = 4
    }
}
