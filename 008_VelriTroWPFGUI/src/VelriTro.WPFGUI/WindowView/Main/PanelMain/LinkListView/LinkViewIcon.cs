/*
 * Wraps a LinkView for display in a link list and adds lazily loaded icon and page bitmaps, a
 * short published-time label and flags for bindings. The bitmaps come from the owning
 * LinkViewIconCollection, which asks its image cache; until an image arrives the getters return
 * null. When the cache reports a state change, the collection calls CheckImageState, which updates
 * ImageIconStatus or ImagePageStatus. Reaching AssessedAsAvailable or GotImage drops the stored
 * bitmap and raises PropertyChanged, so the binding reads the getter again and fetches afresh.
 * Model property changes feed into the derived properties in the same way.
 */
using System;
using System.Windows.Media.Imaging;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Composite;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain.LinkListView
{
	public class LinkViewIcon : ItemEditSync<long, LinkView>, IIdenifiable<long>
	{
		private BitmapImage _imageIcon;
		/// <summary>
		/// FetchImage writes this field directly through ref, which bypasses the ImageIconStatus
		/// setter and its notifications; the same holds for _imagePageState.
		/// </summary>
		private ImageCacheState _imageIconState;
		private BitmapImage _imagePage;
		private ImageCacheState _imagePageState;
		/// <summary>
		/// Cached label; null means it has not been built yet.
		/// </summary>
		private string _publishedName;

		public LinkViewIcon(LinkView tModel)
			: base(tModel)
		{
		}

		public long ID
		{
			get { return (Model.ID); }
		}

		public LinkView Link
		{
			get { return (Model); }
		}

		public BitmapImage IconImage
		{
			get  
			{
				// Fetches only while no bitmap is held; without an owning collection the getter
				// returns null and tries again on the next read.
				if (_imageIcon == null)
				{
					LinkViewIconCollection collectionIcon = LocalOwner<LinkViewIconCollection>();
					if (collectionIcon != null)
						_imageIcon = collectionIcon.FetchImage(this, true, ref _imageIconState);
				}
				return (_imageIcon);
			}
		}

		public BitmapImage PageImage
		{
			get
			{
				if (_imagePage == null)
				{
					LinkViewIconCollection collectionIcon = LocalOwner<LinkViewIconCollection>();
					if (collectionIcon != null)
						_imagePage = collectionIcon.FetchImage(this, false, ref _imagePageState);
				}
				return (_imagePage);
			}
		}

		/// <summary>
		/// ShowPageImage and HidePageImage always return opposite values.
		/// </summary>
		public bool ShowPageImage
		{
			get { return (!string.IsNullOrEmpty(Model.PageImagePath)); }
		}

		public bool HidePageImage
		{
			get { return (string.IsNullOrEmpty(Model.PageImagePath)); }
		}

		public string PublishedName
		{
			get
			{
				if (_publishedName == null)
				{
					_publishedName = MakePublishedName();
				}
				return (_publishedName);
			}
		}

		public bool ShowPublishedName
		{
			get { return (Model.Published.HasValue); }
		}

		public bool HasDescription
		{
			get { return (!string.IsNullOrEmpty(Model.Description)); }
		}

		// WARNING: ImageIconState and FetchImage might call set on the same item through SetAndNotify
		private ImageCacheState ImageIconStatus
		{
			get { return (_imageIconState); }
			set
			{
				// The switch runs only when SetAndNotify reports a change, so assigning the same
				// state again does nothing. Only AssessedAsAvailable and GotImage clear the bitmap
				// and raise IconImage; any other state leaves the current image in place.
				if (SetAndNotify(ref _imageIconState, value, "ImageIconStatus"))
				{
					switch (_imageIconState)
					{
						case ImageCacheState.AssessedAsAvailable:
							_imageIcon = null;
							RaisePropertyChanged("IconImage");
							break;
						case ImageCacheState.DownloadingImage:
							break;
						case ImageCacheState.GotImage:
							_imageIcon = null;
							RaisePropertyChanged("IconImage");
							break;
						case ImageCacheState.DownloadRejected:
							break;
						case ImageCacheState.NoImageAvaliable:
							break;
						default:
							break;
					}
				}
			}
		}

		// WARNING: ImagePageState and FetchImage might call set on the same item through SetAndNotify
		private ImageCacheState ImagePageStatus
		{
			get { return (_imagePageState); }
			set
			{
				// Works like ImageIconStatus, but also raises ShowPageImage and HidePageImage
				// along with PageImage.
				if (SetAndNotify(ref _imagePageState, value, "ImagePageStatus"))
				{
					switch (_imagePageState)
					{
						case ImageCacheState.AssessedAsAvailable:
							_imagePage = null;
							RaisePropertyChanged("ShowPageImage");
							RaisePropertyChanged("HidePageImage");
							RaisePropertyChanged("PageImage");
							break;
						case ImageCacheState.DownloadingImage:
							break;
						case ImageCacheState.GotImage:
							_imagePage = null;
							RaisePropertyChanged("ShowPageImage");
							RaisePropertyChanged("HidePageImage");
							RaisePropertyChanged("PageImage");
							break;
						case ImageCacheState.DownloadRejected:
							break;
						case ImageCacheState.NoImageAvaliable:
							break;
						default:
							break;
					}
				}
			}
		}

		internal void CheckImageState(string imagePath, ImageCacheState cacheState)
		{
			// The comparison ignores case, and one path can match both the icon and the page
			// image, which then both update. A side that already holds a bitmap is skipped.
			if (string.Equals(Model.IconImagePath, imagePath, StringComparison.OrdinalIgnoreCase) && (_imageIcon == null))
				ImageIconStatus = cacheState;

			if (string.Equals(Model.PageImagePath, imagePath, StringComparison.OrdinalIgnoreCase) && (_imagePage == null))
				ImagePageStatus = cacheState;
		}

		protected override void OnModelPropertyChanged(string propertyName)
		{
			// Model changes are ignored while the item has no owning collection.
			if (LocalOwner<LinkViewIconCollection>() != null)
			{
				switch (propertyName)
				{
					case "Description":
						RaisePropertyChanged("HasDescription");
						break;
					case "Published":
						_publishedName = null;
						RaisePropertyChanged("PublishedName");
						RaisePropertyChanged("ShowPublishedName");
						break;
					case "IconImageStatus":
					case "IconImagePath":
						// A new path or status sets the state again from the model;
						// AssessedAsAvailable clears the bitmap so the next read fetches it.
						ImageIconStatus = ModelCacheStatus(true);
						break;
					case "PageImageStatus":
					case "PageImagePath":
						ImagePageStatus = ModelCacheStatus(false);
						break;
				}
			}
		}

		private ImageCacheState ModelCacheStatus(bool iconImage)
		{
			if (Model.ShouldTryFetchImage(iconImage))
				return (ImageCacheState.AssessedAsAvailable);
			else
				return (ImageCacheState.NoImageAvaliable);
		}

		private string MakePublishedName()
		{
			if (!Model.Published.HasValue)
				return (string.Empty);
			DateTime timePublished = Model.Published.Value;
			DateTime timeNow = DateTime.Now;
			TimeSpan timeSpan = timeNow - timePublished;

			// Example with now at Tuesday 14:00: published Tuesday 09:30 gives "09:30". Monday
			// 20:00 is only 18 hours ago but falls on another weekday, so it gives the day-name
			// form, such as "Mon 20:00". The previous Wednesday 09:30, over 6 days back, gives
			// yyyy-MM-dd. Day names follow the current culture.
			if ((timeSpan.TotalDays < 1.0) && (timePublished.DayOfWeek == timeNow.DayOfWeek))
				return (timePublished.ToString("HH:mm"));
			else if (timeSpan.TotalDays < 6.0)
				return (timePublished.ToString("ddd HH:mm"));
			else
				return (timePublished.ToString("yyyy-MM-dd"));
		}
	}
}
