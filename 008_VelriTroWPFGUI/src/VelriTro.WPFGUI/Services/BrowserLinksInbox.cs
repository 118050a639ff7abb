using System;
using System.IO;
using VelriTro.Engine.Actions.Update.Construct;
using VelriTro.Engine.Document;
using WelmeLio.Core.Architecture.Interface;

namespace VelriTro.WPFGUI.Services
{
    /// <summary>
    /// The browser inbox: the browser's native-messaging host writes each message as a file into a folder; the files there
    /// at start, and each one that arrives, are imported into the Landing Zone (the import deletes them).
    /// </summary>
    public sealed class BrowserLinksInbox : IDisposable
    {
        private readonly object _lock = new object();
        private readonly VelriTroDocument _landingZone;
        private readonly string _folder;
        private readonly Action _linksAdded;
        private readonly FileSystemWatcher _watcher;
        private bool _importing;
        private bool _importAgain;
        private bool _disposed;

        /// <summary>Watches the folder and imports what is in it; linksAdded is called (on a worker thread) when links arrived.</summary>
        public BrowserLinksInbox(VelriTroDocument landingZone, string folder, Action linksAdded)
        {
            _landingZone = landingZone;
            _folder = Directory.CreateDirectory(folder).FullName;
            _linksAdded = linksAdded;

            _watcher = new FileSystemWatcher(_folder, "*.json");
            _watcher.Created += Watcher_Changed;
            _watcher.Changed += Watcher_Changed;
            _watcher.EnableRaisingEvents = true;

            Import();
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _disposed = true;
            }

            _watcher.Dispose();
        }

        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            Import();
        }

        /// <summary>Starts an import, or asks for one more after the running one.</summary>
        private void Import()
        {
            lock (_lock)
            {
                if (_disposed)
                {
                    return;
                }

                if (_importing)
                {
                    _importAgain = true;
                    return;
                }

                _importing = true;
                _landingZone.AsyncUpdate.StartConstructBrowserLinks(_folder, string.Empty, Imported);
            }
        }

        private void Imported(ITracker<ConstructBrowserLinksResult> tracker)
        {
            if (tracker.IsSucessful() && tracker.Result.LinkCount > 0)
            {
                _linksAdded();
            }

            bool again;
            lock (_lock)
            {
                _importing = false;
                again = _importAgain;
                _importAgain = false;
            }

            if (again)
            {
                Import();
            }
        }
    }
}
