/*
 * Turns a bool binding into one of two application image resources; it supports one-way bindings
 * only, since ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace VelriTro.WPFGUI.Converters
{
    [ValueConversion(typeof(bool), typeof(ImageSource))]
    public class ActivityToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any false or non-bool value, including null, keeps this unfilled icon key.
            string retValue = @"energy-electricity-small";

            if (value is bool)
            {
                bool activity = (bool)value;

                if (activity == true) retValue = @"energy-electricity-filled-small";
            }

            // FindResource throws if the key is absent from application resources.
            return (System.Windows.Media.ImageSource)Application.Current.FindResource(retValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
