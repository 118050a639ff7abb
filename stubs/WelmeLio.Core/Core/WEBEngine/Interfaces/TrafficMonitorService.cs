// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Net.NetworkInformation;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEB.Interface
{
    /// <summary>
    /// The program's traffic monitor: a fetch that got an answer means online; one that could not connect
    /// means offline only when the network itself is down. Registered as a service by the program that starts.
    /// </summary>
    public class TrafficMonitorService : ITrafficMonitorService
    {
        private InternetStatus _status = InternetStatus.Unknown;

        public InternetStatus Status => _status;

        public event EventHandler StatusChanged;

        public bool LogStatus(ResponseStatus responseStatus)
        {
            switch (responseStatus)
            {
                case ResponseStatus.ConnectionFailure:
                    return SetStatus(NetworkInterface.GetIsNetworkAvailable() ? InternetStatus.Online : InternetStatus.Offline);
                case ResponseStatus.ClientTimedOut:
                    return false;
                default:
                    return SetStatus(InternetStatus.Online);
            }
        }

        public InternetStatus CheckConnection()
        {
            SetStatus(NetworkInterface.GetIsNetworkAvailable() ? InternetStatus.Online : InternetStatus.Offline);
            return _status;
        }

        private bool SetStatus(InternetStatus status)
        {
            if (_status == status)
            {
                return false;
            }

            _status = status;
            StatusChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}
