// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Helper
{
    /// <summary>Null-tolerant access to the traffic monitor (no monitor means the connection is taken to work).</summary>
    public static class TrafficMonitorHelper
    {
        /// <summary>True unless the monitor says the internet is offline; with <paramref name="bRecheck"/>, an offline monitor tests the connection again first.</summary>
        public static bool HaveConnection(ITrafficMonitorService trafficMonitor, bool bRecheck = false)
        {
            if (trafficMonitor == null)
            {
                return true;
            }

            if (trafficMonitor.Status != InternetStatus.Offline)
            {
                return true;
            }

            return bRecheck && trafficMonitor.CheckConnection() != InternetStatus.Offline;
        }

        /// <summary>Reports a fetch outcome to the monitor; true when the connection state changed.</summary>
        public static bool LogStatus(ITrafficMonitorService trafficMonitor, ResponseStatus responseStatus)
        {
            return trafficMonitor != null && trafficMonitor.LogStatus(responseStatus);
        }
    }
}
