/*
 * Opens a Firefox bookmarks database through one SQLite scope connection. It hands out lazily
 * created link, folder, tag and attribute storage objects, and all of them share that connection.
 * The static GetLinkFiles scans the Firefox profiles folder under roaming application data for
 * places.sqlite files and keeps only those whose moz_bookmarks table has rows. Open returns null
 * for a missing file. Otherwise the new instance owns the connection until Dispose, after which
 * the storage properties throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Data.FactorySqLite;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.IO.Bulk;
using VelriTro.Storage.FireFox.Persistence.Storage;

namespace VelriTro.Storage.FireFox.Persistence
{
	public class FirefoxStorage
	{
		#region Variables

		/// <summary>
		/// Set by DisposeObject and read by ThrowIfDisposed, so the storage getters fail once the
		/// instance is disposed.
		/// </summary>
		private             bool            _bDisposed;
		/// <summary>
		/// Owned by this instance, passed to every storage object below, and disposed in
		/// DisposeObject.
		/// </summary>
		private readonly    IScopeConnection _scopeConnection;
		/// <summary>
		/// Each of these four fields is created on first access of its property and then reused.
		/// </summary>
		private             LinkStorage     _storageLinks;
		private             FolderStorage   _storageFolders;
		private             TagStorage      _storageTags;
		private             AttributeStorage _storageAttributes;

		#endregion

		#region Construct

		/// <summary>
		/// Private, so instances come only from Open, which first checks that the file exists.
		/// </summary>
		private FirefoxStorage(IScopeConnection scopeConnection)
		{
			_scopeConnection = scopeConnection;
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			DisposeObject(true);

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The connection is disposed only on the Dispose path, where bDisposing is true. The
		/// finalizer path only marks the instance disposed and leaves managed objects alone.
		/// </summary>
		protected virtual void DisposeObject(bool bDisposing)
		{
			if (_bDisposed == false)
			{
				if (bDisposing)
				{
					_scopeConnection.Dispose();
				}
			}
			_bDisposed = true;
		}

		protected bool Disposed
		{
			get
			{
				return _bDisposed;
			}
		}

		protected void ThrowIfDisposed()
		{
			if (_bDisposed)
				throw new ObjectDisposedException(GetType().FullName);
		}

		#endregion

		#region Destruct

		~FirefoxStorage()
		{
			DisposeObject(false);
		}

		#endregion

		#region Static

		/// <summary>
		/// Fetch FireFox link files.
		/// </summary>
		/// <returns>Link files.</returns>
		public static List<String> GetLinkFiles()
		{
			List<String> linkFiles = new List<String>();
			DirectoryIterator directories = new DirectoryIterator();
			// Joined to the roaming application-data folder, and written with backslash
			// separators.
			String path = "Mozilla\\Firefox\\Profiles";
			var fullPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + path;

			if (Directory.Exists(fullPath))
			{
				try
				{
					// Each places.sqlite file that the iterator finds under the profiles folder is
					// tested below.
					foreach (DirectoryIterator.Iteration iteration in directories.Execute(fullPath, DirectoryIterator.FileType.File, "places.sqlite", true))
					{
						// A file that fails to open or query is skipped silently, so one bad file
						// does not stop the scan.
						try
						{
							// Each file is opened only to count moz_bookmarks rows and is kept
							// only when the count is above zero.
							using (SQLiteScopeConnection scopeConnection = SQLiteScopeConnection.OpenDataBase(iteration.Name))
								if (new LinkStorage(scopeConnection).CountLinks() > 0)
									linkFiles.Add(iteration.Name);
						}
						catch (Exception)
						{
						}
					}
				}
				catch (Exception exc)
				{
					// A failure of the iteration itself is logged, and the files collected so far
					// are still returned.
					AppLog.Output.WriteError("File scan error", "Firefox Storage", exc);
				}
			}

			return linkFiles;
		}

		/// <summary>
		/// Does the user have a firefox installation?
		/// </summary>
		/// <returns>If firefox was found, true; else false.</returns>
		public static Boolean HaveFirefox()
		{
			// Runs a full scan each time it is called. An empty list gives null from
			// FirstOrDefault, so the result is false.
			return GetLinkFiles().FirstOrDefault() != null;
		}

		/// <summary>
		/// Open an instance of a firefox file storage.
		/// </summary>
		/// <param name="strFileName">File to be loaded.</param>
		/// <returns>Firefox storage instance.</returns>
		public static FirefoxStorage Open(string strFileName)
		{
			// A missing file yields null rather than an exception, so callers must check for null.
			if (File.Exists(strFileName) == false)
			{
				return null;
			}

			// The new instance takes ownership of the opened connection.
			return new FirefoxStorage(SQLiteScopeConnection.OpenDataBase(strFileName));
		}

		#endregion

		#region Properties

		public LinkStorage Links
		{
			get
			{
				// Each storage getter checks disposal first, because the shared connection is gone
				// after Dispose.
				ThrowIfDisposed();

				if (_storageLinks == null)
				{
					_storageLinks = new LinkStorage(_scopeConnection);
				}

				return _storageLinks;
			}
		}

		public FolderStorage Folders
		{
			get
			{
				ThrowIfDisposed();

				if (_storageFolders == null)
				{
					_storageFolders = new FolderStorage(_scopeConnection);
				}

				return _storageFolders;
			}
		}

		public TagStorage Tags
		{
			get
			{
				ThrowIfDisposed();

				if (_storageTags == null)
				{
					_storageTags = new TagStorage(_scopeConnection);
				}

				return _storageTags;
			}
		}

		public AttributeStorage Attributes
		{
			get
			{
				ThrowIfDisposed();

				if (_storageAttributes == null)
				{
					_storageAttributes = new AttributeStorage(_scopeConnection);
				}

				return _storageAttributes;
			}
		}

		#endregion
	}
}
