/*
 * Keeps a set of checked links in step with the check boxes of an ImportLinkTree, and offers
 * commands to check all or none, expand folder levels and open a link. Assigning Links detaches
 * the handler from the old tree, clears the set, expands the new tree, attaches the handler and
 * checks every node. The NodeCheckChanged handler pushes a node without an item down to its
 * children, and adds or removes the model of a node with an item. CheckAll switches the handler
 * off, rebuilds the set by walking the tree, and then raises LinkCheckChangedChanged once.
 */
using System;
using System.Collections.Generic;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Collections;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModelTree;
using WelmeLio.Core.MVVM.ViewModelTree.Events;
using WelmeLio.Core.Architecture.ZoneManager;
using VelriTro.Engine.Exchange.Model;
using VelriTro.WPFGUI.Messages;

namespace VelriTro.WPFGUI.WindowView.Import.Component
{
  public class ListLinksAnchorModel : BaseComponentViewModel
  {
    #region Data

    /// <summary>
    /// Models of checked nodes that carry an item; emptied whenever a different tree is assigned.
    /// </summary>
    private readonly HashSet<LinkEx> _linksChecked;
    /// <summary>
    /// Read-only view over the same set, handed out by LinksChecked, so callers see later changes
    /// without being able to edit them.
    /// </summary>
    private readonly ReadOnlySet<LinkEx> _linksCheckedReadOnly;

    private ImportLinkTree _viewLinksAnchor;
    /// <summary>
    /// True while CheckAll walks the tree, so the check events it triggers are ignored.
    /// </summary>
    private Boolean _bHoldCheckHandling;
    /// <summary>
    /// Nesting depth of the check handler; the change event fires only when the depth drops back to
    /// zero.
    /// </summary>
    private Int32 _intCheckDepth;

    private event EventHandler _eventLinkCheckChanged;

    #endregion

    #region Constructors

    public ListLinksAnchorModel(ZoneArea zoneAreaParent)
    : base(zoneAreaParent)
    {
      _linksChecked = new HashSet<LinkEx>();
      _linksCheckedReadOnly = new ReadOnlySet<LinkEx>(_linksChecked);
    }

    #endregion

    #region Properties

    public ImportLinkTree Links
    {
      get
      {
        return _viewLinksAnchor;
      }
      set
      {
        // Assigning the same tree again does nothing, so its check state is not reset.
        if (!Object.Equals(_viewLinksAnchor, value))
        {
          if (_viewLinksAnchor != null)
          {
            _viewLinksAnchor.NodeCheckChanged -= _viewLinksAnchor_NodeCheckChanged;
          }

          _viewLinksAnchor = value;
          // The set is emptied here and filled again by CheckAll below.
          _linksChecked.Clear();

          if (_viewLinksAnchor != null)
          {
            _viewLinksAnchor.ExpandCheckAll();
            _viewLinksAnchor.NodeCheckChanged += _viewLinksAnchor_NodeCheckChanged;

            // With the hold flag set inside CheckAll, the handler just attached ignores these
            // changes, and the event fires once at the end.
            CheckAll(true);
          }

          // The notification names CollectionLinks, which returns the same tree as Links.
          RaisePropertyChanged("CollectionLinks");
        }
      }
    }
    public ImportLinkTree CollectionLinks
    {
      get
      {
        return _viewLinksAnchor;
      }
    }

    public ReadOnlySet<LinkEx> LinksChecked
    {
      get
      {
        return _linksCheckedReadOnly;
      }
    }

    public event EventHandler LinkCheckChangedChanged
    {
      add
      {
        _eventLinkCheckChanged += value;
      }
      remove
      {
        _eventLinkCheckChanged -= value;
      }
    }
    protected virtual void OnLinkCheckChangedChanged()
    {
      if (_eventLinkCheckChanged != null)
      {
        _eventLinkCheckChanged(this, EventArgs.Empty);
      }
    }
    #endregion

    #region Commands

    private RelayCommand _relayCmdCheckItems;
    public RelayCommand CommandCheckItems
    {
      get
      {
        return _relayCmdCheckItems ?? (_relayCmdCheckItems
          = new RelayCommand(ActionCheckItems, CanCheckItems));
      }
    }

    private RelayCommand _relayCmdExpandFolders;
    public RelayCommand CommandExpandFolders
    {
      get
      {
        return _relayCmdExpandFolders ?? (_relayCmdExpandFolders
          = new RelayCommand(ActionExpandFolders, ActionCanExpandFolders));
      }
    }

    private RelayCommand _relayCmdOpenLink;
    public RelayCommand CommandOpenLink
    {
      get
      {
        return _relayCmdOpenLink ?? (_relayCmdOpenLink
          = new RelayCommand(ActionOpenLink, CanOpenLink));
      }
    }

