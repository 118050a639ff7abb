/*
 * Reads and writes typed settings stored as strings in an ISettingStorage, using the invariant
 * culture in both directions so stored values don't depend on locale.
 */
using System;
using System.Globalization;

using WelmeLio.Core.Data.Persistance.AdoDotNet.Contract;

using VelriTro.Storage.Contract.Interface.Storage.Other;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Helper
{
    public static class SettingStoreHelper
    {
        /// <summary>
        /// Null or empty stored text, a type whose converter can't read strings, or a failed parse
        /// all give objDefault. Enums parse ignoring case, and stored "42" read as int gives 42.
        /// </summary>
        public static T GetValue<T>(this ISettingStorage settingStorage, string strType, string strPath, T objDefault)
        {
            T result = objDefault;
            string value = settingStorage.FetchSetting(strType, strPath);

            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    Type type = typeof(T);
                    if (type.IsEnum)
                    {
                        result = (T)Enum.Parse(type, value, true);
                    }
                    else
                    {
                        System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                        result = converter.CanConvertFrom(typeof(string)) ? (T)converter.ConvertFrom(null, CultureInfo.InvariantCulture, value) : objDefault;
                    }
                }
                catch
                {
                    //Ignore as we will just return default.
                }
            }

            return result;
        }

        public static bool SetValue<T>(this ISettingStorage settingStorage, string strType, string strPath, T tValue)
        {
            // A null value becomes an empty string, which GetValue later reads back as the
            // default.
            string strValue = Convert.ToString(tValue, CultureInfo.InvariantCulture);
            return settingStorage.UpdateSetting(strType, strPath, strValue);
        }
    }
}
