namespace VelriTro.WPFGUI.Macro {
    using WelmeLio.ApplicationCore.Boot.Interfaces;
    using WelmeLio.ApplicationCore.WPF.Banner.Helper;
    using WelmeLio.Core.Architecture.ZoneManager;
    using WelmeLio.Core.Settings;
    using WelmeLio.Core.WPFGUI.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using VelriTro.Engine.Document;
    using VelriTro.Engine.Document.FileCache;
    using VelriTro.Storage.Chrome.Persistence;
    using VelriTro.Storage.FireFox.Persistence;
    using VelriTro.WPFGUI.Contract;
    using VelriTro.WPFGUI.Messages;
    using VelriTro.WPFGUI.WindowView.Import;
    using VelriTro.WPFGUI.WindowView.Import.Params;
    using VelriTro.WPFGUI.WindowView.Main;
    using VelriTro.WPFGUI.WindowView.FileRecover;
    using VelriTro.WPFGUI.WindowView.FileRecover.Params;
    using VelriTro.WPFGUI.WindowView.Options;
    using VelriTro.WPFGUI.WindowView.Options.Params;
    using ImportSource = VelriTro.Engine.Exchange.ImportSource;
    using VelriTro.Storage.Chrome.Contract.Constants;
    using VelriTro.WPFGUI.Constant;
    using WelmeLio.Core.MVVM.ViewModel;
    using WelmeLio.Core.MVVM;
    using System.IO;
    using VelriTro.Engine.Actions.Update.NewDocument;
    using WelmeLio.Core.IO.Extentions;
    using VelriTro.Engine.Exchange.Constant;
    using VelriTro.Storage.Contract.Constant;
    using VelriTro.Engine.Constant;
    using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
    using VelriTro.Engine.Function.AutoFile;
    using VelriTro.Engine.Function.AutoFile.Constants;

    public static class ViewMacros {
        /// <summary>
        /// Document settings are saved before the dialog so it starts from the current values. They
        /// are reloaded only when the dialog returns true, so a cancel leaves the open document as
        /// it was.
        /// </summary>
        public static bool ActionShowOptions(object sender, IViewManagerService viewManager, IAppFacilitiesService facilitiesService, OptionsParams optionsParams) {
            if (optionsParams.Document != null) {
                optionsParams.Document.SaveSettings();
            }

            var windowOptionsResult = viewManager.ShowViewInline<WindowOptionsModel>(sender as BaseViewModel,
                re => {
                    re.Parameters = optionsParams;
                });

            // Only an explicit true applies the changes; false and null both return false.
            if (windowOptionsResult == true) {
                if (optionsParams.Document != null) {
                    optionsParams.Document.LoadSettings();
                }

                var landingZone = DocumentMacrosLZ.LandingZone;
                if (landingZone != null) {
                    // Settings are applied to the landing zone before its services start, so the
                    // services run with the new values.
                    DocumentMacros.ApplySettings(landingZone, facilitiesService.UserSettings.GotoPath("LandingZone"));
                    landingZone.StartServices();
                }

                var resourceService = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();
                // OS startup registration is resynced from the user setting, which defaults to
                // false when absent.
                resourceService.SyncOSStartupMode(facilitiesService.UserSettings.GetValue<bool>("Application/StartWithOS", false));
                resourceService.ResetBrowsers();

                // Settings are saved last, after every consumer above has applied them.
                facilitiesService.SaveSettings();
                return true;
            }

            return false;
        }
    }

    public static class LifeTimeMaintainanceMacros {
        private const string LastFileAutoOpen = "Application/LastFileAutoOpen";
        /// <summary>
        /// LastFileAutoOpen acts as a one-shot flag. When true it becomes
        /// StartupFileMode.LastFileOpened, and in every case its value is cleared.
        /// </summary>
        public static void ApplicationMaintainance() {
            IAppFacilitiesService faciltiesService = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();
            Setting settingAutoOpen = faciltiesService.UserSettings.GotoPath(LastFileAutoOpen);
            if (settingAutoOpen != null) {
                if (settingAutoOpen.GetValue<bool>(false)) {   // set the file to be opened in StartMode
                    faciltiesService.UserSettings.SetValue("Application/StartupFileMode", StartupFileMode.LastFileOpened);
                }

                settingAutoOpen.Value = null;   // no longer use the setting (resurrected next run of application)
            }

            IVelriTroResourceService wlResService = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();
            wlResService.SyncOSStartupMode(faciltiesService.UserSettings.GetValue<bool>("Application/StartWithOS", false));
        }
    }