    /// <summary>
    /// After lower-casing, "all" checks and "none" unchecks every node; any other string does
    /// nothing.
    /// </summary>
    private void ActionCheckItems(Object objParams)
    {
      if (_viewLinksAnchor == null)
      {
        return;
      }

      String strParameter = objParams as String;

      if (String.IsNullOrEmpty(strParameter))
      {
        return;
      }

      switch (strParameter.ToLower())
      {
        case "all":
          {
            CheckAll(true);
          }
          break;

        case "none":
          {
            CheckAll(false);
          }
          break;
      }
    }
    /// <summary>
    /// Any non-empty string enables the command, including values that ActionCheckItems ignores.
    /// </summary>
    private Boolean CanCheckItems(Object objParams)
    {
      if (_viewLinksAnchor == null)
      {
        return false;
      }

      if (String.IsNullOrEmpty(objParams as String))
      {
        return false;
      }

      return true;
    }

    private void ActionExpandFolders(Object objParams)
    {
      if (_viewLinksAnchor == null)
      {
        return;
      }

      // Matching is case-sensitive here, unlike ActionCheckItems; "lN" expands N+1 layers, for
      // example "l2" calls ExpandFirstLayers(3), "none" passes 1 and "all" passes Int32.MaxValue.
      switch (objParams.GetParameter<String>("none"))
      {
        case "all":
          {
            _viewLinksAnchor.ExpandFirstLayers(Int32.MaxValue);
          }
          break;

        case "none":
          {
            _viewLinksAnchor.ExpandFirstLayers(1);
          }
          break;

        case "l1":
          {
            _viewLinksAnchor.ExpandFirstLayers(2);
          }
          break;

        case "l2":
          {
            _viewLinksAnchor.ExpandFirstLayers(3);
          }
          break;

        case "l3":
          {
            _viewLinksAnchor.ExpandFirstLayers(4);
          }
          break;

        case "l4":
          {
            _viewLinksAnchor.ExpandFirstLayers(5);
          }
          break;
      }
    }
    private Boolean ActionCanExpandFolders(Object objParam)
    {
      if (_viewLinksAnchor == null)
      {
        return false;
      }

      return true;
    }

    private void ActionOpenLink(Object objParams)
    {
      LinkEx modelLink = objParams as LinkEx;

      if (modelLink != null)
      {
        // Bubbles an open-browser message through the zone, carrying the link's PageURL.
        Zone.SendOneBubble(this, new MsgOpenBrowserLinks(new OpenLinkRef() { LinkUrl = modelLink.PageURL, BrowserID = String.Empty }));
      }
    }
    private Boolean CanOpenLink(Object objParams)
    {
      if (objParams is LinkEx)
      {
        return true;
      }

      return false;
    }


    #endregion

    #region Methods Internal

    #region Control Logic

    private void _viewLinksAnchor_NodeCheckChanged(BoundTreeRoot<LinkEx> sender, BoundTreeNodeChangeEventArgs<LinkEx> args)
    {
      if (_bHoldCheckHandling)
      {
        return;
      }

      _intCheckDepth += 1;
      // A node without an item passes its state to its direct children. If those children raise
      // this handler in turn, the depth counter lets only the outermost call fire the event. For
      // example, checking a folder with two items runs at depth 1, the two nested calls run at
      // depth 2 and add both models, and the event fires once when the depth returns to 0.
      if (!args.Item.HasItem)
      {
        foreach (BoundTreeLeaf<LinkEx> viewChild in args.Item.Children)
        {
          viewChild.IsChecked = args.Item.IsChecked;
        }
      }
      else
      {
        // Nodes with an item update the set; a HashSet ignores a repeated add or a remove of an
        // absent model.
        if (args.Item.IsChecked)
        {
          _linksChecked.Add(args.Item.Model);
        }
        else
        {
          _linksChecked.Remove(args.Item.Model);
        }
      }
      _intCheckDepth -= 1;

      if (_intCheckDepth == 0)
      {
        OnLinkCheckChangedChanged();
      }
    }

    private void CheckAll(Boolean bCheck)
    {
      _bHoldCheckHandling = true;

      _linksChecked.Clear();
      _CheckAll(_viewLinksAnchor, bCheck);

      _bHoldCheckHandling = false;

      OnLinkCheckChangedChanged();
    }
    /// <summary>
    /// Recurses depth-first over the children; the node passed in keeps its own IsChecked. Only
    /// nodes with an item are added, and only when checking, because CheckAll has already emptied
    /// the set.
    /// </summary>
    private void _CheckAll(BoundTreeLeaf<LinkEx> nodeParent, Boolean bCheck)
    {
      foreach (BoundTreeLeaf<LinkEx> viewChild in nodeParent.Children)
      {
        if (bCheck && viewChild.HasItem)
        {
          _linksChecked.Add(viewChild.Model);
        }

        viewChild.IsChecked = bCheck;

        _CheckAll(viewChild, bCheck);
      }
    }

    #endregion

    #endregion
  }
}
