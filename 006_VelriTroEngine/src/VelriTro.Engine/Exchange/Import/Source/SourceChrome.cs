/*
 * Reads a Chrome bookmarks store and adds each valid bookmark URL to the buffer target as a LinkEx
 * with an HTML-decoded name and a folder path. Process opens the store, walks its three roots
 * under fixed labels, and disposes the store in a finally block, so it is released even if the
 * walk throws. Folder paths join the root label and the nested folder names with the directory
 * separator.
 */
namespace VelriTro.Engine.Exchange.Import.Source
{
	using System.IO;
	using WelmeLio.Core.Architecture.Interface;
	using WelmeLio.Core.WEB.Common;
	using WelmeLio.Core.WEB.Location;
	using VelriTro.Engine.Exchange.Import.Interfaces;
	using VelriTro.Storage.Chrome.Contract.Model;
	using VelriTro.Storage.Chrome.Contract.Model.Common;
	using VelriTro.Storage.Chrome.Persistence;

	public class SourceChrome : ISource
	{
		private readonly IBufferTarget _bufferTarget;
		private readonly string _strFilePath;
		private ChromeStorage _chromeStorage;
		private readonly HTMLTextDecoder _htmlTextDecoder = new HTMLTextDecoder();

		public SourceChrome(IBufferTarget bufferTarget, string filePath)
		{
			_bufferTarget = bufferTarget;
			_strFilePath = filePath;
		}

		public void Process(IMonitor monitor)
		{
			try
			{
				OnStartImport(monitor);

				OnProcess(monitor);
			}
			finally
			{
				OnFinishedImport(monitor);
			}
		}

		protected internal virtual void OnStartImport(IMonitor monitor)
		{
			_chromeStorage = ChromeStorage.Open(_strFilePath);
		}

		protected internal virtual void OnProcess(IMonitor monitor)
		{
			// If Open returns null, nothing is imported and the finally block has nothing to
			// dispose.
			if (_chromeStorage != null)
			{
				// Each label becomes the first path segment, so a bookmark in folder "News" on the
				// bar gets the folder "Bookmarks bar\News" on Windows.
				IterateHolder(monitor, "Bookmarks bar", _chromeStorage.Links.roots.bookmark_bar);
				IterateHolder(monitor, "Other bookmarks", _chromeStorage.Links.roots.other);
				IterateHolder(monitor, "Synced bookmarks", _chromeStorage.Links.roots.synced);
			}
		}

		protected internal virtual void OnFinishedImport(IMonitor monitor)
		{
			if (_chromeStorage != null)
			{
				_chromeStorage.Dispose();
				_chromeStorage = null;
			}
		}

		protected internal virtual void IterateHolder(IMonitor monitor, string strPath, BookmarkHolder bookmarkHolder)
		{
			if (bookmarkHolder == null)
			{
				return;
			}

			foreach (Bookmark bookmark in bookmarkHolder.children)
			{
				// Folders and entries with an empty or invalid URL add no link, but their children
				// are still walked below.
				if (!string.IsNullOrEmpty(bookmark.url) && bookmark.type != "folder" && URLHelper.IsValidURL(bookmark.url))
				{
					// Parse
					Url url = new Url(bookmark.url, "http");

					// Add
					VelriTro.Engine.Exchange.Model.LinkEx linkEx = _bufferTarget.AddLink(url);

					linkEx.Name = _htmlTextDecoder.Decode(bookmark.name);
					linkEx.Folders.Add(strPath);
				}

				// Add children
				if (bookmark.children != null && bookmark.children.Count > 0)
				{
					// Without a parent path, the bookmark's own name becomes the whole sub-path.
					string strFolderSub = !string.IsNullOrEmpty(strPath) ? $"{strPath}{Path.DirectorySeparatorChar}{bookmark.name}" : bookmark.name;

					IterateHolder(monitor, strFolderSub, bookmark);
				}
			}
		}
	}
}