    /// <summary>WPFGUI/Macro/IOC, Model/IOC</summary>
    /// <remarks>Handles the finding and processing of a main window model/view combination, with regards to Documents, Commands and Parameters</remarks>
    public static class DocumentFileMacros {
        /// <summary>Checks if there are any files that could be recovered, and provides a user mechanism to do so</summary>
        public static void RecoveryFiles_Check(IViewManagerService viewManager) {
            // The predicate drops files already open in a main window, so they are never offered
            // for recovery.
            List<LocalFileHandle> handlesRecovery = LocalFileHandle.FetchExisting(fileName => DocumentFileMacros.Document_IsFileOpen(viewManager, fileName));
            if (handlesRecovery.Count > 0) {
                try {
                    // Under OnLastWindowClose, closing this dialog while it is the only window
                    // would end the application. The finally block restores OnLastWindowClose even
                    // if showing or restoring throws.
                    Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

                    FileRecoverParams recoverParams = new FileRecoverParams() { ExistingHandles = handlesRecovery };
                    var recoverResult = viewManager.ShowViewInline<WindowFileRecoverModel>(null,
                        re => {
                            re.Parameters = recoverParams;
                        });

                    // Only the handles the user selected are restored, but ClearHandles below runs
                    // on every handle found, whether or not the dialog was accepted.
                    if (recoverResult == true) {   // may not have been successful
                        foreach (LocalFileHandle selected in recoverParams.SelectedHandles) {
                            selected.RestoreCachedCopy();
                        }
                    }

                    LocalFileHandle.ClearHandles(handlesRecovery);   // clear out the original references of the (names kept the same as the original file)
                }
                finally {
                    Application.Current.ShutdownMode = ShutdownMode.OnLastWindowClose;
                }
            }
        }

        public static void ExchangeFiles_Show(IViewManagerService viewManager, List<string> exchangeFiles) {
            try {
                // Same shutdown-mode guard as in recovery, restored in finally.
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

                ImportParamsExchange importParams = new ImportParamsExchange(exchangeFiles, DocumentFileMacros.Document_ListOpen(viewManager));
                // A main window without a document is preferred, otherwise any main window, and it
                // is brought forward before the import dialog shows. With no main window nothing
                // is activated.
                var mainModel = viewManager.FindView<WindowMainModel>(m => string.IsNullOrEmpty(m.CurrentDocumentFile));
                if (mainModel == null) {   // last used document will do here
                    mainModel = viewManager.FindView<WindowMainModel>(m => true);
                }

                if (mainModel != null) {
                    var mainView = viewManager.FindModelsView<WindowMain>(mainModel);
                    mainView?.Activate();
                }

                var urlFileImported = viewManager.ShowViewInline<WindowImportExchangeModel>(null,
                                     re => {
                                         re.Parameters = importParams;
                                     });
                if (urlFileImported == true) {
                    // The target document is put into a window first, and only then is the import
                    // update started on it.
                    DocumentFileMacros.Document_OpenFile(viewManager, importParams.TargetDocument);
                    importParams.StartImportUpdate(null);
                }
            }
            finally {
                Application.Current.ShutdownMode = ShutdownMode.OnLastWindowClose;
            }
        }

        /// <summary>Opens multiple windows - one for each of the file names passed.</summary>
        public static List<WindowMainModel> Document_OpenFiles(IViewManagerService viewManager, IEnumerable<string> enumFileNames, bool showError) {
            // Null input returns null, not an empty list. Names that are empty or missing add null
            // entries, so results stay aligned with the input order.
            if (enumFileNames == null) { return null; }

            List<WindowMainModel> openedModels = new List<WindowMainModel>();
            foreach (string fileName in enumFileNames) {
                openedModels.Add(Document_OpenFile(viewManager, fileName, true, showError));
            }

            return openedModels;
        }

