namespace VelriTro.Storage.Contract.Constant
{
    /// <summary>
    /// Stored as its integer value. Synonyms share values, so a switch may name only one per value,
    /// and ToString may return any name for that value.
    /// </summary>
    public enum ActiveLocationState
    {
        NotChecked = 0,
        Checking = 1,
        ErrorPerminent = 2,
        ErrorInterim = 3,
        Missing = 4,
        Valid = 5,

        // Synonyms used by callers (same stored value)
        Unknown = NotChecked,
        NoState = NotChecked,
        Normal = NotChecked,        // default of a new LocationActive row
        Off = NotChecked,           // check lock cleared, location to be checked again
        Error = ErrorPerminent,
        Warning = ErrorInterim,
        TimedOut = ErrorInterim,
        Broken = Missing,
        Resolved = Missing,         // ResponseStatus.ProtocolError (pages get OnlineState.Missing)
        Online = Valid,
        Live = Valid
    }
}
