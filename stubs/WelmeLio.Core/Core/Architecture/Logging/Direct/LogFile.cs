// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.IO;
using System.Text;

namespace WelmeLio.Core.Architecture.Logging.Direct
{
    /// <summary>An application log file in the given folder, opened on the first line written.</summary>
    public class LogFile
    {
        private readonly string _strPath;
        private readonly object _lock = new object();
        private StreamWriter _writer;

        public LogFile(string strFolder)
        {
            _strPath = Path.Combine(strFolder, "Application.log");
        }

        public void WriteLine(string strLine)
        {
            lock (_lock)
            {
                if (_writer == null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_strPath));
                    _writer = new StreamWriter(_strPath, true, Encoding.UTF8) { AutoFlush = true };
                }

                _writer.WriteLine(strLine);
            }
        }

        public void Close()
        {
            lock (_lock)
            {
                _writer?.Dispose();
                _writer = null;
            }
        }
    }
}
