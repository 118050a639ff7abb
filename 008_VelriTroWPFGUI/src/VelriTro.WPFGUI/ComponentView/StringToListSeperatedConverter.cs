/*
 * Shows a string, or a sequence of strings joined by ", ", as text; any other value shows its
 * ToString, and null shows as empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace VelriTro.WPFGUI.ComponentView {
    /// <summary>Shows a name, or a list of names separated by ", "; back, splits the text at ','.</summary>
    public class StringToListSeperatedConverter : IValueConverter {

        public static readonly StringToListSeperatedConverter Instance = new StringToListSeperatedConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is string strValue)
                return strValue;

            if (value is IEnumerable<string> listValue)
                return string.Join(", ", listValue);

            return value?.ToString() ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            string strValue = value as string ?? string.Empty;

            // When the target is a string the text goes back unchanged; otherwise it becomes a
            // list.
            if (targetType == typeof(string))
                return strValue;

            // Items are trimmed and empty ones dropped, e.g. "a, b,,c " becomes ["a", "b", "c"].
            return strValue.Split(',').Select(item => item.Trim()).Where(item => item.Length > 0).ToList();
        }
    }
}
