/*
 * Gathers the option caches for one dialog session. The document cache is database-backed and is
 * created only when a document is given; two more caches sit over the application and user setting
 * trees. The counters add up the caches' pending changes and keep a running total across saves.
 * Save and Clear forward to each cache that exists.
 */
using WelmeLio.Core.Settings;

using VelriTro.Engine.Document;
using VelriTro.Storage.Contract;
using VelriTro.WPFGUI.WindowView.Options.Common;
using VelriTro.WPFGUI.WindowView.Options.Constants;
using VelriTro.WPFGUI.WindowView.Options.Interface;

namespace VelriTro.WPFGUI.WindowView.Options.Params
{
    public class OptionsParams : ISettingsContainer
    {
        #region Private

        private readonly VelriTroDocument _linkerDocument;
        private readonly IOptionCache _documentSettings;

        private readonly IOptionCache _applicationSettings;
        private readonly IOptionCache _userSettings;

        private int _savedChangeCount;
        /// <summary>
        /// Start page requested by the caller; the window model falls back to the general page when
        /// there is no document cache.
        /// </summary>
        private OptionPage _optionPageStart = OptionPage.Doc_Settings;

        #endregion

        public OptionsParams(VelriTroDocument linkerDocument, Setting applicationSettings, Setting userSettings)
        {
            _linkerDocument = linkerDocument;

            if (_linkerDocument != null)
            {
                _documentSettings = new OptionCacheDB(_linkerDocument.VelriTroStorage.SettingsStorage, VelriTro.Storage.Contract.Constant.SettingType.General);
            }

            _applicationSettings = new OptionCacheSetting(applicationSettings);
            _userSettings = new OptionCacheSetting(userSettings);
        }

        public OptionPage OptionPageStart
        {
            get { return _optionPageStart; }
            set { _optionPageStart = value; }
        }

        public VelriTroDocument Document
        {
            get { return _linkerDocument; }
        }

        public IOptionCache DocumentSettings
        {
            get { return _documentSettings; }
        }

        public IOptionCache ApplicationSettings
        {
            get { return _applicationSettings; }
        }

        public IOptionCache UserSettings
        {
            get { return _userSettings; }
        }

        public bool HaveDocumentSettings
        {
            get { return _documentSettings != null; }
        }

        public int ChangeCount
        {
            // A missing document cache counts as zero.
            get { return (_documentSettings == null ? 0 : _documentSettings.ChangeCount) + _applicationSettings.ChangeCount + _userSettings.ChangeCount; }
        }

        public int TotalChangeCount
        {
            // Example: saving 2 document changes and 1 user change, then making 1 more edit, gives
            // 3 saved plus 1 pending, so 4.
            get { return _savedChangeCount + ChangeCount; }
        }

        public void Save()
        {
            // This must run before the caches save, because each cache's Save resets its count and
            // ChangeCount would then read 0.
            _savedChangeCount += ChangeCount;

            if (_documentSettings != null)
            {
                _documentSettings.Save();
            }

            _applicationSettings.Save();
            _userSettings.Save();
        }

        /// <summary>
        /// Drops pending values and counts but leaves the saved total, so TotalChangeCount still
        /// reflects earlier saves.
        /// </summary>
        public void Clear()
        {
            if (_documentSettings != null)
            {
                _documentSettings.Clear();
            }

            _applicationSettings.Clear();
            _userSettings.Clear();
        }
    }
}
