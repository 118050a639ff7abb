/*
 * View model for the link-check options, reading and writing each value through an option cache
 * under a root path. Getters fall back to fixed defaults: checks enabled, period None, window
 * 09:00 to 17:00, lapse 15. Setters raise notifications only when the cache reports a change. Each
 * start and end pair is adjusted so that start never exceeds end. The Enable properties derive
 * from these values for the view.
 */
using VelriTro.Engine.AsyncOperation.OnlineCheck.Constant;
using VelriTro.WPFGUI.WindowView.Options.Interface;

using System;

namespace VelriTro.WPFGUI.WindowView.Options.ViewModelShared
{
    public class PanelBackgroundChecksModel : OptionPanelBase
    {
        /// <summary>
        /// May be null or empty, in which case paths are used without a prefix.
        /// </summary>
        private string _rootPath;

        public PanelBackgroundChecksModel(IOptionCache optionCache, string rootPath)
            : base(optionCache)
        {
            _rootPath = rootPath;
        }

        public bool CheckNewLinks
        {
            // The first read caches the value, so a later set compares against it and reports no
            // change when the value is the same.
            get { return OptionCache.GetValue<bool>(MakePath("LinkCheck/NewEnabled"), true); }
            set
            {
                // EnableNew and EnableNewPeriod are raised too, because both depend on this flag.
                if (OptionCache.SetValue(MakePath("LinkCheck/NewEnabled"), value))
                {
                    RaisePropertyChanged("CheckNewLinks");
                    RaisePropertyChanged("EnableNew");
                    RaisePropertyChanged("EnableNewPeriod");
                }
            }
        }

        public CheckPeriod CheckPeriodNew
        {
            get { return OptionCache.GetValue<CheckPeriod>(MakePath("LinkCheck/NewPeriod"), CheckPeriod.None); }
            set
            {
                // EnableNewPeriod depends on the period as well as the flag, so it is raised here.
                if (OptionCache.SetValue(MakePath("LinkCheck/NewPeriod"), value))
                {
                    RaisePropertyChanged("CheckExistingLinks");
                    RaisePropertyChanged("EnableNewPeriod");
                }
            }
        }

        public TimeSpan CheckNewStart
        {
            get { return OptionCache.GetValue<TimeSpan>(MakePath("LinkCheck/NewStart"), new TimeSpan(9, 0, 0)); }
            set
            {
                // Trace: start 09:00 and end 17:00, then start is set to 18:00. Since 18:00 >
                // 17:00, end is set to 18:00. The end setter then finds 18:00 < 18:00 false and
                // stops, so the two setters never loop.
                if (OptionCache.SetValue(MakePath("LinkCheck/NewStart"), value))
                {
                    if (CheckNewStart > CheckNewEnd)
                        CheckNewEnd = CheckNewStart;
                    RaisePropertyChanged("CheckNewStart");
                }
            }
        }

        public TimeSpan CheckNewEnd
        {
            get { return OptionCache.GetValue<TimeSpan>(MakePath("LinkCheck/NewEnd"), new TimeSpan(17, 0, 0)); }
            set
            {
                // Mirror of the start rule: an end earlier than start pulls start down to it, so
                // end 08:00 with start 09:00 moves start to 08:00.
                if (OptionCache.SetValue(MakePath("LinkCheck/NewEnd"), value))
                {
                    if (CheckNewEnd < CheckNewStart)
                        CheckNewStart = CheckNewEnd;
                    RaisePropertyChanged("CheckNewEnd");
                }
            }
        }

        public bool CheckExistingLinks
        {
            get { return OptionCache.GetValue<bool>(MakePath("LinkCheck/BackgroundEnabled"), true); }
            set
            {
                if (OptionCache.SetValue(MakePath("LinkCheck/BackgroundEnabled"), value))
                {
                    RaisePropertyChanged("CheckExistingLinks");
                    RaisePropertyChanged("EnableExisting");
                    RaisePropertyChanged("EnableExistingPeriod");
                }
            }
        }

        public int CheckExistingLapse
        {
            // The default is 15; the unit is decided by the code that reads this setting.
            get { return OptionCache.GetValue<int>(MakePath("LinkCheck/BackgroundLapse"), 15); }
            set
            {
                if (OptionCache.SetValue(MakePath("LinkCheck/BackgroundLapse"), value))
                {
                    RaisePropertyChanged("CheckExistingLapse");
                }
            }
        }

        public CheckPeriod CheckPeriodExisting
        {
            get { return OptionCache.GetValue<CheckPeriod>(MakePath("LinkCheck/BackgroundPeriod"), CheckPeriod.None); }
            set
            {
                if (OptionCache.SetValue(MakePath("LinkCheck/BackgroundPeriod"), value))
                {
                    RaisePropertyChanged("CheckExistingLinks");
                    RaisePropertyChanged("EnableExistingPeriod");
                }
            }
        }

        public TimeSpan CheckExistingStart
        {
            get { return OptionCache.GetValue<TimeSpan>(MakePath("LinkCheck/BackgroundStart"), new TimeSpan(9, 0, 0)); }
            set
            {
                // The same start and end rule as the new-link window, applied to the background
                // keys.
                if (OptionCache.SetValue(MakePath("LinkCheck/BackgroundStart"), value))
                {
                    if (CheckExistingStart > CheckExistingEnd)
                        CheckExistingEnd = CheckExistingStart;
                    RaisePropertyChanged("CheckExistingStart");
                }
            }
        }

        public TimeSpan CheckExistingEnd
        {
            get { return OptionCache.GetValue<TimeSpan>(MakePath("LinkCheck/BackgroundEnd"), new TimeSpan(17, 0, 0)); }
            set
            {
                if (OptionCache.SetValue(MakePath("LinkCheck/BackgroundEnd"), value))
                {
                    if (CheckExistingEnd < CheckExistingStart)
                        CheckExistingStart = CheckExistingEnd;
                    RaisePropertyChanged("CheckExistingEnd");
                }
            }
        }

        public bool DownloadImages
        {
            get { return OptionCache.GetValue<bool>(MakePath("LinkCheck/ImageDownload"), true); }
            set
            {
                if (OptionCache.SetValue(MakePath("LinkCheck/ImageDownload"), value))
                {
                    RaisePropertyChanged("DownloadImages");
                }
            }
        }

        public bool EnableNew
        {
            get { return CheckNewLinks; }
        }

        public bool EnableNewPeriod
        {
            // True only when checking is on and the period is Daily; any other period makes it
            // false.
            get { return CheckNewLinks && CheckPeriodNew == CheckPeriod.Daily; }
        }

        public bool EnableExisting
        {
            get { return CheckExistingLinks; }
        }

        public bool EnableExistingPeriod
        {
            // Same rule for existing links: true only when the flag is set and the period is
            // Daily.
            get { return CheckExistingLinks && CheckPeriodExisting == CheckPeriod.Daily; }
        }

        private string MakePath(string path)
        {
            // For example, root "Doc" gives "Doc/LinkCheck/NewEnabled", while a null or empty root
            // returns the path unchanged.
            if (string.IsNullOrEmpty(_rootPath))
                return path;

            return _rootPath + "/" + path;
        }
    }
}
