using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Interfaces;

namespace VelriTro.WPFGUI.Services
{
    /// <summary>The program's open main windows (their view models, the document sources), as the view manager has them.</summary>
    public class VelriTroWindowManagerService : IVelriTroWindowManagerService
    {
        private List<IDocumentSource> _openWindows = new List<IDocumentSource>();

        public ReadOnlyCollection<IDocumentSource> OpenWindows
        {
            get
            {
                CheckOpenWindows();
                return _openWindows.AsReadOnly();
            }
        }

        /// <summary>How many times the list of open windows has changed.</summary>
        public int OpenWindowChangeCount { get; private set; }

        private static IViewManagerService ViewManager => ZoneApplication.Current.Services.Locate<IViewManagerService>();

        /// <summary>True when an open window holds that document file.</summary>
        public bool IsOpen(string fileName)
        {
            return OpenWindows.Any(window => string.Equals(window.VelriTroDocument?.FileName, fileName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Takes the open windows from the view manager again.</summary>
        public void RefreshWindowLists()
        {
            _openWindows = ViewManager.IterateViewModels<IDocumentSource>().ToList();
            OpenWindowChangeCount++;
        }

        /// <summary>Refreshes the list when the open windows are no longer those it holds.</summary>
        public void CheckOpenWindows()
        {
            if (!ViewManager.IterateViewModels<IDocumentSource>().SequenceEqual(_openWindows))
            {
                RefreshWindowLists();
            }
        }

        public void CloseAllWindows()
        {
            foreach (IDocumentSource window in OpenWindows)
            {
                ViewManager.FindModelsView<Window>(window)?.Close();
            }

            CheckOpenWindows();
        }
    }
}
