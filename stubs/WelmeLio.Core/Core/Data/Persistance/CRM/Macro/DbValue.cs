// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Globalization;
using System.Text;

namespace WelmeLio.Core.Data.Persistance.CRM.Macro
{
    /// <summary>
    /// How .NET values are stored: enums and bools as integers, Guids as 16-byte BLOBs (Guid.ToByteArray),
    /// DateTimes as sortable text; and how stored values are read back into property types.
    /// </summary>
    internal static class DbValue
    {
        /// <summary>Sortable text, compared as text by SQL (the format Microsoft.Data.Sqlite also uses).</summary>
        internal const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.FFFFFFF";

        internal static object ToDb(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return DBNull.Value;
                case Enum enumValue:
                    return Convert.ToInt64(enumValue, CultureInfo.InvariantCulture);
                case bool boolValue:
                    return boolValue ? 1L : 0L;
                case Guid guid:
                    return guid.ToByteArray();
                case DateTime dateTime:
                    return dateTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                case char character:
                    return character.ToString();
                default:
                    return value;
            }
        }

        internal static object FromDb(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;

            if (value == null || value is DBNull)
                return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;

            if (target == typeof(object) || target.IsInstanceOfType(value))
                return value;

            if (target.IsEnum)
                return value is string name ? Enum.Parse(target, name, true) : Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));

            if (target == typeof(Guid))
                return value is byte[] bytes ? new Guid(bytes) : Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture));

            if (target == typeof(DateTime) && value is string dateText)
                return DateTime.Parse(dateText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

            if (target == typeof(bool))
                return value is string boolText ? boolText == "1" || bool.Parse(boolText) : Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;

            if (target == typeof(string))
                return value is byte[] textBytes ? Encoding.UTF8.GetString(textBytes) : Convert.ToString(value, CultureInfo.InvariantCulture);

            if (target == typeof(byte[]) && value is string blobText)
                return Encoding.UTF8.GetBytes(blobText);

            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
