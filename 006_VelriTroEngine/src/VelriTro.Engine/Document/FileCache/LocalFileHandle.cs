using System;
using System.Collections.Generic;
using System.IO;

namespace VelriTro.Engine.Document.FileCache
{
    /// <summary>
    /// A locally cached working copy of a document file: a handle file (".handle", holding the original
    /// file's path) beside its cached copy (".cache") in the user's file cache folder. Handles left behind
    /// by a session that did not close its documents are offered for recovery.
    /// </summary>
    public class LocalFileHandle
    {
        /// <summary>
        /// A handle and its cached copy share one file name and differ only in extension.
        /// </summary>
        private const string HANDLE_EXTENSION = ".handle";
        private const string CACHE_EXTENSION = ".cache";

        private readonly string _handleFile;
        private readonly string _originalFile;

        private LocalFileHandle(string handleFile, string originalFile)
        {
            _handleFile = handleFile;
            _originalFile = originalFile;
        }

        /// <summary>Folder holding the handles and cached copies.</summary>
        public static string CacheFolder
        {
            get
            {
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "VelriTro", "FileCache");
            }
        }

        /// <summary>Path of the original document file.</summary>
        public string FileName
        {
            get { return _originalFile; }
        }

        /// <summary>Name of the original document file, without its folder.</summary>
        public string Name
        {
            get { return Path.GetFileName(_originalFile); }
        }

        /// <summary>Path of the cached copy.</summary>
        public string CacheFileName
        {
            // The extension is swapped on the handle path, e.g. "abc.handle" becomes "abc.cache".
            get { return Path.ChangeExtension(_handleFile, CACHE_EXTENSION); }
        }

        /// <summary>When the cached copy was last written (null when there is none).</summary>
        public DateTime? CacheModified
        {
            get
            {
                string cacheFile = CacheFileName;
                return File.Exists(cacheFile) ? File.GetLastWriteTime(cacheFile) : (DateTime?)null;
            }
        }

        /// <summary>True when the cached copy exists and holds an SQLite document.</summary>
        public bool CacheFileGood
        {
            get
            {
                try
                {
                    string cacheFile = CacheFileName;
                    if (!File.Exists(cacheFile))
                    {
                        return false;
                    }

                    // The SQLite file header is the 16 ASCII bytes "SQLite format 3" followed by a
                    // NUL.
                    byte[] header = new byte[16];
                    // FileShare.ReadWrite lets the check run while another process still has the
                    // file open for writing.
                    using (FileStream stream = new FileStream(cacheFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // A file shorter than the header cannot be an SQLite document.
                        if (stream.Read(header, 0, header.Length) != header.Length)
                        {
                            return false;
                        }
                    }

                    return System.Text.Encoding.ASCII.GetString(header) == "SQLite format 3\0";
                }
                catch (IOException)
                {
                    return false;
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Handles found in the cache folder whose original file is not open now (isFileOpen tells).
        /// </summary>
        public static List<LocalFileHandle> FetchExisting(Func<string, bool> isFileOpen)
        {
            List<LocalFileHandle> handles = new List<LocalFileHandle>();

            string folder = CacheFolder;
            if (!Directory.Exists(folder))
            {
                return handles;
            }

            // Only *.handle files directly in the folder are read; subfolders are not searched.
            foreach (string handleFile in Directory.GetFiles(folder, "*" + HANDLE_EXTENSION))
            {
                string originalFile;
                try
                {
                    // The handle file holds nothing but the original path; surrounding whitespace
                    // and newlines are trimmed.
                    originalFile = File.ReadAllText(handleFile).Trim();
                }
                catch (IOException)
                {
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }

                // An unreadable or empty handle is skipped and left on disk.
                if (string.IsNullOrEmpty(originalFile))
                {
                    continue;
                }

                // With a null isFileOpen, every readable handle is returned.
                if (isFileOpen != null && isFileOpen(originalFile))
                {
                    continue;
                }

                handles.Add(new LocalFileHandle(handleFile, originalFile));
            }

            return handles;
        }

        /// <summary>Copies the cached copy back over the original file (keeping the original as ".bak").</summary>
        public void RestoreCachedCopy()
        {
            if (!CacheFileGood)
            {
                throw new InvalidOperationException("The cached copy of '" + _originalFile + "' cannot be restored.");
            }

            string folder = Path.GetDirectoryName(_originalFile);
            if (!string.IsNullOrEmpty(folder))
            {
                // Recreates the original's folder in case it was removed since the copy was made.
                Directory.CreateDirectory(folder);
            }

            if (File.Exists(_originalFile))
            {
                // Any earlier ".bak" is overwritten, e.g. "doc.db" is saved as "doc.db.bak".
                File.Copy(_originalFile, _originalFile + ".bak", true);
            }

            // The cached copy and its handle stay in place; only ClearHandles removes them.
            File.Copy(CacheFileName, _originalFile, true);
        }

        /// <summary>Removes the handles and their cached copies.</summary>
        public static void ClearHandles(IEnumerable<LocalFileHandle> handles)
        {
            if (handles == null)
            {
                return;
            }

            foreach (LocalFileHandle handle in handles)
            {
                handle.Clear();
            }
        }

        private void Clear()
        {
            TryDelete(CacheFileName);
            TryDelete(_handleFile);
        }

        /// <summary>
        /// Failures are swallowed so that one locked file does not stop the other deletions.
        /// </summary>
        private static void TryDelete(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        public override string ToString()
        {
            return _originalFile;
        }
    }
}
