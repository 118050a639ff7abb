/*
 * Stores each filer as a text file under one root folder, with the file's path as its ID and the
 * file name without extension as its name. Names become paths through MakeFullFilePath, which
 * cleans the name and appends the ".autofile" extension. Adding creates an empty file and updating
 * renames the file. Loading turns the text into an AutoFiler through AutoFiler.FromString, falling
 * back to an empty filer when the file is empty or cannot be read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.IO.Bulk;
using WelmeLio.Core.IO.Extentions;
using VelriTro.Engine.Function.AutoFile;
using VelriTro.Engine.Function.AutoFilerStore.Interface;
using VelriTro.Engine.Function.AutoFilerStore.Model;

namespace VelriTro.Engine.Function.AutoFilerStore
{
    public class AutoFileStoreFileSystem : IAutoFileStore
    {
        private string _strRootDirectory = null;
        /// <summary>
        /// Used both as the search pattern "*.autofile" when listing and as the extension added to
        /// new paths.
        /// </summary>
        private string _strExtensionFilter = "autofile";

        public AutoFileStoreFileSystem(string strRootDirectory)
        {
            _strRootDirectory = strRootDirectory;
        }

        public string RootDirectory => _strRootDirectory;

        public IEnumerable<AutoFilerEntry> FetchAutoFilerEntrys()
        {
            // An unset root gives an empty sequence instead of a listing; the listing is lazy and
            // runs only as the caller enumerates.
            if (String.IsNullOrEmpty(_strRootDirectory))
            {
                yield break;
            }

            DirectoryIterator diEnumerator = new DirectoryIterator();
            foreach(DirectoryIterator.Iteration enuIteration in diEnumerator.Execute(_strRootDirectory, DirectoryIterator.FileType.File, $"*.{_strExtensionFilter}", false))
            {
                yield return new AutoFilerEntry()
                {
                    ID = enuIteration.Name,
                    Name = Path.GetFileNameWithoutExtension(enuIteration.Name)
                };
            }
        }

        public AutoFilerEntry FetchAutoFilerEntry(string filerID)
        {
            return File.Exists(filerID) ? new AutoFilerEntry()
            {
                ID = filerID,
                Name = Path.GetFileNameWithoutExtension(filerID)
            }
            : null;
        }

        public void AddAutoFilerEntry(AutoFilerEntry autoFilerEntry)
        {
            string strFilePath = MakeFullFilePath(autoFilerEntry.Name);
            // An existing file is kept as it is, so adding a name that is already present reuses
            // that file without clearing it.
            if (!File.Exists(strFilePath))
            {
                File.WriteAllText(strFilePath, string.Empty);
            }
            autoFilerEntry.ID = strFilePath;
        }

        public AutoFilerEntry AddAutoFilerName(string name)
        {
            string strFilePath = MakeFullFilePath(name);
            if (!File.Exists(strFilePath))
            {
                File.WriteAllText(strFilePath, string.Empty);
            }
            return new AutoFilerEntry()
            {
                ID = strFilePath,
                Name = Path.GetFileNameWithoutExtension(strFilePath)
            };
        }

        public void UpdateAutoFilerEntry(AutoFilerEntry autoFilerEntry)
        {
            if (File.Exists(autoFilerEntry.ID))
            {
                string strNewFilePath = MakeFullFilePath(autoFilerEntry.Name);
                // The new path comes from the entry's current Name, so setting Name and then
                // calling this renames the file; when the ID names no existing file, nothing
                // happens.
                File.Move(autoFilerEntry.ID, strNewFilePath);
                autoFilerEntry.ID = strNewFilePath;
                autoFilerEntry.Name = Path.GetFileNameWithoutExtension(strNewFilePath);
            }
        }

        public bool RemoveAutoFilerEntry(string filerID)
        {
            if (File.Exists(filerID))
            {
                File.Delete(filerID);
                return true;
            }
            return false;
        }

        public AutoFiler LoadAutoFiler(string filerID)
        {
            if (File.Exists(filerID))
            {
                AutoFiler autoFiler = null;

                try
                {
                    string strLoad = File.ReadAllText(filerID);

                    if (!string.IsNullOrEmpty(strLoad))
                    {
                        autoFiler = AutoFiler.FromString(strLoad);
                    }
                }
                catch (Exception ex)
                {
                    AppLog.Output.WriteError("Error opening filer rules", "VelriTro Document", ex);
                }

                // An empty file and a read or parse error both end here with a new empty
                // AutoFiler; null is returned only when the file does not exist.
                if (autoFiler == null)
                {
                    autoFiler = new AutoFiler();
                }

                return autoFiler;
            }
            return null;
        }

        public void SaveAutoFiler(string filerID, AutoFiler autoFiler)
        {
            // Encoding with reset marks the filer as saved before the text is written.
            string strConvert = AutoFiler.ToString(autoFiler, true);
            File.WriteAllText(filerID, strConvert);
        }

        private string MakeFullFilePath(string strFileName)
        {
            // Root "C:\Rules" and name "Inbox" give "C:\Rules\Inbox.autofile" on Windows, after
            // the name passes through CleanFileName.
            StringBuilder sbPath = new StringBuilder(_strRootDirectory);
            sbPath.Append(Path.DirectorySeparatorChar);
            sbPath.Append(strFileName.CleanFileName(string.Empty));
            if (!string.IsNullOrEmpty(_strExtensionFilter))
            {
                sbPath.Append(".");
                sbPath.Append(_strExtensionFilter);
            }
            return sbPath.ToString();
        }
    }
}
