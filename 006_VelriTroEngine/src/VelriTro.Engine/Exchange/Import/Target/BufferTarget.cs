using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Exchange.Import.Interfaces;

namespace VelriTro.Engine.Exchange.Import.Target
{
   /// <summary>
   /// Collects links into a LinkExCollection and tags each link with the current folder path. That
   /// path is built from a stack of folder names.
   /// </summary>
   public class BufferTarget : IBufferTarget
   {
      private readonly LinkExCollection _linkExCollection;
      private ILinkFilter _linkFilter;
      /// <summary>
      /// Cached joined path, where null means it must be rebuilt. Every change to _listFolders must
      /// reset it to null.
      /// </summary>
      private string _strFolderCurrent;
      private readonly List<string> _listFolders = new List<string>();
      private readonly char[] _acPathSplit = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
      /// <summary>
      /// Trimmed from both ends of each path segment: "C:" becomes "C" and " Docs " becomes "Docs".
      /// </summary>
      private readonly char[] _acTrim = new[] { ':', ' ' };

      public BufferTarget(LinkExCollection linkExCollection)
      {
         _linkExCollection = linkExCollection;
      }

      public LinkExCollection Links
      {
         get { return _linkExCollection; }
      }

      public ILinkFilter LinkFilter
      {
         get { return _linkFilter; }
         set { _linkFilter = value; }
      }

      protected bool HavePath
      {
         get { return _listFolders.Count > 0; }
      }

      protected int Depth
      {
         get { return _listFolders.Count; }
      }

      protected string CurrentPath
      {
         get { return _strFolderCurrent ?? (_strFolderCurrent = CompilePath()); }
      }

      #region ILinkTarget Members

      public LinkEx AddLink(Url urlLink)
      {
         if (_LinkValid(urlLink))
         {
            LinkEx linkExtended = _linkExCollection.Add(urlLink.ToString());

            if (HavePath)
            {
               // Links added at the root get no folder entry.
               linkExtended.Folders.Add(CurrentPath);
            }

            return linkExtended;
         }

         return null;
      }

      public void AddLinks(LinkCollection linkCollection)
      {
         LinkEx linkExtended;

         foreach (Link link in linkCollection)
         {
            // Invalid links are skipped silently. A name is copied only when the link has one.
            if (_LinkValid(link.FullURL))
            {
	            linkExtended = _linkExCollection.Add(link.FullURL);

               if (link.HaveNames)
               {
                  linkExtended.Name = link.Name;
               }

               if (HavePath)
               {
                  linkExtended.Folders.Add(CurrentPath);
               }
            }
         }
      }

      /// <summary>
      /// Move the locater direct to root folder and switch it to the folder(name/path) provided.
      /// </summary>
      /// <remarks>Any links added will be added to the newly moved directly located folder.</remarks>
      public bool MoveTo(string strFolderPath)
      {
         // Clearing a non-empty stack counts as a change even if the new path adds nothing. The
         // non-short-circuit | makes sure AppendPath always runs.
         bool bHaveChanged = _listFolders.Count > 0;

         _listFolders.Clear();

         if (AppendPath(strFolderPath) | bHaveChanged)
         {
            _strFolderCurrent = null;
            return true;
         }

         return false;
      }

      /// <summary>
      /// Switch locater to a child folder(name/path) in its current folder.
      /// </summary>
      /// <remarks>Any links added will be added to the newly entered folder.</remarks>
      public bool Enter(string strFolderPath)
      {
         // One call may push several levels ("a/b" pushes two), while Exit pops only one. A path
         // made only of separators, colons or spaces adds nothing and returns false.
         if (AppendPath(strFolderPath))
         {
            _strFolderCurrent = null;
            return true;
         }

         return false;
      }

      /// <summary>
      /// Switch locater to parent folder of current directory.
      /// </summary>
      /// <remarks>Any links added will be added to the newly exited folder.</remarks>
      public bool Exit()
      {
         // At the root this does nothing and returns false.
         if (_listFolders.Count > 0)
         {
            _listFolders.RemoveAt(_listFolders.Count - 1);
            _strFolderCurrent = null;

            return true;
         }

         return false;
      }

      public void Close()
      {
      }

      #endregion

      private bool _LinkValid(string strURL)
      {
         if (string.IsNullOrEmpty(strURL))
         {
            return false;
         }

         Url urlLink = new Url(strURL, "http");

         return _LinkValid(urlLink);
      }

      private bool _LinkValid(Url urlLink)
      {
         if (urlLink.IsEmpty())
         {
            return false;
         }

         // Relative URLs are rejected. The filter is consulted last, and only for non-empty
         // absolute URLs.
         if (!urlLink.IsAbsolute(false))
         {
            return false;
         }

         if (_linkFilter == null)
         {
            return true;
         }

         return _linkFilter.Filter(urlLink);
      }

      private string CompilePath()
      {
         if (_listFolders.Count == 0)
         {
            return string.Empty;
         }

         StringBuilder sbPath = new StringBuilder();

         for (int nIndex = 0; nIndex < _listFolders.Count; nIndex += 1)
         {
            if (nIndex > 0)
            {
               // Segments are joined with the platform separator whatever the input used. On
               // Windows, "x:/a\\b" becomes "x\a\b".
               sbPath.Append(Path.DirectorySeparatorChar);
            }

            sbPath.Append(_listFolders[nIndex]);
         }

         return sbPath.ToString();
      }

      /// <summary>
      /// Parses a directory path. And appends the elements to the path list.
      /// </summary>
      /// <param name="strFolderPath">A full or partial directory path. Elements are separated via directory separator, and mixed modes are allowed (i.e. "/files\\home/localhost/." ).</param>
      /// <returns>True if any element was added to the path list.</returns>
      private bool AppendPath(string strFolderPath)
      {
         if (string.IsNullOrEmpty(strFolderPath))
         {
            return false;
         }

         // Splits on both separator kinds. Empty segments from leading or doubled separators are
         // dropped below.
         string[] astrPath = strFolderPath.Split(_acPathSplit);

         string strName;
         int nPrevious = _listFolders.Count;

         for (int nIndex = 0; nIndex < astrPath.Length; nIndex += 1)
         {
            strName = CleanName(astrPath[nIndex]);

            if (!string.IsNullOrEmpty(strName))
            {
               _listFolders.Add(strName);
            }
         }

         return _listFolders.Count > nPrevious;
      }

      private string CleanName(string strPath)
      {
         return strPath.Trim(_acTrim);
      }
   }
}
