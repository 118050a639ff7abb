// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.Architecture.Logging.Components;

namespace WelmeLio.Core.Architecture.Logging.Extentions
{
    public static class LogOutputExtensions
    {
        public static void WriteError(this LogOutput output, string strMessage, string strCategory, Exception exception)
        {
            output.Write(MessageType.Error, strMessage, strCategory, exception);
        }

        public static void WriteError(this LogOutput output, string strMessage, string strCategory)
        {
            output.Write(MessageType.Error, strMessage, strCategory, null);
        }

        public static void WriteWarning(this LogOutput output, string strMessage, string strCategory)
        {
            output.Write(MessageType.Warning, strMessage, strCategory, null);
        }

        public static void WriteInformation(this LogOutput output, string strMessage, string strCategory)
        {
            output.Write(MessageType.Information, strMessage, strCategory, null);
        }
    }
}
