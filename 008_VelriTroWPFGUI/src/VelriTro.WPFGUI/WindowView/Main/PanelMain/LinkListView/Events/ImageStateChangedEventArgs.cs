/*
 * Immutable event data that pairs an image path with its cache state; only code in this assembly
 * can construct it.
 */
using System;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain.LinkListView.Events
{
	public class ImageStateChangedEventArgs: EventArgs
	{
		private readonly string _iconPath;
		private readonly ImageCacheState _cacheState;

		internal ImageStateChangedEventArgs(string iconPath, ImageCacheState cacheState)
		{
			_iconPath = iconPath;
			_cacheState = cacheState;
		}

		/// <summary>
		/// Returns the path that was passed to the constructor as iconPath.
		/// </summary>
		public string ImagePath
		{
			get { return (_iconPath); }
		}

		public ImageCacheState CacheState
		{
			get { return (_cacheState); }
		}
	}
}
