/*
 * Maps a StoredStatus value to the key of an icon resource and returns that image for one-way WPF
 * bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using VelriTro.WPFGUI.Constant;

namespace VelriTro.WPFGUI.Converters
{
    [ValueConversion(typeof(StoredStatus), typeof(string))]
    public class HaveStoredToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // None, unlisted enum values and non-StoredStatus input all fall through to this
            // cancel icon.
            string retValue = @"symbol-cancel_2-small";

            if (value is StoredStatus storedStatus)
            {
                switch (storedStatus)
                {
                    case StoredStatus.None:
                        break;
                    case StoredStatus.LocalData:
                        retValue = @"save-filled-small";
                        break;
                    case StoredStatus.Internet:
                        retValue = @"hyperlink-small";
                        break;
                    case StoredStatus.Checking:
                        retValue = @"symbol-update-small";
                        break;
                    default:
                        break;
                }
            }

            // TryFindResource yields null for a missing key, and the as-cast yields null rather
            // than throwing if the resource is not an ImageSource.
            return Application.Current.TryFindResource(retValue) as System.Windows.Media.ImageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
