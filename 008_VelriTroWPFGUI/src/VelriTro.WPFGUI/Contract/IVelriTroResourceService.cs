/*
 * Declares a service contract that exposes shared application resources (the acquisition manager,
 * a landing-zone document, recent files and the installed and default browsers) along with
 * operations to reset browsers, close a document, look up a browser by ID, open links and sync the
 * OS startup setting.
 */
using System;
using System.Collections.Generic;
using VelriTro.Engine.AsyncOperation.OnlineAquisition;
using VelriTro.Engine.Browser;
using VelriTro.Engine.Document;
using VelriTro.Storage.Contract.Constant;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WPFGUI.Common;
using VelriTro.WPFGUI.Messages;

namespace VelriTro.WPFGUI.Contract
{
    public interface IVelriTroResourceService : IService
    {
        AquisitionManager AquisitionManager { get; }

        VelriTroDocument LandingZone { get; }

        MRUFileCollection MRUFiles { get; }

        BrowserEntry DefaultBrowser { get; }

        List<BrowserEntry> InstalledBrowsers { get; }

        DateTime LastLZLinksAdded { get; }

        void ResetBrowsers();

        void StartCloseDocument(VelriTroDocument linkerDocument);

        BrowserEntry FindBrowser(string browserId);

        /// <summary>
        /// Takes and returns sequences of OpenLinkRef; when no mode is passed, the mode defaults to
        /// LinkOpenMode.DefaultApp.
        /// </summary>
        IEnumerable<OpenLinkRef> OpenBrowserLinks(IEnumerable<OpenLinkRef> enumLinks, LinkOpenMode openMode = LinkOpenMode.DefaultApp);

        void SyncOSStartupMode(bool startWithLogin);
    }
}
