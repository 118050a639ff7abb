/*
 * Converts a bound value to a WPF visibility: only a boxed true shows the element, and back, only
 * Visible becomes true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace VelriTro.WPFGUI.ComponentView {
    /// <summary>true shows the element, false collapses it.</summary>
    public class BooleanToVisibilityConverter : IValueConverter {

        /// <summary>
        /// One shared instance for bindings, since the converter keeps no state.
        /// </summary>
        public static readonly BooleanToVisibilityConverter TrueVisible = new BooleanToVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // null, false or any value that is not a bool collapses the element instead of hiding
            // it.
            return value is true ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Both Hidden and Collapsed, and any value that is not a Visibility, convert back to
            // false.
            return value is Visibility visibility && visibility == Visibility.Visible;
        }
    }
}
