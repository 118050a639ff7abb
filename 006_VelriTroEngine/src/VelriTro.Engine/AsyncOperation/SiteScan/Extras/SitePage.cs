/*
 * Observable record of one scanned URL: status, content type, processing time, internal flag and
 * display name. Setters go through SetAndNotify or raise PropertyChanged directly, so bound views
 * can follow updates that ScanResult makes.
 */
using WelmeLio.Core.Common;
using WelmeLio.Core.Text.Helper;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using System;
using System.Net;
using System.Runtime.CompilerServices;
using VelriTro.Engine.AsyncOperation.SiteScan.Interface;

namespace VelriTro.Engine.AsyncOperation.SiteScan.Extras
{
	public class SitePage : NotificationObject
	{
		/// <summary>
		/// Stays Unknown until ScanResult derives a state from the HTTP result.
		/// </summary>
		private Status										_statusState			= Status.Unknown;
		private readonly string								_strURL;
		private string										_pageName;
		private HttpStatusCode?								_intHTTPResult			= null;
		private MIMEType									_strContentType			= MIMEType.Empty;
		private TimeSpan									_tsProcessTime			= TimeSpan.Zero;
		private bool										_bInternal				= true;

		public SitePage(string strURL)
		{
			_strURL = strURL;
		}

		public Status State
		{
			get
			{
				return _statusState;
			}
			set
			{
				SetAndNotify(ref _statusState, value);
			}
		}

		public string URL
		{
			get
			{
				return _strURL;
			}
		}

		public string Name
		{
			get
			{
				return _pageName;
			}
		}

		public HttpStatusCode? HTTPResult
		{
			get
			{
				return _intHTTPResult;
			}
			set
			{
				// A changed status code invalidates the derived State: it is reset to Unknown and
				// both properties are announced, leaving ScanResult to assign the new state
				// afterwards. Setting the same code again changes nothing.
				if (!Equals(_intHTTPResult, value))
				{
					_statusState	= Status.Unknown;

					_intHTTPResult	= value;
					RaisePropertyChanged(nameof(HTTPResult));
					RaisePropertyChanged(nameof(State));
				}
			}
		}

		public MIMEType ContentType
		{
			get
			{
				return _strContentType;
			}
			set
			{
				SetAndNotify(ref _strContentType, value);
			}
		}

		public TimeSpan ProcessTime
		{
			get
			{
				return _tsProcessTime;
			}
			set
			{
				SetAndNotify(ref _tsProcessTime, value);
			}
		}

		public bool Internal
		{
			get
			{
				return _bInternal;
			}
			set
			{
				SetAndNotify(ref _bInternal, value);
			}
		}

		/// <summary>
		/// Blank names are ignored; with overwrite false a name is filled in only when none is set
		/// yet. The assignment raises no property notification.
		/// </summary>
		public void UpdateName(string newName, bool overwrite)
		{
			if (string.IsNullOrEmpty(newName))
			{
				return;
			}

			if (overwrite || string.IsNullOrEmpty(_pageName))
			{
				_pageName = newName;
			}
		}

		public enum Status
		{
			Unknown,
			Good,
			Missing,
			TransportError,
			ServerError
		}
	}
}
