// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.IO.Bulk
{
    /// <summary>Walks a folder for files or folders matching a pattern, skipping folders it may not read.</summary>
    public class DirectoryIterator
    {
        public enum FileType
        {
            File,
            Directory
        }

        public class Iteration
        {
            internal Iteration(string strName)
            {
                Name = strName;
            }

            /// <summary>The full path of the file or folder found.</summary>
            public string Name { get; }
        }

        public IEnumerable<Iteration> Execute(string strDirectory, FileType fileType, string strPattern, bool bRecursive)
        {
            EnumerationOptions options = new EnumerationOptions { IgnoreInaccessible = true, RecurseSubdirectories = bRecursive };

            IEnumerable<string> paths = fileType == FileType.File
                ? Directory.EnumerateFiles(strDirectory, strPattern, options)
                : Directory.EnumerateDirectories(strDirectory, strPattern, options);

            foreach (string strPath in paths)
            {
                yield return new Iteration(strPath);
            }
        }
    }

    /// <summary>The same walk, for long paths.</summary>
    public class DirectoryIteratorLong : DirectoryIterator
    {
    }
}
