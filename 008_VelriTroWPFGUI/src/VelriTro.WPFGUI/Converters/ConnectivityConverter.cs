/*
 * Maps a connectivity flag to an image: true gets the link icon, and anything else, including
 * null, gets the error icon.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace VelriTro.WPFGUI.Converters
{
    [ValueConversion(typeof(bool),typeof(ImageSource))]
    public class ConnectivityToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string retValue = @"button-error-small";

            if (value is bool conn)
            {
                if (conn == true) retValue = @"hyperlink-small";   
            }

            // FindResource throws if the chosen key is missing from application resources;
            // ConvertBack is unsupported, so bind one-way.
            return (System.Windows.Media.ImageSource)Application.Current.FindResource(retValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
