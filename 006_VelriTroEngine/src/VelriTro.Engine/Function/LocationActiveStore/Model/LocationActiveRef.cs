/*
 * Wraps a stored LocationActive record together with its decoded ActiveConfigBase and keeps the
 * two in step. The record's Configuration field holds the config as JSON. Loading decodes it and
 * copies the record's SourcePath into the config. UpdateRecord encodes the config back, bumping
 * its version and clearing its change count. With no config the record is blanked to Undefined
 * with null fields, which HaveRecord reports as false.
 */
using System;
using System.IO;
using System.Text;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.Text.Serialisation.JSON.Output;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Parameter;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Function.LocationActiveStore.Model
{
    public class LocationActiveRef
    {
        private readonly LocationActive _locationActive;
        private ActiveConfigBase _activeConfig;

        /// <summary>
        /// With no config yet, _UpdateRecord blanks every field, so HaveRecord stays false until
        /// Config is set and UpdateRecord runs.
        /// </summary>
        public LocationActiveRef(Guid folderID)
        {
            _locationActive = new LocationActive(folderID);
            _UpdateRecord();
        }

        public LocationActiveRef(LocationActive locationActive)
        {
            _locationActive = locationActive;

            // A decoding failure is logged and leaves the config null instead of throwing, so a
            // corrupt record loads as empty and is blanked on the next UpdateRecord.
            try
            {
                _activeConfig = _FromString(_locationActive.Configuration);
            }
            catch (Exception exgError)
            {
                AppLog.Output.WriteError("Error opening active", "VelriTro Document", exgError);
            }

            // Runs after decoding so the config's Path matches the record's SourcePath; it does
            // nothing when the config is null.
            _UpdateConfig();
        }

        public LocationActive Record
        {
            get { return _locationActive; }
        }

        public ActiveConfigBase Config
        {
            get { return _activeConfig; }
            set { _activeConfig = value; }
        }

        /// <summary>
        /// All three of type, path and configuration must be set; a blanked record fails each
        /// check.
        /// </summary>
        public bool HaveRecord()
        {
            return _locationActive.SourceType != ActiveLocationType.Undefined
                && string.IsNullOrEmpty(_locationActive.SourcePath) == false
                && string.IsNullOrEmpty(_locationActive.Configuration) == false;
        }

        public void UpdateRecord()
        {
            _UpdateRecord();
        }

        #region Private Methods

        private void _UpdateRecord()
        {
            if (_activeConfig == null)
            {
                _locationActive.SourceType = ActiveLocationType.Undefined;
                _locationActive.SourcePath = null;
                _locationActive.Configuration = null;
                _locationActive.NextCheck = null;
                return;
            }

            // A changed path clears NextCheck, while an unchanged path restarts the config's
            // refresh timer and stores its next time; for example, path "a" to "b" gives null, and
            // "a" to "a" gives a fresh NextRefresh.
            if (string.Equals(_locationActive.SourcePath, _activeConfig.Path) == false)
                _locationActive.NextCheck = null;
            else
            {
                _activeConfig.ResetNextRefresh();
                _locationActive.NextCheck = _activeConfig.NextRefresh;
            }


            _locationActive.SourceType = _activeConfig.Type;
            _locationActive.SourcePath = _activeConfig.Path;
            // Encoded last, with resetting on, so every save bumps the version and zeroes the
            // config's change count.
            _locationActive.Configuration = _ToString(_activeConfig, true);
        }

        private void _UpdateConfig()
        {
            if (_activeConfig != null) _activeConfig.Path = _locationActive.SourcePath;
        }

        private ActiveConfigBase _FromString(string strValue)
        {
            if (string.IsNullOrEmpty(strValue)) return null;

            ActiveConfigBase acbReturn = null;

            using (TextReader trReader = new StringReader(strValue))
                acbReturn = JSON.DecodeFrom(trReader) as ActiveConfigBase;

            // A freshly decoded config starts with zero changes, so loading does not count as an
            // edit; JSON that is not an ActiveConfigBase yields null through the as-cast.
            acbReturn?.ResetChangeCount();

            return acbReturn;
        }

        private string _ToString(ActiveConfigBase activeConfig, bool bResetChanges)
        {
            StringBuilder sbReturn = new StringBuilder();

            using (TextWriter twWriter = new StringWriter(sbReturn))
            {
                // Incremented before encoding, so the stored JSON carries the new version.
                activeConfig.IncVersion();

                JSON.EncodeTo(activeConfig, twWriter);
            }

            if (bResetChanges == true) activeConfig.ResetChangeCount();

            return sbReturn.ToString();
        }

        #endregion
    }
}
