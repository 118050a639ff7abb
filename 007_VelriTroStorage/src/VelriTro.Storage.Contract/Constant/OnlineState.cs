namespace VelriTro.Storage.Contract.Constant
{
    /// <summary>
    /// Some synonyms do not match their names. NoAccess, RequestTimedOut and Incomplete are
    /// NotChecked (0), Untested is TimeOut and Invalid is Valid, so test by value.
    /// </summary>
    public enum OnlineState
    {
            NotChecked = 0,

            Error = 1,

            TimeOut = 2,
            
            Missing = 3,

            Valid = 4,

            HtmlRedirect = 5,

            HttpRedirect = 6,

            // Synonyms used by callers (same stored value)
            None = NotChecked,
            Unknown = NotChecked,
            Not_Checked_Yet = NotChecked,
            NoAccess = NotChecked,          // default of a new PageOnline/SiteOnline row
            RequestTimedOut = NotChecked,   // "unchecked links" queries (LinkIDStorage)
            Incomplete = NotChecked,        // page not parsed yet (same role as Unknown in ResultPageImage)

            Offline = Error,
            Outdated = Error,

            Untested = TimeOut,

            DeadLink = Missing,
            UnavailableInternet = Missing,
            Named = Missing,                // the "missing" view (LinkViewFetchOpen)

            Online = Valid,
            Success = Valid,
            Detected = Valid,
            Active = Valid,
            Available = Valid,
            Ok = Valid,
            GoodLink = Valid,
            Invalid = Valid                 // used with "<>" to include invalid links (LinkIDStorage)
    }
}
