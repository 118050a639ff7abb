// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.LogSinks;

namespace WelmeLio.Core.Architecture.Logging
{
    /// <summary>The application log: messages go to every sink registered in Output.Sinks.</summary>
    public static class AppLog
    {
        public static LogOutput Output { get; } = new LogOutput();

        public static void Close()
        {
            Output.Sinks.Clear(true);
        }
    }

    public class LogOutput
    {
        public LogSinkCollection Sinks { get; } = new LogSinkCollection();

        public void Write(MessageType messageType, string strMessage, string strCategory, Exception exception)
        {
            foreach (ILogSink sink in Sinks.ToArray())
            {
                sink.Write(messageType, strMessage, strCategory, exception);
            }
        }

        public void WriteError(string strMessage, Exception exception)
        {
            Write(MessageType.Error, strMessage, null, exception);
        }
    }

    public class LogSinkCollection
    {
        private readonly List<ILogSink> _sinks = new List<ILogSink>();

        public void Add(ILogSink sink)
        {
            lock (_sinks)
            {
                _sinks.Add(sink);
            }
        }

        /// <summary>Removes every sink, closing them when dispose is set.</summary>
        public void Clear(bool dispose)
        {
            foreach (ILogSink sink in ToArray())
            {
                if (dispose)
                {
                    sink.Dispose();
                }
            }

            lock (_sinks)
            {
                _sinks.Clear();
            }
        }

        internal ILogSink[] ToArray()
        {
            lock (_sinks)
            {
                return _sinks.ToArray();
            }
        }
    }
}
