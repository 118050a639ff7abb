/*
 * View model for the quick-add link popup. Setting LinkLocation parses the text as a URL and
 * starts an async lookup of the stored link for it; if none is stored, it starts an online page
 * analysis, which in turn starts thumbnail downloads for the images it finds. Each stage's
 * completion callback is re-queued to the UI dispatcher, where the result is used only if its
 * tracker is still the current one. The tracker fields and the image tracker set drive
 * HasBackground and StoredLinkStatus, which are raised again after each step. CommandAddTextLinks
 * sends an HTML anchor for the URL to the zone mediator and then clears the location.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Error;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using VelriTro.Engine.Actions.Read;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Interface;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Result;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Constant;
using VelriTro.Engine.Helper;
using VelriTro.Engine.Mapper;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using VelriTro.WPFGUI.Constant;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Main.Interface;
using VelriTro.WPFGUI.WindowView.Shared;

namespace VelriTro.WPFGUI.WindowView.Main.PanelPopup
{
	public class PanelQuickAddModel : VelriTroDocumentViewModel, IPopupPanel
	{
		#region Constructor(s)

		public PanelQuickAddModel(ZoneBase zoneAreaParent) : base(zoneAreaParent)
		{
			// AlignModels runs only at runtime, not when the designer creates the model.
			if (!InDesignMode())
			{
				AlignModels();
			}
		}

		#endregion

		protected override void DisposeObject()
		{
			base.DisposeObject();
		}

		#region Document

		protected override void OnDocumentChanging()
		{
			base.OnDocumentChanging();
		}

		protected override void OnDocumentChanged()
		{
			// These getters read only local fields, but they are raised again so that bound status
			// indicators re-evaluate after a document switch.
			RaisePropertyChanged(()=>StoredLinkStatus);
			RaisePropertyChanged(()=>HasBackground);

			base.OnDocumentChanged();
		}

		#endregion

		#region Common Data

		/// <summary>
		/// The parsed form of _strLinkURL. It is null when LinkURL.TryParse rejects the text, and
		/// then no fetch starts.
		/// </summary>
		private LinkURL _linkUrlCurrent;
		private string _strLinkURL;

		/// <summary>
		/// _linkStored is the link as found in storage. _linkEdit is a clone of it, or a new link,
		/// and online results are merged into it.
		/// </summary>
		private LinkEdit _linkStored;
		private LinkEdit _linkEdit;

		/// <summary>
		/// Image candidates from the page analysis. Thumbnail downloads fill in their Image fields.
		/// </summary>
		private List<OnlineImage> _imageList;
		private ImageSource _bitmapImage;

		private RelayCommand _cmdAddTextLinks;

		/// <summary>
		/// Each of these is non-null while its fetch runs. Completion handlers compare against them
		/// so that stale results are ignored.
		/// </summary>
		private ITracker _trackerFetchLink;
		private ITracker _trackerFetchPage;

		/// <summary>
		/// Trackers of in-flight thumbnail downloads. A completion is processed only while its
		/// tracker is still in the set.
		/// </summary>
		private readonly HashSet<ITracker> _setImageTracker = new HashSet<ITracker>();

		/// <summary>
		/// Set when a fetch is requested while one is already running. The running fetch is
		/// cancelled, and its completion handler restarts the stored-link lookup for the current
		/// URL.
		/// </summary>
		private bool _bReprocess;

		#endregion

		#region Properties

		public string LinkLocation
		{
			get { return _strLinkURL; }
			set
			{
				if (!Equals(_strLinkURL, value))
				{
					// Leaving a parsed URL drops the stored link, the edit link and the thumbnail
					// before the new text is taken.
					if (_linkUrlCurrent != null)
					{
						Stored_Close();
						Editable_Close();

						_strLinkURL = string.Empty;
						_linkUrlCurrent = null;
					}

					_strLinkURL = value;
					// Rejected text leaves _linkUrlCurrent null, so no fetch starts, but the text
					// is kept and still enables the add command.
					_linkUrlCurrent = LinkURL.TryParse(value);
					if (_linkUrlCurrent != null)
					{
						StartFecthLinkEdit(_linkUrlCurrent);
					}

					RaisePropertyChanged(() => LinkLocation);
				}
			}
		}

		public LinkEdit LinkStored
		{
			get { return _linkStored; }
			private set
			{
				if (!ReferenceEquals(_linkStored, value))
				{
					_linkStored = value;

					RaisePropertyChanged(() => LinkStored);
					RaisePropertyChanged(() => HaveStoredLink);
				}
			}
		}

		public bool HaveStoredLink
		{
			get { return _linkStored != null; }
		}

		public LinkEdit LinkEdit
		{
			get { return _linkEdit; }
			private set
			{
				if (!ReferenceEquals(_linkEdit, value))
				{
					_linkEdit = value;

					RaisePropertyChanged(()=>LinkEdit);
					RaisePropertyChanged(()=>HaveEditLink);
				}
			}
		}

		public bool HaveEditLink
		{
			get { return _linkEdit != null; }
		}

		public bool HasBackground { get { return (_trackerFetchLink != null) || (_trackerFetchPage != null) || (_setImageTracker.Count > 0); } }

		public StoredStatus StoredLinkStatus
		{
			get
			{
				// Precedence is as follows. Any running fetch reports Checking; otherwise a stored
				// link wins over an online-available edit link. For example, a stored link with a
				// thumbnail download still running shows Checking, then LocalData once the
				// download finishes.
				if (HasBackground)
				{
					return StoredStatus.Checking;
				}
				if (HaveStoredLink)
				{
					return StoredStatus.LocalData;
				}
				if (_linkEdit?.PageOnline?.OnlineStatus == OnlineState.Available)
				{
					return StoredStatus.Internet;
				}
				return StoredStatus.None;
			}
		}

		#region Thumnail Image

		public ImageSource ImageImage
		{
			get
			{
				if (_bitmapImage == null)
				{ 
					// With no thumbnail, the hyperlink-small application resource is shown.
					// FindResource throws if that key is missing.
					return (ImageSource)Application.Current.FindResource("hyperlink-small");
				}
				return _bitmapImage;
			}
			private set
			{
				SetAndNotify(ref _bitmapImage, value, ()=>ImageImage);
			}
		}

		#endregion

		#endregion

		#region Commands

		public ICommand CommandAddTextLinks
		{
			get
			{
				return _cmdAddTextLinks ?? (_cmdAddTextLinks = new RelayCommand(ActionAddTextLinks, ActionCanAddTextLinks));
			}
		}

		private void ActionAddTextLinks(object obj)
		{
			// Builds a single anchor: the href is URL-encoded and the page name is HTML-encoded. A
			// missing LinkEdit or Page passes null as the name.
			var msgAddTextLinks = new MsgAddLinksText
			{
				SourceText =
					"<a href=\"" + URLHelper.UrlEncode(LinkLocation) + "\">" +
					HTMLText.HtmlEncode(LinkEdit?.Page?.Name) + "</a>",
				Disposition = TextDisposition.InsertCursorEnd
			};
			Zone.Mediator.SendAll(this, msgAddTextLinks);

			// Clearing the location goes through the setter, which closes the stored and edited
			// links and readies the panel for the next URL.
			LinkLocation = string.Empty;
		}

		private bool ActionCanAddTextLinks(object obj)
		{
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return false;
			}

			// Only non-empty text is required here; the text need not have parsed as a URL.
			return (!string.IsNullOrEmpty(_strLinkURL));
		}

		#endregion

		#region Control

		private void Stored_Open(FetchLinkEditResult fecthLinkEdit)
		{
			// A result counts as new when its link differs by Equals from the current stored link,
			// or when storage has nothing for the URL. A new result rebuilds LinkEdit; otherwise
			// the stored fields are copied onto the existing edit copy.
			var isNewLink = !Equals(LinkStored, fecthLinkEdit.Link) || (fecthLinkEdit.Link == null);

			LinkStored = fecthLinkEdit.Link;

			// With no stored link, the current image is left unchanged.
			if (LinkStored != null)
			{
				if (fecthLinkEdit.Image != null)
				{
					ImageImage = AsyncExchangeRead.OpenImage(fecthLinkEdit.Image.Image);
				}
				else
				{
					ImageImage = null;
				}
			}
			
			if (isNewLink)
			{
				Editable_Open();
			}
			else
			{
				Stored_ToEditable();
			}
		}

		private void Stored_ToEditable()
		{
			if (LinkStored != null && LinkEdit != null)
			{
				// Copies the names, descriptions and ratings, then the online state, into the
				// existing edit copy instead of replacing it.
				_linkEdit.Page.Name = _linkStored.Page.Name;
				_linkEdit.Page.Description = _linkStored.Page.Description;
				_linkEdit.Page.Rating = _linkStored.Page.Rating;

				_linkEdit.Site.Description = _linkStored.Site.Description;
				_linkEdit.Site.Rating = _linkStored.Site.Rating;

				_linkEdit.UpdateOnline(_linkStored);
			}
		}

		/// <summary>
		/// Passing false keeps LinkStored, so that Stored_Open can compare the next result with it.
		/// The image candidate list is always dropped.
		/// </summary>
		private void Stored_Close(bool updateLink = true)
		{
			if(updateLink)
			{
				LinkStored = null;
			}

			_imageList = null;
		}

		private void Editable_Open()
		{
			if (LinkStored != null)
			{
				// The edit copy is a clone, so editing it leaves the stored instance untouched.
				LinkEdit = (LinkEdit)LinkStored.Clone();
			}
			else
			{
				LinkEdit = new LinkEdit((Storage.Contract.Interface.Common.ILinkID)_linkUrlCurrent);
			}
		}

		private void Editable_Close()
		{
			LinkEdit = null;
			ImageImage = null;
		}

		#endregion

		#region Async Fetch (Link Edit and Page Analysis)

		private void StartFecthLinkEdit(LinkURL linkUrl)
		{
			if (linkUrl != null)
			{
				// Only one lookup runs at a time. A second request cancels the running one and
				// sets _bReprocess, and that lookup's completion handler then restarts the lookup
				// for the latest URL.
				if(_trackerFetchLink == null)
				{
					_bReprocess = false;

					Stored_Close(false);

					_trackerFetchLink = VelriTroDocument.AsyncRead.StartFetchLinkEdit(linkUrl, false, true, AsyncFecthLinkEditComplete);

					RaisePropertyChanged(()=>StoredLinkStatus);
					RaisePropertyChanged(()=>HasBackground);
				}
				else
				{
					_trackerFetchLink.Cancel();

					_bReprocess = true;
				}
			}
		}

		private void AsyncFecthLinkEditComplete(ITracker tracker)
		{
			var getModelCallback = new Action<ITracker>(SyncFecthLinkEditComplete);
			// Completion is queued to the UI dispatcher because the handler sets bound properties
			// and command state.
			Application.Current.Dispatcher.BeginInvoke(getModelCallback, tracker);
		}

		private void SyncFecthLinkEditComplete(ITracker tracker)
		{
			// Drops results from a tracker that has been replaced.
			if(!ReferenceEquals(tracker, _trackerFetchLink))
			{
				return;
			}

			_trackerFetchLink = null;

			try
			{
				FetchLinkEditResult fetchLinkEdit = null;
				fetchLinkEdit = tracker.Result as FetchLinkEditResult;
				if (fetchLinkEdit != null)
				{
					Stored_Open(fetchLinkEdit);

					//Start new Search when news info has arrived!
					if(!_bReprocess && (fetchLinkEdit.Link == null))
					{
						// The online analysis starts only when storage has no link for this URL
						// and no newer request is pending.
						StartFetchOnlineLink(_linkUrlCurrent);
					}
				}
			}
			catch (Exception)
			{
			}

			RaisePropertyChanged(()=>StoredLinkStatus);
			RaisePropertyChanged(() => HasBackground);

			if (_bReprocess)
			{
				// This restarts for the URL that is current now, which may differ from the one
				// that just completed.
				StartFecthLinkEdit(_linkUrlCurrent);
			}

			// Makes WPF query CanExecute again, because the add command depends on state changed
			// here.
			CommandManager.InvalidateRequerySuggested();
		}

		private void StartFetchOnlineLink(LinkURL linkUrl)
		{
			if ((linkUrl != null))
			{
				// Follows the same one-at-a-time rule as the stored-link lookup, sharing the
				// _bReprocess flag.
				if (_trackerFetchPage == null)
				{
					var resourceService = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();
					_bReprocess = false;

					_trackerFetchPage = resourceService.AquisitionManager.FetchAnalysis(_linkUrlCurrent.FullPath, AsyncFetchOnlineLinkComplete);

					RaisePropertyChanged(() => StoredLinkStatus);
					RaisePropertyChanged(() => HasBackground);
				}
				else
				{
					_trackerFetchPage.Cancel();

					_bReprocess = true;
				}
			}
		}

		private void AsyncFetchOnlineLinkComplete(ITracker tracker)
		{
			var getModelCallback = new Action<ITracker>(SyncFetchOnlineLinkComplete);
			Application.Current.Dispatcher.BeginInvoke(getModelCallback, tracker);
		}

		private void SyncFetchOnlineLinkComplete(ITracker tracker)
		{
			if (!ReferenceEquals(tracker, _trackerFetchPage))
			{
				return;
			}

			_trackerFetchPage = null;

			try
			{
				IResultAnalysisAquired resultAnalysis = null;
				resultAnalysis = tracker.Result as IResultAnalysisAquired;
				// Online data is merged only into an existing edit link; a result that arrives
				// after the link was closed is discarded.
				if ((resultAnalysis != null) && (_linkEdit != null) && (resultAnalysis.PageInfo != null))
				{
					_linkEdit.UpdateOnlineInformation(resultAnalysis.PageInfo);
					_linkEdit.UpdateOnlineLocation(resultAnalysis.PageInfo.ResponseUrl);

					_linkEdit.SyncOfflineInformation(false);

					//Download Thumbnail images
					_imageList = _linkEdit.FetchImageInfo(resultAnalysis.PageInfo).ToList();
					// Downloads start only if nothing newer is pending and no image is shown yet,
					// so a thumbnail taken from storage is kept. Earlier downloads are cancelled
					// first.
					if (!_bReprocess && (_bitmapImage == null))
					{
						StopFetchOnlineImage();
						foreach (var onlineImage in _imageList)
						{
							StartFetchOnlineImage(onlineImage.ImageURL.FullPath);
						}
					}
				}
			}
			catch (InternetFetchException fetchError)
			{
				// Unavailable or NotFound marks the page as offline with the check time, and also
				// the site if its state was still Unknown. Other fetch statuses change nothing.
				if ((fetchError.Result.Status == ResponseStatus.Unavailable) || (fetchError.Result.Status == ResponseStatus.NotFound))
				{
					if (_linkEdit != null)
					{
						_linkEdit.EnsureOnline();
						_linkEdit.PageOnline.OnlineStatus = OnlineState.UnavailableInternet;
						_linkEdit.PageOnline.DateLastCheck = DateTime.Now;

						if (_linkEdit.SiteOnline.OnlineStatus == OnlineState.Unknown)
						{
							_linkEdit.SiteOnline.OnlineStatus = OnlineState.UnavailableInternet;
						}
					}
				}
			}
			catch (Exception)
			{
			}

			RaisePropertyChanged(() => StoredLinkStatus);
			RaisePropertyChanged(() => HasBackground);

			if (_bReprocess)
			{
				// A pending request restarts from the stored-link lookup, not from the analysis.
				StartFecthLinkEdit(_linkUrlCurrent);
			}

			CommandManager.InvalidateRequerySuggested();
		}

		#endregion

		#region Async Thumbnail

		private void StartFetchOnlineImage(string strImageUrl)
		{
			if (!string.IsNullOrEmpty(strImageUrl))
			{
				var resourceService = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();

				_setImageTracker.Add(resourceService.AquisitionManager.FetchImage(strImageUrl, AsyncFetchOnlineImageComplete));

				RaisePropertyChanged(() => StoredLinkStatus);
				RaisePropertyChanged(() => HasBackground);
			}
		}

		private void StopFetchOnlineImage()
		{
			// Returns early so that no notification is raised when nothing is running.
			if (_setImageTracker.Count == 0)
			{
				return;
			}

			foreach (var tracker in _setImageTracker)
			{
				tracker.Cancel();
			}
			_setImageTracker.Clear();

			RaisePropertyChanged(() => HasBackground);
		}

		private void AsyncFetchOnlineImageComplete(ITracker tracker)
		{
			var getModelCallback = new Action<ITracker>(SyncFetchOnlineImageComplete);
			Application.Current.Dispatcher.BeginInvoke(getModelCallback, tracker);
		}

		private void SyncFetchOnlineImageComplete(ITracker tracker)
		{
			// Remove consumes the tracker and also filters out downloads whose trackers
			// StopFetchOnlineImage cleared from the set.
			if (!_setImageTracker.Remove(tracker))
			{
				return;
			}

			try
			{
				ResultImageAquired imageDownload = null;
				imageDownload = tracker.Result as ResultImageAquired;
				if (imageDownload != null)
				{
					// Matches the download to its candidate by full URL. The candidate
					// GetBestImage then picks is shown, so the thumbnail can change as more images
					// arrive.
					var resultImage = _imageList?.FirstOrDefault(img=>string.Equals(img.ImageURL.FullPath, imageDownload.URL));
					if (resultImage != null)
					{
						resultImage.Image = imageDownload.Image;
					}

					var thumbImageNail = _imageList?.GetBestImage();
					if (thumbImageNail.Image != null)
					{
						ImageImage = AsyncExchangeRead.OpenImage(thumbImageNail.Image);
					}
				}
			}
			catch (InternetFetchException fetchError)
			{
				// A failed download removes its candidate by URL, so GetBestImage cannot pick it.
				_imageList?.RemoveAll(img => string.Equals(img.ImageURL.FullPath, fetchError.Result?.URL));
			}
			catch (Exception)
			{
				ImageImage = null;
			}
			
			RaisePropertyChanged(() => StoredLinkStatus);
			RaisePropertyChanged(() => HasBackground);

			CommandManager.InvalidateRequerySuggested();
		}

		#endregion
	}
}
