// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Direct;

namespace WelmeLio.Core.Architecture.Logging.LogSinks
{
    public interface ILogSink : IDisposable
    {
        void Write(MessageType messageType, string strMessage, string strCategory, Exception exception);
    }

    /// <summary>Writes the messages of the kinds it accepts to a log file.</summary>
    public class LogFileSink : ILogSink
    {
        private readonly MessageType _accepted;
        private readonly AdditionalInfo _additionalInfo;
        private readonly LogFile _logFile;

        public LogFileSink(MessageType accepted, AdditionalInfo additionalInfo, LogFile logFile)
        {
            _accepted = accepted;
            _additionalInfo = additionalInfo;
            _logFile = logFile;
        }

        public void Write(MessageType messageType, string strMessage, string strCategory, Exception exception)
        {
            if ((_accepted & messageType) == 0)
            {
                return;
            }

            string strLine = string.IsNullOrEmpty(strCategory) ? strMessage : strCategory + ": " + strMessage;
            if (_additionalInfo == AdditionalInfo.Basic)
            {
                strLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + messageType + " " + strLine;
            }

            if (exception != null)
            {
                strLine += Environment.NewLine + exception;
            }

            _logFile.WriteLine(strLine);
        }

        public void Dispose()
        {
        }
    }
}
