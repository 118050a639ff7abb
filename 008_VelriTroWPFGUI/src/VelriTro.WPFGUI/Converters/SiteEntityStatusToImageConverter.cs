/*
 * Chooses an icon for a scanned site page's SitePage.Status, with Missing and ServerError sharing
 * one image.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using VelriTro.Engine.AsyncOperation.SiteScan.Extras;
namespace VelriTro.WPFGUI.Converters
{
    [ValueConversion(typeof(SitePage.Status), typeof(string))]
    public class SiteEntityStatusToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unknown and unlisted statuses keep this help icon.
            string retValue = @"internet-network-help-filled-small";

            // Unboxes the value directly, so the binding must supply a SitePage.Status; null or
            // another type throws here.
            switch ((SitePage.Status)value)
            {
                case SitePage.Status.Unknown:
                    break;
                case SitePage.Status.Good:
                    retValue = @"internet-network-ok-filled-small";
                    break;
                case SitePage.Status.Missing:
                // Missing falls through to share ServerError's cancel icon.
                case SitePage.Status.ServerError:
                    retValue = @"internet-network-cancel-filled-small";
                    break;
                case SitePage.Status.TransportError:
                    retValue = @"cloud-server-filled-cancel-filled-small";
                    break;
                default:
                    break;
            }

            // TryFindResource and the as-cast give null instead of throwing when the key is
            // missing or the resource is not an image.
            return Application.Current.TryFindResource(retValue) as System.Windows.Media.ImageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
