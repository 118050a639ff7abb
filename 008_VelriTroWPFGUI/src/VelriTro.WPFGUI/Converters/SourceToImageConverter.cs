/*
 * Seven one-way WPF converters turn navigation values into image resources looked up by key in
 * application resources. The values are a source selection, a view type, a source page, an online
 * state, a quick-panel type and a folder. Most build a key in a switch, then look it up only if a
 * key was chosen, returning null otherwise. Keys repeat across converters, so one open type gets
 * the same icon from LocationToImageConverter's view branch and from ViewToImageConverter.
 * ConvertBack throws NotSupportedException in every one of them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using VelriTro.Engine.Model;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.WPFGUI.Constant;

namespace VelriTro.WPFGUI.Converters
{
    [ValueConversion(typeof(SourceType), typeof(ImageSource))]
    public class LocationToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource retValue = null;
            // Empty means no icon chosen; every branch below either sets a key or leaves this,
            // making the method return null.
            string resName = string.Empty;

            // The as-cast makes null or any non-SourceSelection value return null, since no key is
            // set.
            SourceSelection ss = value as SourceSelection;

            if (ss != null)
            {
                switch (ss.SourceType)
                {
                    case ViewType.Section:
                        // A section other than the three listed leaves the key empty, so the
                        // converter returns null.
                        switch (ss.Section)
                        {
                            case LinkAreaType.RecentFiles:
                                resName = @"folder-recent-filled-small";
                                break;
                            case LinkAreaType.NotAssigned:
                                resName = @"link-new-small";
                                break;
                            case LinkAreaType.AllLinks:
                                resName = @"link-table-small";
                                break;
                        }

                        break;
                    case ViewType.Folder:
                        // Both a missing folder and the Home folder show the home icon; the null
                        // test must come first because the next branch reads ss.Folder.ID.
                        if (ss.Folder == null)
                        {
                            resName = @"home-small";
                        }
                        else if (ss.Folder.ID == KnownFolder.Home)
                        {
                            resName = @"home-small";
                        }
                        else if ((ss.Folder as FolderView)?.IsActive == true)
                        {
                            resName = @"folder-filled-media-play-filled-small";
                        }
                        else
                        {
                            resName = @"folder-filled-small";
                        }
                        break;
                    // Tags and Group selections get a fixed icon whichever tag or group is chosen.
                    case ViewType.Tags:
                        resName = @"tag-small";
                        break;
                    case ViewType.Group:
                        resName = @"folder-checksum-filled-small";
                        break;
                    case ViewType.View:
                        // A null OpenType leaves the key empty, so the result is null.
                        OpenType? viewType = ss.OpenType;

                        if (viewType != null)
                        {
                            // These eleven cases match ViewToImageConverter key for key, so both
                            // converters show the same icon for an open type.
                            switch (viewType)
                            {
                                case OpenType.Queue:
                                    resName = @"folders-3-filled-large";
                                    break;
                                case OpenType.Collection:
                                    resName = @"folder-filled-sum-small";
                                    break;
                                case OpenType.TaggedWith:
                                    resName = @"tag-sum-small";
                                    break;
                                case OpenType.Deleted:
                                    resName = @"recycle-bin-filled-small";
                                    break;
                                case OpenType.All:
                                    resName = @"link-table-small";
                                    break;
                                case OpenType.LinkInPage:
                                    resName = @"link-link-small";
                                    break;
                                case OpenType.Broken:
                                    resName = @"link-broken-small";
                                    break;
                                case OpenType.Old:
                                    resName = @"link-error-filled-small";
                                    break;
                                case OpenType.NotChecked:
                                    resName = @"link-time-small";
                                    break;
                                case OpenType.Unorganised:
                                    resName = @"link-new-small";
                                    break;
                                case OpenType.JumpList:
                                    resName = @"social-rss-link-small";
                                    break;
                            }
                        }

                        break;
                    // ViewType values not listed leave the key empty.
                    default:
                        break;
                }
            }

            // Only a chosen key is looked up; FindResource throws if that key is missing from
            // application resources.
            if (string.IsNullOrEmpty(resName) == false)
            {
                retValue = (System.Windows.Media.ImageSource)Application.Current.FindResource(resName);
            }

            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    [ValueConversion(typeof(OpenType), typeof(ImageSource))]
    public class ViewToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource retValue = null;
            string resName = string.Empty;

            if (value is OpenType viewTypeset)
            {
                switch (viewTypeset)
                {
                    case OpenType.All:
                        resName = @"link-table-small";
                        break;
                    case OpenType.Unorganised:
                        resName = @"link-new-small";
                        break;
                    case OpenType.JumpList:
                        resName = @"social-rss-link-small";
                        break;
                    case OpenType.NotChecked:
                        resName = @"link-time-small";
                        break;
                    case OpenType.LinkInPage:
                        resName = @"link-link-small";
                        break;
                    case OpenType.Broken:
                        resName = @"link-broken-small";
                        break;
                    case OpenType.Old:
                        resName = @"link-error-filled-small";
                        break;
                    case OpenType.Queue:
                        resName = @"folders-3-filled-large";
                        break;
                    case OpenType.Collection:
                        resName = @"folder-filled-sum-small";
                        break;
                    case OpenType.TaggedWith:
                        resName = @"tag-sum-small";
                        break;
                    case OpenType.Deleted:
                        resName = @"recycle-bin-filled-small";
                        break;
                    default:
                        break;
                }
            }

            // As in LocationToImageConverter, the lookup runs only for a chosen key and throws on
            // a key absent from resources.
            if (string.IsNullOrEmpty(resName) == false)
            {
                retValue = (System.Windows.Media.ImageSource)Application.Current.FindResource(resName);
            }

            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(SourcePage), typeof(ImageSource))]
    public class PageToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource retValue = null;
            string resName = string.Empty;

            // Non-SourcePage input or an unlisted value leaves the key empty and returns null.
            if (value is SourcePage sloc)
            {
                switch (sloc)
                {
                    case SourcePage.Folders:
                        resName = @"folder-filled-small";
                        break;
                    case SourcePage.Tags:
                        resName = @"tag-small";
                        break;
                    case SourcePage.Groups:
                        resName = @"folder-checksum-filled-small";
                        break;
                    case SourcePage.Views:
                        resName = @"filter-small";
                        break;
                    case SourcePage.Filter:
                        resName = @"find-small";
                        break;
                    default:
                        break;
                }
            }

            if (string.IsNullOrEmpty(resName) == false)
            {
                retValue = (System.Windows.Media.ImageSource)Application.Current.FindResource(resName);
            }

            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(OnlineState), typeof(string))]
    public class OnlineStatusToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string resName = string.Empty;

            // A null value skips the switch; a non-null value of another type makes the unboxing
            // cast throw InvalidCastException.
            if (value != null)
            {
                switch ((OnlineState)value)
                {
                    case OnlineState.None:
                        resName = @"button-help-small";
                        break;
                    case OnlineState.GoodLink:
                        resName = @"symbol-ok-small";
                        break;
                    case OnlineState.DeadLink:
                        resName = @"link-broken-small";
                        break;
                    case OnlineState.Outdated:
                        resName = @"link-error-filled-small";
                        break;
                    case OnlineState.Untested:
                        resName = @"link-time-small";
                        break;
                    default:
                        break;
                }
            }

            try
            {
                // TryFindResource returns null for a missing key, and the as-cast returns null for
                // a resource that is not an ImageSource.
                return Application.Current.TryFindResource(resName) as System.Windows.Media.ImageSource;
            }
            catch (ResourceReferenceKeyNotFoundException)
            {
            }

            return null;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(VelriTro.WPFGUI.WindowView.Main.Model.QuickPanelType), typeof(ImageSource))]
    public class QuickPanelToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource retValue = null;
            string resName = string.Empty;

            if (value is VelriTro.WPFGUI.WindowView.Main.Model.QuickPanelType qpt)
            {
                switch (qpt)
                {
                    case VelriTro.WPFGUI.WindowView.Main.Model.QuickPanelType.QuickAdd:
                        resName = @"link-add-small";
                        break;
                    case VelriTro.WPFGUI.WindowView.Main.Model.QuickPanelType.QuickAddText:
                        resName = @"link-table-small";
                        break;
                    default:
                        break;
                }
            }

            if (string.IsNullOrEmpty(resName) == false)
            {
                retValue = (System.Windows.Media.ImageSource)Application.Current.FindResource(resName);
            }

            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();

        }
    }

    [ValueConversion(typeof(Folder), typeof(ImageSource))]
    public class FolderToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource retValue = null;

            string resName = @"folder-filled-small";

            // The type pattern fails for null, so the ID is read only on an actual FolderList.
            if (value is VelriTro.Storage.Contract.Model.Other.FolderList tvFolder && tvFolder.ID == KnownFolder.Home)
            {
                resName = @"home-small";
            }

            // resName is set on every path, so the lookup always runs, and FindResource throws if
            // the key is absent.
            if (string.IsNullOrEmpty(resName) == false)
            {
                retValue = (System.Windows.Media.ImageSource)Application.Current.FindResource(resName);
            }

            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
