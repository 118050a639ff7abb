/*
 * Provides two file writers behind IWriterText. WriterText_File writes straight to the target
 * path, replacing its contents, and deletes the file when closed as unsuccessful.
 * WriterText_FileSafe writes to a numbered temporary file beside the target while holding an
 * existing target locked; on successful close it deletes the target and moves the temporary file
 * into its place, so a failed write leaves the earlier file as it was. In both, WriteASCII
 * bypasses the encoder and puts ASCII bytes straight into the underlying stream.
 */
using System;
using System.IO;
using System.Text;

using WelmeLio.Core.Extensions;
using WelmeLio.Core.Text.Extensions;

using VelriTro.Engine.ExchangeEdit.Interface;

namespace VelriTro.Engine.ExchangeEdit.Container.Writer
{
    public class WriterText_File : IWriterText
    {
        public const int BUFFER_SIZE = 64 * 1024;

        private readonly string _strFileName;
        private readonly Encoding _encText;
        private readonly LineBreak.Format _lineSeperator;

        private FileStream _streamFile;
        private StreamWriter _writerOut;

        public WriterText_File(string strFileName, Encoding encText, LineBreak.Format lineSeperator)
        {
            _strFileName = strFileName;
            _encText = encText;
            _lineSeperator = lineSeperator;
        }

        public string FileName
        {
            get { return _strFileName; }
        }

        public Encoding TextEncoding
        {
            get { return _encText; }
        }


        public TextWriter Output
        {
            get { return _writerOut; }
        }

        public virtual void OutputOpen()
        {
            if (_writerOut != null)
                return;
            _streamFile = new FileStream(_strFileName, FileMode.Create, FileAccess.Write, FileShare.None, BUFFER_SIZE, FileOptions.SequentialScan);
            // leaveOpen is true, so the FileStream must be disposed separately, as OutputClose
            // does after disposing the writer.
            _writerOut = new StreamWriter(_streamFile, _encText, BUFFER_SIZE, true);
            _writerOut.NewLine = _lineSeperator.FormatToString();
        }

        public virtual void OutputClose(bool bSucessful)
        {
            if (_writerOut != null)
            {
                _writerOut.Dispose();
                _writerOut = null;
            }

            if (_streamFile != null)
            {
                _streamFile.Dispose();
                _streamFile = null;
            }

            // On failure the partial file is removed, and any error from the delete is ignored.
            if (!bSucessful)
            {
                try
                {
                    File.Delete(_strFileName);
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Flushing first pushes the writer's buffered characters into the stream, so the raw bytes
        /// land after them. Encoding.ASCII replaces non-ASCII characters with a question mark.
        /// </summary>
        public void WriteASCII(string textOut)
        {
            if (_writerOut == null)
                return;

            _writerOut.Flush();

            byte[] textBytes = Encoding.ASCII.GetBytes(textOut);
            _streamFile.Write(textBytes, 0, textBytes.Length);
        }
    }

    public class WriterText_FileSafe : IWriterText
    {
        public const int BUFFER_SIZE = 64 * 1024;

        private readonly string _strFileName;
        private readonly Encoding _encText;
        private readonly LineBreak.Format _lineSeperator;

        private StreamWriter _writerOut;

        private FileStream _streamFile;
        private bool _originalExists;

        private string _strTempFileName;
        private FileStream _streamTemp;

        public WriterText_FileSafe(string strFileName, Encoding encText, LineBreak.Format lineSeperator)
        {
            _strFileName = strFileName;
            _encText = encText;
            _lineSeperator = lineSeperator;
        }

        public string FileName
        {
            get { return _strFileName; }
        }

        public Encoding TextEncoding
        {
            get { return _encText; }
        }

        public TextWriter Output
        {
            get { return _writerOut; }
        }

        public virtual void OutputOpen()
        {
            if (_writerOut != null)
                return;

            _strTempFileName = MakeTempFileName();

            if (File.Exists(_strFileName))
            {
                // The existing target is opened with no sharing, which keeps other processes from
                // opening it until OutputClose releases the handle. Nothing is written through
                // this handle.
                _streamFile = new FileStream(_strFileName, FileMode.Open, FileAccess.Write, FileShare.None, 1, FileOptions.SequentialScan);
                _originalExists = true;
            }

            _streamTemp = new FileStream(_strTempFileName, FileMode.Create, FileAccess.Write, FileShare.None, BUFFER_SIZE, FileOptions.SequentialScan);
            _writerOut = new StreamWriter(_streamTemp, _encText, BUFFER_SIZE, true);
            _writerOut.NewLine = _lineSeperator.FormatToString();
        }

        public virtual void OutputClose(bool bSucessful)
        {
            if (_writerOut == null)
                return;

            if (_writerOut != null)
            {
                _writerOut.Dispose();
                _writerOut = null;
            }

            if (_streamFile != null)
            {
                _streamFile.Dispose();
                _streamFile = null;
            }

            if (_streamTemp != null)
            {
                _streamTemp.Dispose();
                _streamTemp = null;
            }

            // On success the original is deleted and the temporary file is moved to the target
            // name. If either step throws, the temporary file is deleted only when there was no
            // original or the target path still exists. If the original was already deleted but
            // the move failed, the temporary file is kept as the only copy of the data. The
            // exception is then rethrown.
            try
            {
                if (bSucessful)
                {
                    if (_originalExists)
                        File.Delete(_strFileName);
                    File.Move(_strTempFileName, _strFileName);
                }
            }
            catch
            {
                if (!_originalExists || File.Exists(_strFileName))
                {
                    try
                    {
                        File.Delete(_strTempFileName);
                    }
                    catch
                    { }
                }
                throw;
            }

            // An unsuccessful close leaves the original untouched and removes the temporary file,
            // ignoring delete errors.
            if (!bSucessful)
            {
                try
                {
                    File.Delete(_strTempFileName);
                }
                catch
                { }
            }
        }

        public void WriteASCII(string textOut)
        {
            if (_writerOut == null)
                return;

            _writerOut.Flush();

            byte[] textBytes = Encoding.ASCII.GetBytes(textOut);
            _streamTemp.Write(textBytes, 0, textBytes.Length);
        }

        /// <summary>
        /// Appends a three-digit counter to the target name, for example report.csv.001, then .002
        /// if that name exists. The loop stops once the counter passes 1000, returning
        /// report.csv.1001 even if that file exists.
        /// </summary>
        private string MakeTempFileName()
        {
            string strTempFileName;
            int tryCount = 0;
            do
            {
                tryCount++;
                strTempFileName = $"{_strFileName}.{tryCount:000}";
            }
            while (File.Exists(strTempFileName) && (tryCount <= 1000));

            return strTempFileName;
        }
    }
}
