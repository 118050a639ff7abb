// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Architecture.Helper
{
    /// <summary>Fills the placeholders of a task's message template.</summary>
    public static class MessageTemplate
    {
        public const string Status = "<%Status%>";
        public const string TaskPosition = "<%TaskPosition%>";

        public static string Fill(string strTemplate, string strStatus, string strPosition)
        {
            return (strTemplate ?? string.Empty)
                .Replace(Status, strStatus ?? string.Empty, StringComparison.Ordinal)
                .Replace(TaskPosition, strPosition ?? string.Empty, StringComparison.Ordinal);
        }
    }
}
