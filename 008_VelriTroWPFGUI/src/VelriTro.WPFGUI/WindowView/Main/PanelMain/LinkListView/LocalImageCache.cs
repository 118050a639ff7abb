/*
 * Caches bitmaps by image path and starts asynchronous downloads for missing ones through an
 * AsyncExchangeRead. Links that share a path share one CacheEntry, so one download serves them
 * all. FetchImage returns a held image or, for an idle entry, marks it as downloading and starts a
 * fetch. Cache_LoadComplete stores the results and raises ImageStateChanged, which the owning
 * collection turns into item refreshes. One lock guards both the dictionary and the event
 * delegate, and both the handlers and the fetch start are called outside it.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.Actions.Read;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using VelriTro.WPFGUI.WindowView.Main.PanelMain.LinkListView.Events;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain.LinkListView
{
	public class LocalImageCache
	{
		private readonly AsyncExchangeRead _asyncExchange;
		private readonly object _objLock = new object();
		private readonly Dictionary<string, CacheEntry> _dictImages = new Dictionary<string, CacheEntry>();
		/// <summary>
		/// Backing delegate for ImageStateChanged; adding, removing and reading all take _objLock.
		/// </summary>
		private event ImageStateChangedEventHandler _evntImageStateChanged;

		public LocalImageCache(AsyncExchangeRead iconExchange)
		{
			_asyncExchange = iconExchange;
		}

		public event ImageStateChangedEventHandler ImageStateChanged
		{
			add
			{
				lock (_objLock)
				{
					_evntImageStateChanged += value;
				}
			}
			remove
			{
				lock (_objLock)
				{
					_evntImageStateChanged -= value;
				}
			}
		}

		protected virtual void OnImageStateChanged(string iconPath, ImageCacheState cacheState)
		{
			// The delegate is copied under the lock and invoked after it, so handlers run without
			// holding the lock and a concurrent remove cannot change the delegate being called.
			ImageStateChangedEventHandler eventImageStateChanged;
			lock (_objLock)
			{
				eventImageStateChanged = _evntImageStateChanged;
			}
			if (eventImageStateChanged != null)
				eventImageStateChanged(this, new ImageStateChangedEventArgs(iconPath, cacheState));
		}

		public BitmapImage FetchImage(LinkViewIcon linkFetch, bool iconImage, ref ImageCacheState cacheState)
		{
			// When the model says not to try, this returns null without touching the cache or
			// cacheState.
			if (!linkFetch.Model.ShouldTryFetchImage(iconImage))
				return null;

			BitmapImage bitmapImage = null;
			LinkURL linkURL = null;

			string imagePath = iconImage ? linkFetch.Model.IconImagePath : linkFetch.Model.PageImagePath;

			lock (_objLock)
			{ 
				// Example: the first call for a path creates an idle entry, marks it
				// DownloadingImage and starts one fetch. A second link with that path then sees
				// DownloadingImage and gets null with no new fetch, unless its own state is
				// AssessedAsAvailable.
				CacheEntry cacheEntry = Cache_LoadImage(imagePath);
				if (cacheEntry.HaveImage())
				{
					bitmapImage = cacheEntry.Image;
				}
				else if ((cacheEntry.CacheState == ImageCacheState.CacheIdle) || (cacheState == ImageCacheState.AssessedAsAvailable))
				{
					// this accomodates the target changing e.g. download down but still available to be fetched
					cacheEntry.CacheState = ImageCacheState.DownloadingImage;

					linkURL = new LinkURL(linkFetch.Model);
				}
				// The caller's state becomes the entry's state, for example DownloadingImage or
				// GotImage; callers pass their own state field, so this write raises no
				// notification.
				cacheState = cacheEntry.CacheState;
			}
			if (linkURL != null)
				_asyncExchange.StartFetchImage(linkURL, true, Cache_LoadComplete);
			return bitmapImage;
		}

		public void Clear()
		{
			lock (_objLock)
			{
				// Drops every entry, though bitmaps already held by items stay with them. A
				// download still running at that point finds no entry in Cache_LoadComplete and is
				// ignored.
				_dictImages.Clear();
			}
		}

		/// <summary>
		/// Must be called with _objLock held, because it reads from and adds to the dictionary.
		/// </summary>
		private CacheEntry Cache_LoadImage(string imagePath)
		{
			CacheEntry cacheEntry;
			if (!_dictImages.TryGetValue(imagePath, out cacheEntry))
			{
				cacheEntry = new CacheEntry();
				cacheEntry.CacheState = ImageCacheState.CacheIdle;
				_dictImages.Add(imagePath, cacheEntry);
			}
			return (cacheEntry);
		}

		private void Cache_LoadComplete(ITracker<FetchImageResult> tracker)
		{
			ImageStateChangedEventHandler eventImageStateChanged = null;
			ImageCacheState cacheState = ImageCacheState.CacheIdle;
			// Results are matched to entries by the URL's FullPath, so only a result whose path
			// equals a key stored by FetchImage updates the cache.
			FetchImageResult fetchImageResult = tracker.Result;
			lock (_objLock)
			{
				CacheEntry cacheEntry = null;
				foreach (OnlineImage onlineImage in fetchImageResult.ImageData)
				{
					if (_dictImages.TryGetValue(onlineImage.ImageURL.FullPath, out cacheEntry))
					{
						// A result with an image moves its entry to GotImage, and a FileLossing
						// result moves it to DownloadRejected once. Any other result leaves the
						// entry as DownloadingImage and by itself raises nothing.
						if (onlineImage.HaveImage)
						{
							cacheEntry.UpdateImage(onlineImage);
							cacheEntry.CacheState = ImageCacheState.GotImage;
							cacheState = ImageCacheState.GotImage;
							eventImageStateChanged = _evntImageStateChanged;
						}
						else if ((onlineImage.ImageStatus == ImageOnlineState.FileLossing) && (cacheEntry.CacheState != ImageCacheState.DownloadRejected))
						{
							cacheEntry.CacheState = ImageCacheState.DownloadRejected;
							cacheState = ImageCacheState.DownloadRejected;
							eventImageStateChanged = _evntImageStateChanged;
						}
					}
				}
			}
			// Handlers run after the lock is released, and only if some entry changed state.
			if (eventImageStateChanged != null)
			{
				foreach (OnlineImage onlineImage in fetchImageResult.ImageData)
				{
					// these all reference the same cache entry so they all take on the same state
					eventImageStateChanged(this, new ImageStateChangedEventArgs(onlineImage.ImageURL.FullPath, cacheState));
				}
			}
		}
	}
}
