/*
 * Two WPF converters turn a stored Int32 colour value into a Color or a brush through
 * DisplayColor; the first also converts back, while the second is one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using VelriTro.Engine.Shared;

namespace VelriTro.WPFGUI.Converters
{
    [ValueConversion(typeof(Int32), typeof(System.Windows.Media.Color))]
    public class ValueToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-Int32 input, such as null, yields Transparent instead of throwing.
            System.Windows.Media.Color retValue = System.Windows.Media.Colors.Transparent;

            if (value is Int32)
            {
                retValue = DisplayColor.IntToColor((Int32)value);
            }

            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a Color converts back to 0.
            Int32 retValue = 0;

            if (value is System.Windows.Media.Color)
            {
                retValue = DisplayColor.ColorToInt((System.Windows.Media.Color)value);
            }

            return retValue;
        }
    }

    [ValueConversion(typeof(Int32), typeof(LinearGradientBrush))]
    public class ColorToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast gives null for any value that is not a boxed int, so such bindings get a
            // transparent brush.
            return IntToBrush(value as Int32?);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Public and static, so code can build the same brush without a binding; each call returns
        /// a new SolidColorBrush.
        /// </summary>
        public static SolidColorBrush IntToBrush(Int32? value)
        {
            Color retValue;

            if (value != null)
            {
                retValue = DisplayColor.IntToColor((Int32)value);
            }
            else
            {
                retValue = Colors.Transparent;
            }

            return new SolidColorBrush(retValue);
        }
    }
}
