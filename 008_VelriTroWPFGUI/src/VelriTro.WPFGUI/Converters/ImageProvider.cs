/*
 * Three one-way WPF value converters turn a link's location state, a MIME type or a rule type into
 * a small image taken from the application's resources. Each one maps the input to a resource key
 * and looks it up through Application.Current. They differ when a key is missing. The location
 * converter uses TryFindResource and can return null. The MIME converter uses FindResource, which
 * throws when the key is absent. The rule converter returns null without any lookup when it has no
 * key.
 */
namespace VelriTro.WPFGUI.Converters {
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Globalization;
    using System.Windows.Media;
    using VelriTro.Storage.Contract.Constant;
    using WelmeLio.Core.WEB.Common.MIMETypes;
    using WelmeLio.Core.Text.Serialisation.Shared;
    using VelriTro.Engine.Function.AutoFile.Constants;

    #region Converters
    /// <summary>Provides image indication of location state of Links</summary>
    [ValueConversion(typeof(ActiveLocationState), typeof(string))]
    public class ActiveLocationToImageConverter : IValueConverter {
        /// <summary>
        /// The state picks a base name, and "-small" is appended before the lookup, so Broken looks
        /// up "link-broken-small". A null value or a state not listed keeps the "button-help"
        /// default. Any other non-null type fails the cast.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            ImageSource imgSrc = null;
            string resourceName = "button-help";


            if (value != null) {
                switch ((ActiveLocationState)value) {
                    case ActiveLocationState.Unknown:   resourceName = "button-help"; break;
                    case ActiveLocationState.Checking:  resourceName = "symbol-update"; break;
                    case ActiveLocationState.Error:     resourceName = "link-error-filled"; break;
                    case ActiveLocationState.Warning:   resourceName = "link-warning-filled"; break;
                    case ActiveLocationState.Broken:    resourceName = "link-broken"; break;
                    case ActiveLocationState.Valid:     resourceName = "symbol-ok"; break;
                }
            }

            try {
                // TryFindResource gives null for an unknown key, and the 'as' cast gives null for
                // a resource that is not an ImageSource, so a binding receives no image rather
                // than an exception.
                imgSrc = Application.Current.TryFindResource($"{resourceName}-small") as ImageSource;
            }
            catch(ResourceReferenceKeyNotFoundException) {
                imgSrc = null;     // happens if the resource has not been correctly defined for images
            }

            return imgSrc;
        }

        /// <summary>
        /// Conversion runs only from value to image, so bindings using any of these converters must
        /// be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }

    /// <summary>Provides image indication of MIMEType association </summary>
    [ValueConversion(typeof(MIMEType), typeof(string))]
    public class MIMETypeToImageConverter : IValueConverter {
        /// <summary>
        /// A null value or anything that is not a MIMEType keeps the "location-unknown" default,
        /// and so does any MainType without a case here. The chosen name gets the "-small" suffix
        /// at the lookup.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            string resourceName = "location-unknown";

            MIMEType mime = value as MIMEType;
            if (mime != null) {
                switch (mime.MainType) {
                    // This must be alphabetically ordered as in FileDisposition
                    case FileDisposition.Application:  // 0
                        // Subtypes are compared exactly and with case, so "application/rss+xml"
                        // gives "social-rss-small", while "RSS+XML" falls through to
                        // "application".
                        if (mime.SubType == "rdf+xml" || mime.SubType == "rss+xml" || mime.SubType == "atom+xml")
                            resourceName = "social-rss";
                        else if (mime.SubType == "script" || mime.SubType == "x-javascript")
                            resourceName = "script";
                        else
                            resourceName = "application";
                        break;

                    case FileDisposition.Audio:         // 1
                        resourceName = "music-filled";
                        break;

                    case FileDisposition.Image:         // 2
                    case FileDisposition.ImageVector:   // 3
                        resourceName = "type-image";
                        break;

                    // Only the exact subtype "html" gives the hyperlink image. Every other text
                    // subtype, such as "plain", gives "page-text".
                    case FileDisposition.Text:         // 7
                        if (mime.SubType == "html") {
                            resourceName = "hyperlink";
                        }
                        else {
                            resourceName = "page-text";
                        }
                        break;

                    case FileDisposition.Video:      // 8
                        resourceName = "movie-filled";
                        break;
                }
            }

            // FindResource throws ResourceReferenceKeyNotFoundException for a missing key, and the
            // direct cast throws if the resource is not an ImageSource. Each name chosen above
            // therefore needs a matching "-small" resource.
            return (ImageSource)Application.Current.FindResource($"{resourceName}-small");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }

    /// <summary>Provides image indication of rule type association </summary>
    [ValueConversion(typeof(RuleType), typeof(ImageSource))]
    public class RuleTypeToImageConverter : IValueConverter {
        /// <summary>
        /// The keys here already carry the "-small" suffix. Checking the value with 'is' means a
        /// null value or one that is not a RuleType leaves the key empty.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            ImageSource imgSrc = null;
            string resKey = string.Empty;

            if (value is RuleType) {
                switch((RuleType)value) {
                    case RuleType.Folder:      resKey = "folder-filled-small"; break;
                    case RuleType.Tag:         resKey = "tag-small"; break;
                    case RuleType.None:        resKey = "symbol-cancel-small"; break;
                }
            }

            // An empty key means no image applies, so null is returned without touching the
            // resources.
            if (!string.IsNullOrEmpty(resKey)) {
                imgSrc = (ImageSource)Application.Current.FindResource(resKey);
            }

            return imgSrc;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
    #endregion
}
