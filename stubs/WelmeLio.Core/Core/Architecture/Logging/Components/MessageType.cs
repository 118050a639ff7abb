// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Architecture.Logging.Components
{
    [Flags]
    public enum MessageType
    {
        Debug = 1,
        Information = 2,
        Warning = 4,
        Error = 8,
        AllNonDebug = Information | Warning | Error
    }

    /// <summary>What a sink adds to each message: Basic adds the time and the kind.</summary>
    public enum AdditionalInfo
    {
        None = 0,
        Basic = 1
    }
}
