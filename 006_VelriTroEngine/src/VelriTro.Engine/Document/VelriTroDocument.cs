using System;
using System.Collections.Generic;

using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;

using VelriTro.Engine.Actions.Read;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.AsyncOperation.OnlineCheck;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Constant;
using VelriTro.Engine.Helper;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Document
{
    /// <summary>
    /// One open VelriTro document: its store, background exchanges, link checking and secrets.
    /// </summary>
    public class VelriTroDocument
    {
        /// <summary>Link count above which an unlicensed document is a large start (see DocumentCapabilities).</summary>
        public const int LARGE_START_LINKS = 500;

        /// <summary>
        /// Guards _bClosed, _linkCheckManager, _openedStorages and the link count fields, which are
        /// written from background callbacks.
        /// </summary>
        private readonly object _syncObject = new object();
        /// <summary>
        /// Clones handed out by OpenLinkStorage; each is disposed by Close.
        /// </summary>
        private readonly List<IVelriTroStorage> _openedStorages = new List<IVelriTroStorage>();

        private bool _bClosed;
        private string _strFileName;
        private IVelriTroStorage _linkerStorage;
        private AsyncExchangeUpdate _asyncUpdate;
        private AsyncExchangeRead _asyncRead;
        private LinkCheckManager _linkCheckManager;
        private SecretManager _secretManager;

        private int? _linkCount;
        private bool _bLinkCountFetched;
        private bool _bLargeStart;

        /// <summary>
        /// A null storage is rejected, but fileName may be null.
        /// </summary>
        public VelriTroDocument(string fileName, IVelriTroStorage linkerStorage)
        {
            if (linkerStorage == null)
            {
                throw new ArgumentNullException(nameof(linkerStorage));
            }

            _strFileName = fileName;
            _linkerStorage = linkerStorage;
            _asyncUpdate = new AsyncExchangeUpdate(this);
            _asyncRead = new AsyncExchangeRead(this);
            _secretManager = new SecretManager(linkerStorage);
        }

        /// <summary>Raised (on a background thread) when LinkCount has been fetched anew.</summary>
        public event EventHandler LinkCountChanged;

        /// <summary>File the document was opened from (null when not known).</summary>
        public string FileName
        {
            get { return _strFileName; }
        }

        public IVelriTroStorage VelriTroStorage
        {
            get { return _linkerStorage; }
        }

        public AsyncExchangeUpdate AsyncUpdate
        {
            get { return _asyncUpdate; }
        }

        public AsyncExchangeRead AsyncRead
        {
            get { return _asyncRead; }
        }

        public SecretManager Secrets
        {
            get { return _secretManager; }
        }

        /// <summary>True for the Landing Zone document (fewer check threads, no feed checks); set before LinkCheckManager is first used.</summary>
        public bool LandingZone { get; set; }

        /// <summary>Licence mode the document runs under; unlicensed unless the application sets another.</summary>
        public ApplicationMode ApplicationMode { get; set; }

        /// <summary>True when the first link count fetched was above LARGE_START_LINKS.</summary>
        public bool LargeStart
        {
            get { lock (_syncObject) { return _bLargeStart; } }
        }

        /// <summary>Total links of the document, null until fetched (StartFetchLinkCount).</summary>
        public int? LinkCount
        {
            get { lock (_syncObject) { return _linkCount; } }
        }

        /// <summary>Background link checker of the document, created on first use.</summary>
        public LinkCheckManager LinkCheckManager
        {
            get
            {
                lock (_syncObject)
                {
                    // Never created after Close, so this returns null once the document is closed.
                    if (_linkCheckManager == null && !_bClosed)
                    {
                        _linkCheckManager = new LinkCheckManager(this);
                        // Settings are loaded under the lock, before any other caller can see the
                        // new checker.
                        LoadLinkCheckSettings(_linkCheckManager);
                    }

                    return _linkCheckManager;
                }
            }
        }

        /// <summary>Starts fetching the total link count in the background; LinkCountChanged follows.</summary>
        public void StartFetchLinkCount()
        {
            if (_bClosed)
            {
                return;
            }

            _asyncRead.StartFetchTotalLinkCount(tracker =>
            {
                // A null tracker or result leaves the count unchanged and raises no event.
                FetchTotalLinkCountResult result = tracker?.Result;
                if (result == null)
                {
                    return;
                }

                lock (_syncObject)
                {
                    _linkCount = result.LinkCount;
                    // Only the first fetch sets LargeStart; later fetches update LinkCount only.
                    // For example, a first count of 501 gives true, and a null count counts as 0.
                    if (!_bLinkCountFetched)
                    {
                        _bLinkCountFetched = true;
                        _bLargeStart = result.LinkCount.GetValueOrDefault(0) > LARGE_START_LINKS;
                    }
                }

                // Raised after the lock is released, so handlers can read LinkCount without
                // running inside _syncObject.
                LinkCountChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>Runs the link checker when the document may be updated, stops it otherwise.</summary>
        public void StartServices()
        {
            LinkCheckManager linkCheckManager = this.LinkCheckManager;
            // Null once the document is closed.
            if (linkCheckManager == null)
            {
                return;
            }

            // The checker runs only when the document may be updated, and is stopped otherwise. It
            // is woken afterwards either way.
            linkCheckManager.StartService(this.CanUpdate());
            linkCheckManager.WakeService();
        }

        /// <summary>Records that a link was opened in a browser.</summary>
        public void LinkClicked(LinkURL linkURL, string browserID)
        {
            if (linkURL == null || _linkerStorage == null)
            {
                return;
            }

            _linkerStorage.LinkClicked(linkURL, browserID);
        }

        /// <summary>Link storage on a connection of its own, closed with the document.</summary>
        public ILinkStorage OpenLinkStorage()
        {
            // Null once Close has released the main storage.
            IVelriTroStorage storage = _linkerStorage?.Clone();
            if (storage == null)
            {
                return null;
            }

            lock (_syncObject)
            {
                // Tracked so Close disposes the clone together with the document.
                _openedStorages.Add(storage);
            }

            return storage.LinkEditStorage;
        }

        /// <summary>Reads a document setting (general settings of the store).</summary>
        public T GetSetting<T>(string strName, T tDefault)
        {
            if (_linkerStorage == null)
            {
                return tDefault;
            }

            return SettingStoreHelper.GetValue<T>(_linkerStorage.SettingsStorage, SettingType.General, strName, tDefault);
        }

        /// <summary>Writes a document setting (general settings of the store).</summary>
        public bool UpdateSetting<T>(string strName, T tValue)
        {
            if (_linkerStorage == null)
            {
                return false;
            }

            return SettingStoreHelper.SetValue<T>(_linkerStorage.SettingsStorage, SettingType.General, strName, tValue);
        }

        /// <summary>Applies the document's stored settings (link checking) to the running document, and wakes the checker to them.</summary>
        public void LoadSettings()
        {
            LinkCheckManager linkCheckManager = this.LinkCheckManager;
            if (linkCheckManager != null)
            {
                LoadLinkCheckSettings(linkCheckManager);
                linkCheckManager.WakeService();
            }
        }

        /// <summary>Stores the running document's settings (link checking) in the document.</summary>
        public void SaveSettings()
        {
            LinkCheckManager linkCheckManager;
            // Reads the field rather than the property, so saving never creates a checker.
            lock (_syncObject)
            {
                linkCheckManager = _linkCheckManager;
            }

            if (linkCheckManager == null)
            {
                return;
            }

            UpdateSetting("LinkCheck/NewEnabled", linkCheckManager.LinkCheckNewEnabled);
            UpdateSetting("LinkCheck/NewPeriod", linkCheckManager.CheckWindowNew.Period);
            UpdateSetting("LinkCheck/NewStart", linkCheckManager.CheckWindowNew.Start);
            UpdateSetting("LinkCheck/NewEnd", linkCheckManager.CheckWindowNew.End);
            UpdateSetting("LinkCheck/BackgroundEnabled", linkCheckManager.LinkCheckBackgroundEnabled);
            // Stored as whole days, e.g. 14.6 days is saved as 15. Loading raises 0 or less to 1.
            UpdateSetting("LinkCheck/BackgroundLapse", (int)Math.Round(linkCheckManager.LinkCheckBackgroundLapse.TotalDays));
            UpdateSetting("LinkCheck/BackgroundPeriod", linkCheckManager.CheckWindowBackground.Period);
            UpdateSetting("LinkCheck/BackgroundStart", linkCheckManager.CheckWindowBackground.Start);
            UpdateSetting("LinkCheck/BackgroundEnd", linkCheckManager.CheckWindowBackground.End);
            UpdateSetting("LinkCheck/ImageDownload", linkCheckManager.ImageDownloadEnabled);
        }

        /// <summary>Stops the background work and releases the store.</summary>
        public void Close()
        {
            LinkCheckManager linkCheckManager;
            List<IVelriTroStorage> openedStorages;

            lock (_syncObject)
            {
                // A second Close is a no-op.
                if (_bClosed)
                {
                    return;
                }

                // State is taken and cleared under the lock; the actual disposal runs outside it.
                _bClosed = true;
                linkCheckManager = _linkCheckManager;
                _linkCheckManager = null;
                openedStorages = new List<IVelriTroStorage>(_openedStorages);
                _openedStorages.Clear();
            }

            if (linkCheckManager != null)
            {
                // The service is stopped before the checker is disposed.
                linkCheckManager.StartService(false);
                (linkCheckManager as IDisposable)?.Dispose();
            }

            _asyncUpdate?.Dispose();
            _asyncRead?.Dispose();
            _secretManager?.Close();

            foreach (IVelriTroStorage storage in openedStorages)
            {
                storage.Dispose();
            }

            // The main storage is released last, after the checker, exchanges, secrets and clones
            // built on this document.
            _linkerStorage?.Dispose();
            _linkerStorage = null;
        }

        private void LoadLinkCheckSettings(LinkCheckManager linkCheckManager)
        {
            linkCheckManager.LinkCheckNewEnabled = GetSetting("LinkCheck/NewEnabled", true);
            // Defaults: period None, with a window from 09:00 to 17:00.
            linkCheckManager.CheckWindowNew = new AsyncOperation.OnlineCheck.Extras.CheckWindow(
                GetSetting("LinkCheck/NewPeriod", CheckPeriod.None),
                GetSetting("LinkCheck/NewStart", new TimeSpan(9, 0, 0)),
                GetSetting("LinkCheck/NewEnd", new TimeSpan(17, 0, 0)));

            linkCheckManager.LinkCheckBackgroundEnabled = GetSetting("LinkCheck/BackgroundEnabled", true);
            // The stored value is whole days and defaults to 15; anything below 1 becomes 1 day.
            linkCheckManager.LinkCheckBackgroundLapse = TimeSpan.FromDays(Math.Max(1, GetSetting("LinkCheck/BackgroundLapse", 15)));
            linkCheckManager.CheckWindowBackground = new AsyncOperation.OnlineCheck.Extras.CheckWindow(
                GetSetting("LinkCheck/BackgroundPeriod", CheckPeriod.None),
                GetSetting("LinkCheck/BackgroundStart", new TimeSpan(9, 0, 0)),
                GetSetting("LinkCheck/BackgroundEnd", new TimeSpan(17, 0, 0)));

            linkCheckManager.ImageDownloadEnabled = GetSetting("LinkCheck/ImageDownload", true);
        }
    }
}
