using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using VelriTro.Engine.AsyncOperation.OnlineAquisition;
using VelriTro.Engine.Browser;
using VelriTro.Engine.Document;
using VelriTro.Storage.Contract.Constant;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.Messages;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Common;

namespace VelriTro.WPFGUI.Services
{
    /// <summary>
    /// What the program's windows share: the page fetcher, the Landing Zone (opened in the background on first use, with
    /// the browser inbox), the recent files, the installed browsers and the start with Windows.
    /// </summary>
    public class VelriTroResourceService : IVelriTroResourceService, IDisposable
    {
        private const string LandingZoneFile = "Landing Zone.linker";
        private const string InboxFolder = "Browser Links";
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string RunValue = "VelriTro";

        private readonly Lazy<AquisitionManager> _aquisitionManager = new Lazy<AquisitionManager>(() => new AquisitionManager());
        private MRUFileCollection _mruFiles;
        private List<BrowserEntry> _installedBrowsers;
        private BrowserEntry _defaultBrowser;
        private int _landingZoneOpening;
        private BrowserLinksInbox _inbox;

        public AquisitionManager AquisitionManager => _aquisitionManager.Value;

        /// <summary>The Landing Zone document; null until it has been opened (the first call starts the opening).</summary>
        public VelriTroDocument LandingZone
        {
            get
            {
                if (Interlocked.Exchange(ref _landingZoneOpening, 1) == 0)
                {
                    Task.Run(OpenLandingZone);
                }

                return DocumentMacrosLZ.LandingZone;
            }
        }

        public MRUFileCollection MRUFiles => _mruFiles ??= new MRUFileCollection();

        /// <summary>The browser Windows names as its default (no setting names another), else the first installed one.</summary>
        public BrowserEntry DefaultBrowser => _defaultBrowser ??= BrowserHelper.FindNamedBrowser(InstalledBrowsers, null);

        public List<BrowserEntry> InstalledBrowsers => _installedBrowsers ??= OperatingSystem.IsWindows() ? BrowserHelper.GetBrowsers() : new List<BrowserEntry>();

        /// <summary>When links last arrived in the Landing Zone from the browser inbox.</summary>
        public DateTime LastLZLinksAdded { get; private set; }

        /// <summary>Forgets the browsers found, so that they are looked up again.</summary>
        public void ResetBrowsers()
        {
            _installedBrowsers = null;
            _defaultBrowser = null;
        }

        /// <summary>Closes the document on a pool thread (it waits for its running tasks).</summary>
        public void StartCloseDocument(VelriTroDocument linkerDocument)
        {
            if (linkerDocument != null)
            {
                Task.Run(linkerDocument.Close);
            }
        }

        /// <summary>The installed browser of that identity; null when there is none.</summary>
        public BrowserEntry FindBrowser(string browserId)
        {
            if (string.IsNullOrEmpty(browserId))
            {
                return null;
            }

            return InstalledBrowsers.FirstOrDefault(browser => string.Equals(browser.Identity, browserId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Opens each link in its own browser, else the default browser, else with the system's handler of links; a link
        /// without an open mode of its own takes openMode. Returns the links opened.
        /// </summary>
        public IEnumerable<OpenLinkRef> OpenBrowserLinks(IEnumerable<OpenLinkRef> enumLinks, LinkOpenMode openMode = LinkOpenMode.DefaultApp)
        {
            List<OpenLinkRef> opened = new List<OpenLinkRef>();
            foreach (OpenLinkRef link in enumLinks)
            {
                BrowserEntry browser = FindBrowser(link.BrowserID) ?? DefaultBrowser;
                LinkOpenMode mode = link.OpenMode != LinkOpenMode.Normal ? link.OpenMode : openMode;

                ProcessStartInfo start;
                if (browser != null)
                {
                    start = new ProcessStartInfo(browser.Path);
                    if (mode == LinkOpenMode.NewWindow)
                    {
                        start.ArgumentList.Add(BrowserHelper.GetCommandLine_NewWindow(browser));
                    }
                    else if (mode == LinkOpenMode.Private)
                    {
                        start.ArgumentList.Add(BrowserHelper.GetCommandLine_Private(browser));
                    }
                    start.ArgumentList.Add(link.LinkUrl);
                }
                else
                {
                    start = new ProcessStartInfo(link.LinkUrl) { UseShellExecute = true };
                }

                using (Process.Start(start))
                {
                }
                opened.Add(link);
            }

            return opened;
        }

        /// <summary>Puts the program into the user's Windows start-up, or takes it out.</summary>
        public void SyncOSStartupMode(bool startWithLogin)
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }

            using (RegistryKey run = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                if (startWithLogin)
                {
                    run.SetValue(RunValue, "\"" + Environment.ProcessPath + "\"");
                }
                else
                {
                    run.DeleteValue(RunValue, false);
                }
            }
        }

        public void Dispose()
        {
            _inbox?.Dispose();
            if (_aquisitionManager.IsValueCreated)
            {
                _aquisitionManager.Value.Dispose();
            }
            DocumentMacrosLZ.LandingZone?.Close();
        }

        /// <summary>Opens (or makes) the Landing Zone in the user's data folder and starts the browser inbox beside the program.</summary>
        private void OpenLandingZone()
        {
            try
            {
                IAppEnvironmentService environment = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
                Directory.CreateDirectory(environment.UserDataPath);
                VelriTroDocument landingZone = DocumentMacrosLZ.CheckDocument(Path.Combine(environment.UserDataPath, LandingZoneFile));
                if (landingZone == null)
                {
                    return;
                }

                DocumentMacros.ApplySettings(landingZone, ZoneApplication.Current.Services.Locate<IAppFacilitiesService>().UserSettings.GotoPath("LandingZone"));
                landingZone.StartServices();

                _inbox = new BrowserLinksInbox(landingZone, Path.Combine(Path.GetDirectoryName(environment.ExeDirectory), InboxFolder),
                    () => LastLZLinksAdded = DateTime.Now);
            }
            catch (Exception ex)
            {
                AppLog.Output.WriteError("Opening the Landing Zone.", ex);
            }
        }
    }
}
