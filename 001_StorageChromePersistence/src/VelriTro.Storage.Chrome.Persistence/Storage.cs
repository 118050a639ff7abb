using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.IO.Bulk;
using WelmeLio.Core.Text.Serialisation.JSON;
using VelriTro.Storage.Chrome.Contract.Constants;
using VelriTro.Storage.Chrome.Contract.Model;

using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;

namespace VelriTro.Storage.Chrome.Persistence
{
  /// <summary>
  /// Represents a browser bookmarks persistence
  /// </summary>
  public class ChromeStorage
  {
    #region Attributes

    /// <summary>
    /// Whether this object has been disposed
    /// </summary>
    private bool _bDisposed;

    /// <summary>
    /// Bookmark container
    /// </summary>
    private BookmarkStore _bookmarkContainer;

    #endregion



    #region Construction

    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="bookmarkContainer">Bookmark container</param>
    private ChromeStorage(BookmarkStore bookmarkContainer)
    {
      // The constructor is private, so instances come only from Open.
      _bookmarkContainer = bookmarkContainer;
    }

    #endregion




    #region Dispose

    /// <summary>
    /// Performs object-defined tasks that are associated with freeing, releasing, or resetting unmanaged resources
    /// </summary>
    public void Dispose()
    {
      this.DisposeObject(true);
      // The finalizer is suppressed because disposal has already done everything it would do.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Performs object-defined tasks that are associated with freeing, releasing, or resetting unmanaged resources
    /// </summary>
    /// <param name="bDisposing">Whether this framework is disposing the class, rather than deconstructing</param>
    protected virtual void DisposeObject(bool bDisposing)
    {
      // Check for disposal
      if (!_bDisposed)
      {
        // The framework is disposing the class
        if (bDisposing)
        {
          // Only the managed reference is dropped, and only on explicit disposal, since the
          // finalizer path must not touch other managed objects.
          _bookmarkContainer = null;
        }
      }

      // Finalize disposing
      _bDisposed = true;
    }

    /// <summary>
    /// Whether this object has been disposed
    /// </summary>
    protected bool Disposed { get { return _bDisposed; } }

    /// <summary>
    /// Throws an ObjectDisposedException if this object has been disposed
    /// </summary>
    /// <exception cref="ObjectDisposedException">This object has been disposed</exception>
    protected void ThrowIfDisposed()
    {
      if (_bDisposed)
        throw new ObjectDisposedException(GetType().FullName);
    }

    /// <summary>
    /// Destructor
    /// </summary>
    ~ChromeStorage()
    {
      // Clean up this object, without disposing it
      this.DisposeObject(false);
    }

    #endregion


    #region Scan

    /// <summary>
    /// Finds the bookmark files of the specified browser on the current machine
    /// </summary>
    /// <param name="browserClass">Browser class</param>
    /// <returns>List of bookmark file names</returns>
    public static List<string> GetLinkFiles(BrowserClass browserClass)
    {
      var files = new List<string>();
      var scanner = new DirectoryIteratorLong();

      // We need a directory
      const string REL_CHROME_DIR = "Google\\Chrome\\User Data";
      const string REL_EDGE_DIR = "Microsoft\\Edge\\User Data";
      const string REL_BRAVE_DIR = "BraveSoftware\\Brave-Browser\\User Data";
      const string REL_VIVALDI_DIR = "Vivaldi\\User Data";
      string strRelDir;
      switch (browserClass)
      {
        case BrowserClass.Edge:
          strRelDir = REL_EDGE_DIR;
          break;
        case BrowserClass.Brave:
          strRelDir = REL_BRAVE_DIR;
          break;
        case BrowserClass.Vivaldi:
          strRelDir = REL_VIVALDI_DIR;
          break;
        // Any other value, including Chrome itself, falls back to the Chrome folder.
        default:
          strRelDir = REL_CHROME_DIR;
          break;
      }
      // For example, the Edge path becomes LocalApplicationData + separator + "Microsoft\Edge\User
      // Data".
      string strStartDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
      string strDirectory = strStartDir + Path.DirectorySeparatorChar + strRelDir;
      // A missing browser folder gives an empty list rather than an error.
      if (Directory.Exists(strDirectory))
      {
        try
        {
          // Every match for the name "Bookmarks" below the User Data folder is added, so the list
          // can hold more than one file.
          foreach (var iteration in scanner.Execute(strDirectory, DirectoryIteratorLong.FileType.File, @"Bookmarks", true))
          {
            // Add this file
            files.Add(iteration.Name);
          }
        }

        // Failed to scan the file system
        catch (Exception ex)
        {
          // A scan failure is logged and not rethrown, so the caller gets whatever files were
          // collected before it, possibly none.
          AppLog.Output.WriteError("File scan error", "Chrome Storage", ex);
        }
      }

      // Finish up
      return files;
    }

    /// <summary>
    /// Determines whether the current machine has bookmark files of the specified browser
    /// </summary>
    /// <param name="browserClass">Browser class</param>
    public static bool HaveChrome(BrowserClass browserClass)
    {
      // The full scan still runs even though only the first entry is checked.
      return GetLinkFiles(browserClass).FirstOrDefault() != null;
    }

    #endregion



    #region Open

    /// <summary>
    /// Opens the specified location
    /// </summary>
    /// <param name="strFileName">File to open</param>
    /// <returns>Chrome persistence object for the file</returns>
    public static ChromeStorage Open(string strFileName)
    {
      // Validate input
      if (!File.Exists(strFileName))
        return null;

      // Open and decode the file
      BookmarkStore container;
      // The reader is closed before the object is built, so the store never holds the file open;
      // decode errors are not caught here.
      using (TextReader reader = new StreamReader(strFileName))
        container = JSON.DecodeFrom<BookmarkStore>(reader);



      // Finish up
      return new ChromeStorage(container);
    }

    #endregion


    #region Bookmarks

    /// <summary>
    /// List of bookmarks
    /// </summary>
    public BookmarkStore Links
    {
      get
      {
        // Check for disposal
        ThrowIfDisposed();
        return _bookmarkContainer;
      }
    }


    #endregion
  }
}