        /// <summary>Opens a single window -/- if the file is already open it is activated and returned</summary>
        public static WindowMainModel Document_OpenFile(IViewManagerService viewManager, string strFileName, bool createVisible, bool showError) {
            // Empty names and files that do not exist return null without touching any window.
            if (string.IsNullOrEmpty(strFileName)) { return null; }
            if (!System.IO.File.Exists(strFileName)) { return null; }

            WindowMainModel mainModel = null;
            // Paths are compared case-insensitively as written, so a relative and an absolute path
            // to the same file do not match.
            mainModel = viewManager.FindView<WindowMainModel>(m =>string.Equals(m.CurrentDocumentFile, strFileName, StringComparison.CurrentCultureIgnoreCase));
            if (mainModel != null) {                                                            // check if document is already open
                viewManager.ShowViewExisting<WindowMainModel>(mainModel);                       // -- then just show it
                return mainModel;
            }

            // An empty window is reused before a new one is made. createVisible only affects a
            // newly created window.
            mainModel = viewManager.FindView<WindowMainModel>(m => string.IsNullOrEmpty(m.CurrentDocumentFile));    // check for a window not currently with a document open
            if (mainModel == null) {
                mainModel = viewManager.ShowView<WindowMainModel>(null, createVisible, model => { model.StartMode(false); });   // -- create a blank main window
            }
            else {
                viewManager.ShowViewExisting<WindowMainModel>(mainModel);                       // -- make it visible
            }

            mainModel.Document_Open(strFileName, showError);                                               // open the file within the new window
            return mainModel;
        }

        /// <summary>Opens a single window -/- if the file is already open, it is activated and returned</summary>
        public static WindowMainModel Document_OpenFile(IViewManagerService viewManager, VelriTroDocument linkerDocument) {
            if (linkerDocument == null) { return null; }

            WindowMainModel mainModel = null;
            // Matching is by reference, not file name, so only this exact document instance counts
            // as already open.
            mainModel = viewManager.FindView<WindowMainModel>(m => object.ReferenceEquals(m.VelriTroDocument, linkerDocument));
            if (mainModel != null) {                                                            // check if document is already open
                viewManager.ShowViewExisting<WindowMainModel>(mainModel);                       // -- then just show it
                return mainModel;
            }

            mainModel = viewManager.FindView<WindowMainModel>(m => string.IsNullOrEmpty(m.CurrentDocumentFile));    // check for a window not currently with a document open
            if (mainModel == null) {
                mainModel = viewManager.ShowView<WindowMainModel>(null, model => { model.StartMode(false); });   // -- create a blank main window
            }
            else {
                viewManager.ShowViewExisting<WindowMainModel>(mainModel);                       // -- make it visible
            }

            mainModel.Document_Open(linkerDocument);                                            // open the file within the new window
            return mainModel;
        }

        /// <summary>Shows the main window using the associated user start page.</summary>
        /// <param name="viewManager">The view manager.</param>
        public static WindowMainModel Document_StartPage(IViewManagerService viewManager) {
            WindowMainModel mainModel = null;

            mainModel = viewManager.FindView<WindowMainModel>(m => string.IsNullOrEmpty(m.CurrentDocumentFile));    // check for blank document
            if (mainModel == null) {   // check for new document (no document)
                // StartMode(true) applies only to a newly created window. A reused empty window is
                // just shown.
                mainModel = viewManager.ShowView<WindowMainModel>(null, model => { model.StartMode(true); });
            }
            else {
                viewManager.ShowViewExisting<WindowMainModel>(mainModel);                       // -- make it visible
            }

            return mainModel;
        }

        /// <summary>Opens a single window -/- with a new file, identified with a blank VelriTroDocument object</summary>
        public static WindowMainModel Document_NewFile(IViewManagerService viewManager, string strFileName) {
            // Only a non-empty name is required here; the file need not exist yet.
            if (string.IsNullOrEmpty(strFileName)) { return null; }

            WindowMainModel mainModel = null;

            mainModel = viewManager.FindView<WindowMainModel>(m => string.IsNullOrEmpty(m.CurrentDocumentFile));    // check for a window not currently with a document open
            if (mainModel == null) {
                mainModel = viewManager.ShowView<WindowMainModel>(null, model => { model.StartMode(false); });   // -- create a blank main window
            }
            else {
                viewManager.ShowViewExisting<WindowMainModel>(mainModel);                       // -- make it visible
            }

            mainModel.Document_New(strFileName);

            // The null-conditional skips the start when Document_New leaves the window without a
            // document.
            mainModel.VelriTroDocument?.AsyncUpdate.StartNewDocumentVALMEMEX(null);   // Assemble the reference point system references (to provide the structure for similarity matching
            return mainModel;
        }

