using System;
using System.Collections.Generic;
using System.Linq;

using WelmeLio.Core.Architecture.ZoneManager;

using VelriTro.Storage.Contract.Structure;

using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Main.Model;
using VelriTro.WPFGUI.WindowView.Shared;
using VelriTro.WPFGUI.WindowView.Main.Interface;

using VelriTro.Engine.Constant;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink.Shared
  {
  /// <summary>
  /// the standardised version of the LinkContent ViewModel.
  /// 
  /// it references the LinkContainer, which is the central hub of all links in the document window
  /// but the advantage of this class is the standardisation of base structure and interfaces.
  /// </summary>
  public abstract class LinkBaseModel
    : VelriTroDocumentViewModel
    , ILinkPanel
    , IRefreshableLinks
    {
    public abstract LinkPanelType PanelType { get; }
    public abstract DisplayElements Elements { get; }
    public abstract int Frequency { get; }
    public abstract void StartRefresh(  DisplayElements displayElements );
    #region Private Constructor and Destructor
    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="zoneAreaParent">zone to relate to</param>
    protected LinkBaseModel(ZoneArea zoneAreaParent )
      : base(zoneAreaParent)
      {
      // Registered for the object's whole lifetime. Messages that arrive before a container has
      // been located are answered with false.
      Zone.Mediator.Register<MsgSelectedLinksChanged>(this , Handler_LinkSelectionChanged);
      }
    /// <summary>
    /// Destructor
    /// </summary>
    protected override void DisposeObject ( )
      {
      base.DisposeObject ( );
      }
    #endregion

    #region Private Fields
    private ILinkContainerFull _linkContainer = null;
    #endregion

    #region Private Methods
    private bool Handler_LinkSelectionChanged ( object sender , MsgSelectedLinksChanged msgSelectedLinks )
      {
      if ( _linkContainer != null )
        {
        // A null result from GetSelectedLinks clears the selection, and UpdateList reports that as
        // a change.
        if ( _linkSelection.UpdateList(_linkContainer.GetSelectedLinks ( )?.Select ( l => l.FullPath )) )
          { OnSelectionChanged ( ); }
        return true;
        }
      return false;
      }
    private void CheckLinks ( )
      {
      // The container is located again on every alignment. If none is found, the previous
      // selection is left as it is.
      LinkContainer = Zone.Registery.Locate<ILinkContainerFull> ( );
      //If there is a valid container, notify the corresponding registered elements
      if ( _linkContainer != null )
        {
        _linkSelection.UpdateList(_linkContainer.GetSelectedLinks ( ).Select(l=>l.FullPath) );
        // Raised unconditionally, so subscribers refresh after every alignment even when the
        // selection did not change.
        OnSelectionChanged ( );
        }
      }

    #endregion

    #region Protected Properties

    protected bool HaveLinks => _linkSelection.HaveLinks ( );

    /// <summary>
    /// Will be called when the collection combination changes, raises the 
    /// event for external objects to update their data context
    /// </summary>
    protected virtual void OnSelectionChanged ( )
      {
      // Does nothing when there are no subscribers.
      if ( LinksIDsChanged != null )
        { LinksIDsChanged.Invoke ( this , EventArgs.Empty ); }
      }

    #endregion

    #region Protected Properties
    /// <summary>
    /// the link container who is keeping track of the current active links to display
    /// </summary>
    public ILinkContainerFull LinkContainer
      {
      get => _linkContainer;
      private set
        {
        if ( !Equals ( _linkContainer , value ) )
          {
          _linkContainer = value;
          RaisePropertyChanged ( nameof ( LinkContainer ) );
          }
        }
      }

    //list selecteded links
    private readonly LinkSelection _linkSelection = new LinkSelection();
    /// <summary>
    /// a helper to detect updates in rthe underlying link toggle flags
    /// </summary>
    protected LinkSelection LinkSelection => _linkSelection;
    public event EventHandler LinksIDsChanged;

    #endregion
    public virtual bool IsLarge => false;
    #region IRefreshableLinks
    /// <summary>
    /// Returns null rather than an empty sequence while no container is known. The query is
    /// deferred, so it reads the list when it is enumerated.
    /// </summary>
    public IEnumerable<long> GetLinkIDs ()
      {
      if ( _linkContainer != null )
        { return _linkSelection.Links.Select(link => link.PageID); }
      return null;
      }
    #endregion
    protected override void AlignModels ( )
      {
      base.AlignModels ( );
      // The base alignment runs first, and only then is the container located.
      CheckLinks();
      }


    }
  }
