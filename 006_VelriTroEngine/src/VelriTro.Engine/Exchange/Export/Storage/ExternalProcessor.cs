/*
 * Output sinks for text exports: a LinkStorageText hands out a TextWriter through Output and is
 * finished with Close. The file sink opens its file only on first use of Output and writes UTF-8;
 * the string sink collects text in memory and exposes it through Result only after Close. Using
 * Output again after Close starts over: the file is recreated, or a new empty buffer begins.
 */
using System.IO;

namespace VelriTro.Engine.Exchange.Export.Storage
{
    public class LinkStorage
    {
        public LinkStorage()
        {
        }
    }

    public abstract class LinkStorageText : LinkStorage
    {
        protected internal abstract TextWriter Output { get; }

        protected internal virtual void Close()
        {
        }
    }

    public class LinkStorageTextFile : LinkStorageText
    {
        private readonly string _strFileName;
        private Stream _stmFile;
        private TextWriter _trOutput;

        public LinkStorageTextFile(string strFileName)
        {
            _strFileName = strFileName;
        }

        protected internal override TextWriter Output
        {
            get
            {
                if (_trOutput == null)
                {
                    // FileMode.Create truncates an existing file; FileShare.Read lets others read
                    // it while it is being written.
                    _stmFile = new FileStream(_strFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                    _trOutput = new StreamWriter(_stmFile, System.Text.Encoding.UTF8);
                }

                return _trOutput;
            }
        }

        protected internal override void Close()
        {
            if (_trOutput != null)
            {
                // The writer is closed before the stream so its buffered text reaches the stream
                // first.
                _trOutput.Close();
                _trOutput = null;
            }

            if (_stmFile != null)
            {
                _stmFile.Close();
                _stmFile = null;
            }
        }
    }

    public class LinkStorageTextString : LinkStorageText
    {
        private string _strData = string.Empty;
        private StringWriter _swOutput;

        /// <summary>
        /// Stays empty until Close copies the collected text here.
        /// </summary>
        public string Result
        {
            get { return _strData; }
        }

        protected internal override TextWriter Output
        {
            get
            {
                if (_swOutput == null)
                {
                    _swOutput = new StringWriter();
                }

                return _swOutput;
            }
        }

        protected internal override void Close()
        {
            if (_swOutput != null)
            {
                // The text is copied out before the writer is closed and dropped.
                _swOutput.Flush();

                _strData = _swOutput.ToString();

                _swOutput.Close();
                _swOutput = null;
            }
        }
    }
}