        /// <summary>Creates a new document from the automatically generated source folders</summary>
        public static WindowMainModel Document_QuickStartFile(IViewManagerService viewManager, string fileLocation) {
            // If no window or document results, nothing is imported and the result (possibly null)
            // is returned.
            WindowMainModel mainModel = Document_NewFile(viewManager, fileLocation.GetNextAvailableFileName("My Bookmarks.linker"));
            VelriTroDocument linkerDocument = mainModel?.VelriTroDocument;
            if (linkerDocument != null) {
                List<string> listAdd = GetFouritesFiles();   // Includes personal favorites
                if (listAdd.Count > 0) {
                    // Each source starts its own asynchronous import into its own folder, and only
                    // when it found files. The favourites list always holds one entry, so that
                    // import always starts.
                    linkerDocument.AsyncUpdate.StartImportExtractDirect(listAdd, null, ImportSource.Favorites, @"Import\Favorites", true, null);
                }

                listAdd = FirefoxStorage.GetLinkFiles();
                if (listAdd.Count > 0) {
                    linkerDocument.AsyncUpdate.StartImportExtractDirect(listAdd, null, ImportSource.Firefox, @"Import\Firefox", true, null);
                }

                listAdd = ChromeStorage.GetLinkFiles(BrowserClass.Google);
                if (listAdd.Count > 0) {
                    linkerDocument.AsyncUpdate.StartImportExtractDirect(listAdd, null, ImportSource.Google, @"Import\Chrome", true, null);
                }

                listAdd = ChromeStorage.GetLinkFiles(BrowserClass.Edge);
                if (listAdd.Count > 0) {
                    linkerDocument.AsyncUpdate.StartImportExtractDirect(listAdd, null, ImportSource.Edge, @"Import\Edge", true, null);
                }

                listAdd = ChromeStorage.GetLinkFiles(BrowserClass.Brave);
                if (listAdd.Count > 0) {
                    linkerDocument.AsyncUpdate.StartImportExtractDirect(listAdd, null, ImportSource.Brave, @"Import\Brave", true, null);
                }

                listAdd = ChromeStorage.GetLinkFiles(BrowserClass.Vivaldi);
                if (listAdd.Count > 0) {
                    linkerDocument.AsyncUpdate.StartImportExtractDirect(listAdd, null, ImportSource.Vivaldi, @"Import\Vivaldi", true, null);
                }
            }

            return mainModel;
        }

        /// <summary>Utility function for returning list of current open documents over all windows.</summary>
        public static List<VelriTroDocument> Document_ListOpen(IViewManagerService viewManager) {
            // Only windows with a document contribute, in the order IterateViewModels yields them.
            List<VelriTroDocument> docsOpen = new List<VelriTroDocument>();

            IEnumerable<WindowMainModel> enumMain = viewManager.IterateViewModels<WindowMainModel>();
            foreach (WindowMainModel mdlMain in enumMain) {
                if (mdlMain.HaveDocument) {
                    docsOpen.Add(mdlMain.VelriTroDocument);
                }
            }

            return docsOpen;
        }

        /// <summary>Tests whether there is any main view model open</summary>
        public static bool Document_HasWindowOpen(IViewManagerService viewManager) {
            return viewManager.FindView<WindowMainModel>(m => true) != null;       
        }

        public static bool Document_IsFileOpen(IViewManagerService viewManager, string fileName ) {
            // Uses the same case-insensitive comparison as Document_OpenFile, so both agree on
            // which file counts as open.
            return viewManager.FindView<WindowMainModel>(m => string.Equals(m.CurrentDocumentFile, fileName, StringComparison.CurrentCultureIgnoreCase)) != null;
        }

        /// <summary>VelriTroDocument UI helper function to show messages incorrelation with main windows</summary>
        public static void Document_ShowMessage(IViewManagerService viewManager, WindowMainModel mainModel, string message) {   // utility function for showing messages from the mainModel view
            var view = viewManager.FindModelsView<WindowMain>(mainModel);
            if (view != null) {
                BannerHelper.UpdateBannerMessage(view, message);
            }
        }

        /// <summary>
        /// Returns the Favorites folder path itself, not the files in it, read afresh on each call.
        /// </summary>
        private static List<string> GetFouritesFiles() {   // Get the current Favourites folder -- it might change, though not expecting it to
            return new List<string> { Environment.GetFolderPath(Environment.SpecialFolder.Favorites) };
        }
    }
}
