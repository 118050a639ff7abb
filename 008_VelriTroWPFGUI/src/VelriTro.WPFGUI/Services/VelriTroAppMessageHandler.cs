/*
 * Registers one handler per application-zone message on the zone's mediator and answers each with
 * a WPF message box, a Win32 file or folder dialog, or a located service. Handlers write the
 * user's answer back into the message object (Proceed, Cancelled, FileName(s), SelectedPath) for
 * the sender to read after sending. Each returns true to mark the message as taken; the version
 * check returns false when there is no update service. Services are looked up from the current
 * zone's registry on every use.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using VelriTro.Storage.Contract.Constant;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.Macro;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Options.Params;
using WelmeLio.ApplicationCore.Boot;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF.Areas.About.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckNetwork.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Interfaces;
using WelmeLio.Core.WPFGUI.Messages;

namespace VelriTro.WPFGUI.Services
{
    /// <summary>
    /// The program's answers to the messages of the application zone that no window takes. Make it before the first
    /// window (a main window's own MsgShowOptions handler then comes first) and keep it: the mediator holds it weakly.
    /// </summary>
    public class VelriTroAppMessageHandler
    {
        /// <summary>
        /// Most items listed in a multiple confirmation: with 13 items, the first 10 are shown
        /// followed by "(and 3 more)".
        /// </summary>
        private const int ItemsShown = 10;

        public VelriTroAppMessageHandler()
        {
            Mediator mediator = ZoneApplication.Current.Mediator;
            mediator.Register<MsgShowMessage>(this, Handler_ShowMessage);
            mediator.Register<MsgActionConfirmSingle>(this, Handler_ConfirmSingle);
            mediator.Register<MsgActionConfirmMultiple>(this, Handler_ConfirmMultiple);
            mediator.Register<MsgShowOpenFile>(this, Handler_ShowOpenFile);
            mediator.Register<MsgShowSaveFile>(this, Handler_ShowSaveFile);
            mediator.Register<MsgShowOpenFolder>(this, Handler_ShowOpenFolder);
            mediator.Register<MsgOpenLink>(this, Handler_OpenLink);
            mediator.Register<MsgOpenBrowserLinks>(this, Handler_OpenBrowserLinks);
            mediator.Register<MsgShowOptions>(this, Handler_ShowOptions);
            mediator.Register<MsgShowAbout>(this, Handler_ShowAbout);
            mediator.Register<MsgShowCheckLicense>(this, Handler_ShowCheckLicense);
            mediator.Register<MsgShowManageLicenses>(this, Handler_ShowManageLicenses);
            mediator.Register<MsgShowCheckNetwork>(this, Handler_ShowCheckNetwork);
            mediator.Register<MsgShowCheckVersion>(this, Handler_ShowCheckVersion);
        }

        /// <summary>
        /// Located on each access rather than cached, so it always reads the current zone's
        /// registry.
        /// </summary>
        private static ServiceRegistry Services => ZoneApplication.Current.Services;

        private bool Handler_ShowMessage(object sender, MsgShowMessage message)
        {
            MessageBox.Show(message.Message, message.Name, MessageBoxButton.OK, MessageBoxImage.Information);
            return true;
        }

        private bool Handler_ConfirmSingle(object sender, MsgActionConfirmSingle confirm)
        {
            MessageBoxResult result = MessageBox.Show(confirm.Message, confirm.Name,
                confirm.ShowCancel ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Yes sets only Proceed, Cancel sets only Cancelled, and No leaves both false.
            confirm.Proceed = result == MessageBoxResult.Yes;
            confirm.Cancelled = result == MessageBoxResult.Cancel;
            return true;
        }

        private bool Handler_ConfirmMultiple(object sender, MsgActionConfirmMultiple confirm)
        {
            // A null Items yields no list at all. Each item is turned into text by
            // Convert.ToString, which gives an empty line for a null item.
            string[] items = confirm.Items?.Cast<object>().Select(i => Convert.ToString(i)).ToArray() ?? [];
            string strText = confirm.Message;
            if (items.Length > 0)
            {
                strText += "\n\n" + string.Join("\n", items.Take(ItemsShown))
                    + (items.Length > ItemsShown ? "\n(and " + (items.Length - ItemsShown) + " more)" : string.Empty);
            }

            // There is no Cancel here: any answer other than Yes means not proceeding.
            confirm.Proceed = MessageBox.Show(strText, confirm.Name, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
            return true;
        }

        private bool Handler_ShowOpenFile(object sender, MsgShowOpenFile request)
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Multiselect = request.Multiselect,
                ValidateNames = request.ValidateNames
            };
            if (ShowFileDialog(dialog, request))
            {
                // Set only on OK; with Multiselect off it holds the one name chosen.
                request.FileNames = dialog.FileNames;
            }

            return true;
        }

        private bool Handler_ShowSaveFile(object sender, MsgShowSaveFile request)
        {
            // The result is not needed because ShowFileDialog has already filled the request.
            ShowFileDialog(new SaveFileDialog { OverwritePrompt = request.OverwritePrompt }, request);
            return true;
        }

        /// <summary>
        /// Shared by the open and save handlers: it copies the request's common settings into the
        /// dialog and records the outcome. FileName is overwritten only on OK, so a cancelled
        /// request keeps the name it came with.
        /// </summary>
        private static bool ShowFileDialog(FileDialog dialog, MsgShowFile request)
        {
            dialog.Title = request.Title;
            dialog.Filter = request.Filter;
            dialog.FileName = request.FileName;
            dialog.InitialDirectory = request.InitialDirectory;
            dialog.CheckFileExists = request.CheckFileExists;
            dialog.CheckPathExists = request.CheckPathExists;
            // ShowDialog returns a nullable bool; both null and false count as not proceeding.
            request.Proceed = dialog.ShowDialog() == true;
            if (request.Proceed)
            {
                request.FileName = dialog.FileName;
            }

            return request.Proceed;
        }

        // The folder dialog always lets the user make a new folder (ShowNewFolderButton has nothing to switch).
        private bool Handler_ShowOpenFolder(object sender, MsgShowOpenFolder request)
        {
            // SelectedPath serves both as the starting folder and, on OK, as the folder chosen.
            OpenFolderDialog dialog = new OpenFolderDialog { Title = request.Description, InitialDirectory = request.SelectedPath };
            request.Proceed = dialog.ShowDialog() == true;
            if (request.Proceed)
            {
                request.SelectedPath = dialog.FolderName;
            }

            return true;
        }

        private bool Handler_OpenLink(object sender, MsgOpenLink openLink)
        {
            // An empty BrowserID makes FindBrowser return null, so the default browser opens the
            // link, or the system handler if there is none.
            OpenLinks([new OpenLinkRef { LinkUrl = openLink.Link, BrowserID = string.Empty }]);
            return true;
        }

        // Bubbled up when no main window with a document took it.
        private bool Handler_OpenBrowserLinks(object sender, MsgOpenBrowserLinks openLinks)
        {
            OpenLinks(openLinks.LinkURLs);
            return true;
        }

        private static void OpenLinks(OpenLinkRef[] links)
        {
            // OpenBrowserLinks gives Undefined to each link whose own mode is Normal; the list of
            // links opened is discarded.
            _ = Services.Locate<IVelriTroResourceService>().OpenBrowserLinks(links, LinkOpenMode.Undefined).ToList();
        }

        // Reached only when no main window is open (each main window registers its own handler later).
        private bool Handler_ShowOptions(object sender, MsgShowOptions showOptions)
        {
            IAppFacilitiesService facilities = Services.Locate<IAppFacilitiesService>();
            // StartPage picks the options page shown first; the settings come from the
            // application's facilities service.
            OptionsParams optionsParams = new OptionsParams(showOptions.Document, facilities.AppSettings, facilities.UserSettings)
            {
                OptionPageStart = showOptions.StartPage
            };
            ViewMacros.ActionShowOptions(sender, Services.Locate<IViewManagerService>(), facilities, optionsParams);
            return true;
        }

        private bool Handler_ShowAbout(object sender, MsgShowAbout showAbout)
        {
            // The text comes from the product service, which for this program combines the
            // assembly version with a one-line description.
            MessageBox.Show(Services.Locate<IAppProductService>().GetAboutText(), "About", MessageBoxButton.OK, MessageBoxImage.Information);
            return true;
        }

        private bool Handler_ShowCheckLicense(object sender, MsgShowCheckLicense checkLicense)
        {
            ShowLicences("Licence");
            return true;
        }

        private bool Handler_ShowManageLicenses(object sender, MsgShowManageLicenses manageLicenses)
        {
            ShowLicences("Manage Licences");
            return true;
        }

        private static void ShowLicences(string strTitle)
        {
            IAppLicenseService licenses = Services.Locate<IAppLicenseService>();
            // A missing primary licence is reported as running unlicensed; otherwise the licence's
            // text form is shown.
            string strText = licenses.PrimaryLicense == null
                ? "No licence is held: the program runs unlicensed."
                : "Licence held: " + licenses.PrimaryLicense;
            MessageBox.Show(strText, strTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private bool Handler_ShowCheckNetwork(object sender, MsgShowCheckNetwork checkNetwork)
        {
            // The check runs synchronously on the UI thread. Any status other than Online is shown
            // with a warning icon.
            InternetStatus status = Services.Locate<ITrafficMonitorService>().CheckConnection();
            MessageBox.Show("Internet connection: " + status + ".", "Network", MessageBoxButton.OK,
                status == InternetStatus.Online ? MessageBoxImage.Information : MessageBoxImage.Warning);
            return true;
        }

        // Not taken when there is no update service: the sender would otherwise turn to that service.
        private bool Handler_ShowCheckVersion(object sender, MsgShowCheckVersion checkVersion)
        {
            bool bHaveUpdater = Services.TryLocate<IAppUpdateService>() != null;
            // When the entry assembly is unknown, the version part is empty and the text reads
            // "Version .".
            MessageBox.Show("Version " + Assembly.GetEntryAssembly()?.GetName().Version
                + (bHaveUpdater ? "." : ".\n\nThere is no update service: newer versions are not looked for."),
                "Version", MessageBoxButton.OK, MessageBoxImage.Information);
            return bHaveUpdater;
        }
    }
}
