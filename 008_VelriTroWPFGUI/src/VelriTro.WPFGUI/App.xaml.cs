/*
 * Starts and ends the desktop program. On startup it registers the services, attaches a log file
 * under the user data path, creates the message handler, runs maintenance and recovery checks,
 * opens the start documents and creates the tray icon. The tray popup and its view model keep each
 * other's visibility in step, so hiding either one closes the popup. On exit it disposes the tray
 * icon, saves the settings, removes the resource service and detaches the log sinks before closing
 * the log file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using H.NotifyIcon;
using VelriTro.WPFGUI.Constant;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.Macro;
using VelriTro.WPFGUI.Services;
using VelriTro.WPFGUI.TrayIconOptions;
using VelriTro.WPFGUI.WindowView.Main;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Direct;
using WelmeLio.Core.Architecture.Logging.LogSinks;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Settings;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WPFGUI.Interfaces;
using WelmeLio.Core.WPFGUI.Services;

namespace VelriTro.WPFGUI
{
    /// <summary>The desktop program: registers the services, answers the application's messages, opens the start documents and shows the tray icon.</summary>
    public partial class App : Application
    {
        private VelriTroAppMessageHandler _messageHandler;
        private TaskbarIcon _trayIcon;
        private LogFile _logFile;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Every service is registered before any Locate call below, because the log file and
            // the view manager are resolved from this registry.
            ServiceRegistry services = ZoneApplication.Current.Services;
            services.RegisterService<IAppProductService, AppProductVelriTroService>(false);
            services.RegisterService<IAppEnvironmentService, AppEnvironmentLocalService>(false);
            services.RegisterService<IAppFacilitiesService, AppFacilitiesService>(false);
            services.RegisterService<IAppLicenseService, AppLicenseService>(false);
            services.RegisterService<ITrafficMonitorService, TrafficMonitorService>(false);
            services.RegisterService<IAppVisualService, VelriTroAppVisualService>(false);
            services.RegisterService<IViewManagerService, ViewManagerService>(false);
            services.RegisterService<IVelriTroWindowManagerService, VelriTroWindowManagerService>(false);
            services.RegisterService<IVelriTroResourceService, VelriTroResourceService>(false);

            _logFile = new LogFile(services.Locate<IAppEnvironmentService>().UserDataPath);
            // The sink writes every non-debug message to the log file; it is cleared again in
            // OnExit before the file is closed.
            AppLog.Output.Sinks.Add(new LogFileSink(MessageType.AllNonDebug, AdditionalInfo.Basic, _logFile));
            _messageHandler = new VelriTroAppMessageHandler();

            IViewManagerService viewManager = services.Locate<IViewManagerService>();
            // Maintenance and the recovery file check run before the start documents are opened,
            // using the same view manager.
            LifeTimeMaintainanceMacros.ApplicationMaintainance();
            DocumentFileMacros.RecoveryFiles_Check(viewManager);
            OpenStartFiles(viewManager, e.Args);

            NotifyIconViewModel trayModel = new NotifyIconViewModel();
            NotifyIconPopup trayPopup = new NotifyIconPopup { DataContext = trayModel };
            _trayIcon = new TaskbarIcon { ToolTipText = "VelriTro", TrayPopup = trayPopup };
            // Opening the popup marks the model visible, so the model and the popup start out in
            // step.
            _trayIcon.TrayPopupOpen += (sender, args) => trayModel.IsVisible = true;
            // dismissed by a click elsewhere: the next opening reloads the lists
            trayPopup.IsVisibleChanged += (sender, args) =>
            {
                // Only a change to hidden is passed on; becoming visible is already handled by
                // TrayPopupOpen.
                if (!(bool)args.NewValue)
                {
                    trayModel.IsVisible = false;
                }
            };
            trayModel.PropertyChanged += (sender, args) =>
            {
                // This path covers the model being hidden from code, for example by the popup's
                // own content, and it closes the real popup as well.
                if (args.PropertyName == nameof(NotifyIconViewModel.IsVisible) && !trayModel.IsVisible)
                {
                    _trayIcon.CloseTrayPopup();
                }
            };
            _trayIcon.ForceCreate(false);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _trayIcon?.Dispose();
            ZoneApplication.Current.Services.Locate<IAppFacilitiesService>().SaveSettings();
            ZoneApplication.Current.Services.Remove<IVelriTroResourceService>();
            // The sinks are cleared before the log file is closed, so no sink is left writing to a
            // closed file.
            AppLog.Output.Sinks.Clear(true);
            _logFile?.Close();
            base.OnExit(e);
        }

        /// <summary>The documents named on the command line (exchange files are imported), else those of the start-up setting; the start page when none opens.</summary>
        private static void OpenStartFiles(IViewManagerService viewManager, string[] args)
        {
            // Exchange files are picked by extension without regard to case, so "a.LNKXCH" counts
            // as one; these files are imported rather than opened as documents.
            List<string> exchangeFiles = args.Where(a => string.Equals(Path.GetExtension(a), ".lnkxch", StringComparison.OrdinalIgnoreCase)).ToList();
            if (args.Length > 0)
            {
                // Command-line documents take priority, and when any arguments are given the
                // start-up setting is not read at all.
                DocumentFileMacros.Document_OpenFiles(viewManager, args.Except(exchangeFiles), true);
                if (exchangeFiles.Count > 0)
                {
                    DocumentFileMacros.ExchangeFiles_Show(viewManager, exchangeFiles);
                }
            }
            else
            {
                Setting settings = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>().UserSettings;
                // The default is None, which opens nothing here, so the start page check below
                // decides what is shown.
                switch (settings.GetValue("Application/StartupFileMode", StartupFileMode.None))
                {
                    case StartupFileMode.LastFileOpened:
                        DocumentFileMacros.Document_OpenFile(viewManager, settings.GetValue("Application/LastFileOpened", string.Empty), true, true);
                        break;
                    case StartupFileMode.FileList:
                        // The stored list is split at '|' with empty entries dropped, e.g. "a|b||"
                        // opens a and b.
                        DocumentFileMacros.Document_OpenFiles(viewManager, settings.GetValue("Application/StartupFiles", string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries), true);
                        break;
                }
            }

            // When nothing opened at all, including when every file failed, the start page is
            // shown instead.
            if (!DocumentFileMacros.Document_HasWindowOpen(viewManager))
            {
                DocumentFileMacros.Document_StartPage(viewManager);
            }
            else
            {
                // A start document that did not open (its error is shown) leaves its window blank: it shows the start page.
                viewManager.FindView<WindowMainModel>(m => string.IsNullOrEmpty(m.CurrentDocumentFile))?.StartMode(true);
            }
        }
    }
}
