/*
 * Builds multi-line, human-readable summaries of the delta-link fetch parameters and results for
 * logging. Each summary starts with a header line naming the type and followed by a colon. Each
 * line after it is a label, a tab and a value, and a "-" marks a value that is absent.
 */
using System.Text;
using VelriTro.Engine.Actions.ReadDelta;

namespace VelriTro.Engine.Actions.Helper
{
    public static class MessageLoggingHelper
    {
        /// <summary>
        /// Only Filter is checked for null here, so Selection and ChangeMonitor must be set before
        /// calling; otherwise reading their members or calling ToString on them throws.
        /// </summary>
        internal static string ToDebugString(this FetchDeltaLinksParams fetchDeltaParams)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append("FetchDeltaLinksParams");
            stringBuilder.AppendLine(":");
            stringBuilder.Append("Selection:\t");
            stringBuilder.AppendLine(fetchDeltaParams.Selection.DisplayName);
            stringBuilder.Append("Filter:\t");
            // A missing filter means unfiltered and prints as "Filter:\t-" rather than failing.
            if (fetchDeltaParams.Filter == null)
            {
                stringBuilder.AppendLine("-");
            }
            else
            {
                stringBuilder.AppendLine(fetchDeltaParams.Filter.DisplayName);
            }
            stringBuilder.Append("Monitor:\t");
            // Shows the DeltaMonitor through its own ToString, so the detail of this line depends
            // on that type.
            stringBuilder.AppendLine(fetchDeltaParams.ChangeMonitor.ToString());
            stringBuilder.Append("Sync:\t");
            stringBuilder.AppendLine(fetchDeltaParams.SyncItems.ToString());

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reports only the sizes of the update list and sync set, not their contents, so the log
        /// stays short even for large fetches. For example, three updated links and no sync set
        /// print "Update:\t3" and "Sync:\t-".
        /// </summary>
        public static string ToDebugString(this FetchDeltaLinksResult fetchDeltaResult)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append("FetchDeltaLinksResult");
            stringBuilder.AppendLine(":");
            stringBuilder.Append("Update:\t");

            if (fetchDeltaResult.LinksUpdate == null)
            {
                stringBuilder.AppendLine("-");
            }
            else
            {
                stringBuilder.AppendLine(fetchDeltaResult.LinksUpdate.Count.ToString());
            }

            stringBuilder.Append("Sync:\t");

            // LinkSync is null whenever sync IDs were not requested or no full fetch ran, so null
            // is an expected case, not an error.
            if (fetchDeltaResult.LinkSync == null)
            {
                stringBuilder.AppendLine("-");
            }
            else
            {
                stringBuilder.AppendLine(fetchDeltaResult.LinkSync.Count.ToString());
            }

            stringBuilder.Append("Monitor:\t");
            stringBuilder.AppendLine(fetchDeltaResult.ChangeMonitor.ToString());
            stringBuilder.Append("Change:\t");
            stringBuilder.AppendLine(fetchDeltaResult.Change.ToString());

            return stringBuilder.ToString();
        }
    }
}
