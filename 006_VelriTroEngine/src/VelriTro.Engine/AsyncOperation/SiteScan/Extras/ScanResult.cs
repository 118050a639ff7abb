/*
 * Collects scanned pages into a URL-keyed set of SitePage entries, admitting only results that
 * pass the internal/external switches and an optional wildcard filter. Result objects call
 * InlineProcess or PostProcess; both run the filter, create or update the entry under _objLock,
 * copy HTTP status, content type, timing and derived state onto it, then raise PageUpdated.
 * Subscribers are kept in a private delegate guarded by the same lock.
 */
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Extras;
using System.Collections;
using System.Collections.Generic;
using VelriTro.Engine.AsyncOperation.SiteScan.Events;
using VelriTro.Engine.AsyncOperation.SiteScan.Interface;

namespace VelriTro.Engine.AsyncOperation.SiteScan.Extras
{
	public class ScanResult : IEnumerable<SitePage>
	{
		#region Fields

		private readonly string											_linkFilter;
		private readonly bool											_bIncludeInternal;
		private readonly bool											_bIncludeExternal;
		private readonly object											_objLock			= new object();

		/// <summary>
		/// Keyed by the URL chosen in GetBestURL, so results that share a canonical or response URL
		/// collapse into one entry; the default string comparer makes keys case-sensitive.
		/// </summary>
		private readonly Dictionary<string, SitePage>					_dictPages			= new Dictionary<string, SitePage>();
		private event PageUpdateEventHandler							_eventPageUpdated;

		#endregion

		#region Lifecycle

		public ScanResult(string linkFilter, bool bIncludeInternal, bool bIncludeExternal)
		{
			_linkFilter			= linkFilter;
			_bIncludeInternal	= bIncludeInternal;
			_bIncludeExternal	= bIncludeExternal;
		}

		#endregion

		#region Properties

		public string LinkFilter
		{
			get
			{
				return _linkFilter;
			}
		}

		public bool IncludeInternal
		{
			get
			{
				return _bIncludeInternal;
			}
		}

		public bool IncludeExternal
		{
			get
			{
				return _bIncludeExternal;
			}
		}

		public int Count
		{
			get
			{
				return _dictPages.Count;
			}
		}

		#endregion

		#region IEnumerable Implementation

		public IEnumerator<SitePage> GetEnumerator()
		{
			return _dictPages.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _dictPages.Values.GetEnumerator();
		}

		#endregion

		#region Semi-Public Methods

		protected internal SitePage InlineProcess(IResultScan resultScan)
		{
			if (!IsLocationEnabled(resultScan))
			{
				return null;
			}

			SitePage sitePage;
			bool bCreated;

			lock (_objLock)
			{
				sitePage			= AddPage(resultScan, out bCreated);
				sitePage.Internal	= resultScan.Params.Internal;
			}

			OnPageUpdated(sitePage, bCreated ? ChangeType.Added : ChangeType.Modified);

			return sitePage;
		}

		protected internal void PostProcess(IResultScan resultScan)
		{
			if (!IsLocationEnabled(resultScan))
			{
				return;
			}

			SitePage	sitePage	= null;
			bool		bCreted		= false;

			lock (_objLock)
			{
				sitePage			= AddPage(resultScan, out bCreted);
				sitePage.Internal	= resultScan.Params.Internal;
			}

			OnPageUpdated(sitePage, bCreted ? ChangeType.Added : ChangeType.Modified);
		}

		#endregion

		#region Events

		public event PageUpdateEventHandler PageUpdated
		{
			add
			{
				lock (_objLock)
				{
					_eventPageUpdated += value;
				}
			}

			remove
			{
				lock (_objLock)
				{
					_eventPageUpdated -= value;
				}
			}
		}

		/// <summary>
		/// Copies the handler list under the lock and invokes the copy outside it, so handlers
		/// added or removed meanwhile do not disturb this raise and no handler runs while the lock
		/// is held.
		/// </summary>
		protected virtual void OnPageUpdated(SitePage sitePage, ChangeType changeType)
		{
			PageUpdateEventHandler eventHandlers;

			lock (_objLock)
			{
				eventHandlers = _eventPageUpdated;
			}

			eventHandlers?.Invoke(this, new PageUpdateEventArgs(sitePage, changeType));
		}

		#endregion

		#region Private Methods

		private bool IsLocationEnabled(IResultScan resultScan)
		{
			// Internal links are governed by IncludeInternal and all others by IncludeExternal; a
			// result whose switch is false is rejected before the filter is consulted.
			bool bVisible = resultScan.Params.Internal ? _bIncludeInternal : _bIncludeExternal;

			if (bVisible)
			{
				string strURL = GetBestURL(resultScan);

				// A null or empty filter admits every URL; otherwise the best URL must match the
				// wildcard pattern.
				if (string.IsNullOrEmpty(_linkFilter))
				{
					return true;
				}
				else
				{
					if (strURL.IsWildcardMatch(_linkFilter, true))
					{
						return true;
					}
				}
			}

			return false;
		}

		private SitePage AddPage(IResultScan resultFetch, out bool bCreated)
		{
			SitePage sitePage	 = AddPage(GetBestURL(resultFetch), out bCreated);

			sitePage.HTTPResult	 = resultFetch.HTTPResult;
			sitePage.ContentType = resultFetch.ContentType;
			sitePage.ProcessTime = resultFetch.ProcessTime;
			// State is assigned last because the HTTPResult setter resets State to Unknown
			// whenever the code changes; swapping the order would leave changed pages Unknown.
			sitePage.State		 = UpdateStatus(resultFetch);

			return sitePage;
		}

		private SitePage AddPage(string strURL, out bool bCreated)
		{
			SitePage sitePage;

			// The first result for a URL creates and stores the page with bCreated true; later
			// results for that URL update the same instance.
			if (!_dictPages.TryGetValue(strURL, out sitePage))
			{
				sitePage = new SitePage(strURL);
				_dictPages.Add(sitePage.URL, sitePage);

				bCreated = true;
			}
			else
			{
				bCreated = false;
			}

			return sitePage;
		}

		/// <summary>
		/// No status code gives TransportError; 100-299 gives Good; exactly 404 gives Missing;
		/// other 400-599 codes give ServerError; anything else, such as 302, gives Unknown.
		/// Example: 403 is in 400-599 and not 404, so ServerError.
		/// </summary>
		private SitePage.Status UpdateStatus(IResultScan resultFetch)
		{
			if (!resultFetch.HTTPResult.HasValue)
			{
				return SitePage.Status.TransportError;
			}

			int intStatus = (int) resultFetch.HTTPResult.Value;

			if (intStatus >= 100 && intStatus < 300)
			{
				return SitePage.Status.Good;
			}
			else if (intStatus == 404)
			{
				return SitePage.Status.Missing;
			}
			else if (intStatus >= 400 && intStatus < 600)
			{
				return SitePage.Status.ServerError;
			}

			return SitePage.Status.Unknown;
		}

		/// <summary>
		/// Prefers the canonical URL, then the URL the response came from, then the requested URL;
		/// empty strings are skipped as well as nulls.
		/// </summary>
		private string GetBestURL(IResultScan resultFetch)
		{
			if (!string.IsNullOrEmpty(resultFetch.CanonicalURL))
			{
				return resultFetch.CanonicalURL;
			}

			if (!string.IsNullOrEmpty(resultFetch.ResponseURL))
			{
				return resultFetch.ResponseURL;
			}

			return resultFetch.URL;
		}

		#endregion
	}
}
