namespace VelriTro.Storage.Contract.Constant
{
    public enum ActiveLocationState
    {
        NotChecked = 0,
        Checking = 1,
        ErrorPerminent = 2,
        ErrorInterim = 3,
        Missing = 4,
        Valid = 5
    }
}
