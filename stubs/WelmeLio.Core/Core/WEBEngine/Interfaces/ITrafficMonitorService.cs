// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
// The callers (006 LinkCheckManager/AquisitionManager, 008 WindowMainModel) import this interface from
// WelmeLio.Core.WEB.Interface; it is kept with the web engine whose statuses it consumes.
using System;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEB.Interface
{
    /// <summary>Whether the internet is reachable, as seen by the answers of the fetches.</summary>
    public enum InternetStatus
    {
        Unknown,
        Online,
        Offline
    }

    /// <summary>Watches fetch outcomes to tell whether the internet connection works.</summary>
    public interface ITrafficMonitorService
    {
        /// <summary>The connection state last seen.</summary>
        InternetStatus Status { get; }

        /// <summary>Raised when <see cref="Status"/> changes.</summary>
        event EventHandler StatusChanged;

        /// <summary>Counts the outcome of one fetch; true when it changed <see cref="Status"/>.</summary>
        bool LogStatus(ResponseStatus responseStatus);

        /// <summary>Tests the connection now (rather than waiting for fetches) and returns the new status.</summary>
        InternetStatus CheckConnection();
    }
}
