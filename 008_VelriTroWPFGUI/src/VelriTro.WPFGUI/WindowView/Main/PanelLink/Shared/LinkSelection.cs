/*
 * Holds an ordered list of LinkURL objects parsed from path strings and reports whether a new list
 * differs from the current one. UpdateList reconciles in place. Positions whose SiteID or PageID
 * differ are replaced, extra strings are appended and surplus trailing entries are removed. It
 * returns true if anything changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VelriTro.Storage.Contract.Structure;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink.Shared
  {
  public class LinkSelection
    {
    private readonly List<LinkURL> _lstLinks = new List<LinkURL>();

    public LinkSelection ( )
      {
      }
    public LinkSelection ( IEnumerable<string> enumLinks )
      {
      UpdateList(enumLinks);
      }
    public int LinkCount => _lstLinks.Count;
    public LinkURL LinkSingle => ( _lstLinks.Count == 1 ) ? _lstLinks[ 0 ] : null;

    public List<LinkURL> Links => _lstLinks;
    public IEnumerable<string> LinkIDs => _lstLinks.Select(lstLink => lstLink.FullPath);
    public bool HaveLinks ( ) => _lstLinks.Count > 0;
    public bool UpdateList(IEnumerable<string> enumLinks )
      {
      // A null input empties the list and always reports a change, even if the list was already
      // empty.
      if ( enumLinks == null )
        {
        if ( _lstLinks.Count > 0 )
          { _lstLinks.Clear ( ); }
        return true;
        }

      bool blNotify = false;
      int intCounter = 0;
      foreach ( string strLink in enumLinks )
        {
        LinkURL linkSelection = new LinkURL(strLink);
        if ( intCounter < _lstLinks.Count )
          {
          // Entries are compared only by SiteID and PageID, so a new string matching on both keeps
          // the existing LinkURL and reports no change.
          if ( Links[ intCounter ].SiteID != linkSelection.SiteID
            || Links[ intCounter ].PageID != linkSelection.PageID )
            {
            _lstLinks[ intCounter ] = linkSelection;
            blNotify = true;
            }
          }
        else
          {
          _lstLinks.Add(linkSelection);
          blNotify = true;
          }
        intCounter++;
        }
      if ( intCounter < _lstLinks.Count )
        {
        _lstLinks.RemoveRange(intCounter, _lstLinks.Count - intCounter );
        blNotify = true;
        }
      return blNotify;
      }
    }
  }
