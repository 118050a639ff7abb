/*
 * Backs the option cache with a setting storage, passing an upper-cased type name along with each
 * path to SettingStoreHelper for reads and writes.
 */
using System;
using VelriTro.Engine.Helper;
using VelriTro.Storage.Contract.Interface.Storage.Other;

namespace VelriTro.WPFGUI.WindowView.Options.Common
{
    public class OptionCacheDB : OptionCache
    {

        #region Private

        private readonly ISettingStorage _settingStorage;

        private readonly string _strType;
        #endregion

        public OptionCacheDB(ISettingStorage settingStorage, string strType)
        {
            _settingStorage = settingStorage;
            // Upper-casing makes "general" and "GENERAL" address the same entries; a null type
            // throws here.
            _strType = strType.ToUpper();
        }

        protected override T FetchValue<T>(string strPath, T objDefault)
        {
            return SettingStoreHelper.GetValue(_settingStorage, _strType, strPath, objDefault);
        }

        protected override bool StoreValue<T>(string strPath, T objValue)
        {
            return SettingStoreHelper.SetValue(_settingStorage, _strType, strPath, objValue);
        }
    }
}
