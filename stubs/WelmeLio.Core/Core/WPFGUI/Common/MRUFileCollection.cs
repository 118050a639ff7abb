// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;

namespace WelmeLio.Core.WPFGUI.Common
{
    /// <summary>A recently used file.</summary>
    public class MRUEntry
    {
        public MRUEntry(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        /// <summary>The file's name without folder and extension.</summary>
        public string DisplayName => Path.GetFileNameWithoutExtension(FileName);
    }

    /// <summary>The recently used files, newest first, kept in the user settings (saved on each change).</summary>
    public class MRUFileCollection : ObservableCollection<MRUEntry>
    {
        private const string SETTING_PATH = "Application/RecentFiles";
        private const int MAXIMUM_ENTRIES = 10;

        private readonly IAppFacilitiesService _appFacilities;
        private bool _holdSave;

        public MRUFileCollection()
        {
            _appFacilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

            string strStored = _appFacilities.UserSettings.GetValue(SETTING_PATH, string.Empty);
            foreach (string strFile in strStored.Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                Items.Add(new MRUEntry(strFile));
            }
        }

        /// <summary>Puts the file first, removing an older entry of it and the entries beyond the maximum.</summary>
        public void AddEntry(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            Change(() =>
            {
                RemoveWhere(entry => string.Equals(entry.FileName, fileName, StringComparison.OrdinalIgnoreCase));
                Insert(0, new MRUEntry(fileName));
                while (Count > MAXIMUM_ENTRIES)
                {
                    RemoveAt(Count - 1);
                }
            });
        }

        /// <summary>Removes the entries whose file no longer exists.</summary>
        public void Clean()
        {
            Change(() => RemoveWhere(entry => !File.Exists(entry.FileName)));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            if (!_holdSave)
            {
                Save();
            }
        }

        private void Change(Action action)
        {
            _holdSave = true;
            try
            {
                action();
            }
            finally
            {
                _holdSave = false;
            }

            Save();
        }

        private void RemoveWhere(Func<MRUEntry, bool> predicate)
        {
            foreach (MRUEntry entry in this.Where(predicate).ToList())
            {
                Remove(entry);
            }
        }

        private void Save()
        {
            _appFacilities.UserSettings.SetValue(SETTING_PATH, string.Join("|", this.Select(entry => entry.FileName)), _appFacilities.SaveSettings);
        }
    }
}
