/*
 * Declares settings storage in which each string value is addressed by a type and a name.
 */
using System.Collections.Generic;

namespace VelriTro.Storage.Contract.Interface.Storage.Other
{
    public interface ISettingStorage
    {
        string FetchSetting(string strType, string strName);
        Dictionary<string, string> FetchAllSettings(string strType);
        bool UpdateSetting(string strType, string strName, string strValue);
        void DeleteSetting(string strType, string strName);
        /// <summary>
        /// Takes a whole name-to-value map for one type and returns an int, while the
        /// single-setting update returns a bool.
        /// </summary>
        int UpdateAllSettings(string strType, Dictionary<string, string> dictionarySettings);
    }
}
