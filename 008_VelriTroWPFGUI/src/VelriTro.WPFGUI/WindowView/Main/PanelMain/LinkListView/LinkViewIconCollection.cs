/*
 * Holds LinkViewIcon items kept in step with LinkView models and connects them to a
 * LocalImageCache. Items ask for bitmaps through FetchImage. When the cache raises
 * ImageStateChanged, the collection queues a pass over all items on the UI dispatcher so each can
 * compare the changed path with its own. The collection also copies a virtualised list's selection
 * changes into the items' IsSelected flags, and empties the image cache when the list is cleared.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.WPFGUI.WindowView.Main.PanelMain.LinkListView.Events;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain.LinkListView
{
	public class LinkViewIconCollection : BoundItemCollectionSelectSync<long, LinkView, LinkViewIcon>
	{
		private LocalImageCache _localImageCache;

		public LinkViewIconCollection(Func<LinkView, LinkViewIcon> funcCreateDest)
			: base(funcCreateDest)
		{
		}

		public LocalImageCache ImageCache
		{
			get { return (_localImageCache); }
			set
			{
				// Assigning the same cache again leaves the subscription alone. A replacement
				// first unsubscribes from the old cache, so a replaced cache no longer triggers
				// refreshes and no cache holds this handler twice.
				if (!Equals(_localImageCache, value))
				{
					if (_localImageCache != null)
					{
						_localImageCache.ImageStateChanged -= _localImageCache_ImageStateChanged;
					}
					_localImageCache = value;
					if (_localImageCache != null)
					{
						_localImageCache.ImageStateChanged += _localImageCache_ImageStateChanged;
					}
				}
			}
		}

		/// <summary>
		/// Brings the items' selection in step with a virtualised list's selection change.
		/// </summary>
		public void UpdateVirtualisedViewItems(IEnumerable<LinkViewIcon> added, IEnumerable<LinkViewIcon> removed)
		{
			foreach (LinkViewIcon linkViewIcon in added)
				linkViewIcon.IsSelected = true;
			foreach (LinkViewIcon linkViewIcon in removed)
				linkViewIcon.IsSelected = false;
		}

		/// <summary>
		/// Sets the selection of every item not in items.
		/// </summary>
		public void UpdateViewItemsNotIn(IEnumerable<LinkViewIcon> items, bool bSelected)
		{
			// A set makes each membership check constant time; for example, with 100 items and 3
			// of them in items, the other 97 get bSelected.
			HashSet<LinkViewIcon> setItems = new HashSet<LinkViewIcon>(items);
			foreach (LinkViewIcon linkViewIcon in this)
			{
				if (!setItems.Contains(linkViewIcon))
					linkViewIcon.IsSelected = bSelected;
			}
		}

		internal BitmapImage FetchImage(LinkViewIcon item, bool iconImage, ref ImageCacheState cacheState)
		{
			if (_localImageCache != null)
			{
				return (_localImageCache.FetchImage(item, iconImage, ref cacheState));
			}
			// With no cache attached, nothing is fetched and cacheState is left unchanged.
			return (null);
		}

		protected override void OnListClearing()
		{
			// Clearing the cache along with the list means re-added links start from idle entries
			// and fetch again.
			if (_localImageCache != null)
				_localImageCache.Clear();

			base.OnListClearing();
		}

		private void _localImageCache_ImageStateChanged(object sender, ImageStateChangedEventArgs e)
		{
			// The event can come from the fetch completion callback, so RefreshImages is queued on
			// the application dispatcher, where the items and their bindings live; BeginInvoke
			// returns without waiting.
			Action updateAction = () => RefreshImages(e.ImagePath, e.CacheState);
			Application.Current.Dispatcher.BeginInvoke(updateAction);
		}

		private void RefreshImages(string imagePath, ImageCacheState cacheState)
		{
			foreach (LinkViewIcon linkViewIcon in this)
			{
				linkViewIcon.CheckImageState(imagePath, cacheState);
			}
		}
	}
}
