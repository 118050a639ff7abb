// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Components;

namespace WelmeLio.Core.Diagnostics.Logging
{
    /// <summary>Debug-level tracing into the application log (kept only by sinks that accept Debug).</summary>
    public static class DebugLog
    {
        public static void Write(string strMessage, string strCategory)
        {
            AppLog.Output.Write(MessageType.Debug, strMessage, strCategory, null);
        }
    }
}
