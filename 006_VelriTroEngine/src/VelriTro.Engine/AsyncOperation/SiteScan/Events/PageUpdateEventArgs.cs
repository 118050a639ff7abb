/*
 * Carries one page-change notification from ScanResult to PageUpdated subscribers: the SitePage
 * that was touched and whether it was newly added or an existing entry was modified.
 */
using System;
using VelriTro.Engine.AsyncOperation.SiteScan.Extras;
using VelriTro.Engine.AsyncOperation.SiteScan.Interface;

namespace VelriTro.Engine.AsyncOperation.SiteScan.Events
{
	public class PageUpdateEventArgs : EventArgs
	{
		#region Fields

		private readonly SitePage				_sitePage;
		private readonly ChangeType				_changeType;

		#endregion

		#region Lifecycle

		internal PageUpdateEventArgs(SitePage tResource, ChangeType changeType)
		{
			_sitePage		= tResource;
			_changeType		= changeType;
		}
		#endregion

		public SitePage Page
		{
			get
			{
				return _sitePage;
			}
		}

		public ChangeType Change
		{
			get
			{
				return _changeType;
			}
		}
	}
}
