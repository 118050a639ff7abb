// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Extensions
{
    /// <summary>Classification of <see cref="ResponseStatus"/> values.</summary>
    public static class ResponseStatusExtensions
    {
        /// <summary>True when the status says the network path to the host does not work (not that one page failed).</summary>
        public static bool IsConnectionLoss(this ResponseStatus status)
        {
            return status == ResponseStatus.ConnectionFailure || status == ResponseStatus.ClientTimedOut;
        }

        /// <summary>True when a server answered (whatever it answered), proving the connection works.</summary>
        public static bool IsServerAnswer(this ResponseStatus status)
        {
            switch (status)
            {
                case ResponseStatus.Success:
                case ResponseStatus.Redirect:
                case ResponseStatus.ClientFail:
                case ResponseStatus.ClientError:
                case ResponseStatus.ProtocolError:
                    return true;
                default:
                    return false;
            }
        }
    }
}
