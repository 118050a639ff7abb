/*
 * Provides the view model for a sidebar that lists auto filers from two sources: one kept in the
 * open document's storage and one kept in a user directory on disk. It lets the user check, add,
 * rename, edit and delete filers, and run the checked filers against links. When the document
 * changes, handlers on both lists are detached and reattached, the document store is rebuilt, and
 * the check state is saved to and restored from document settings as JSON name sets. Renames work
 * on a cloned entry held in `_autoFilerEditing`. When the edit ends, the clone's values are copied
 * back, written to the owning store, and a refresh message is broadcast. Each command resolves its
 * target either from the command parameter or, when that is null, from the single selected row.
 */
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Document;
using VelriTro.Engine.Function.AutoFile;
using VelriTro.Engine.Function.AutoFile.Rules;
using VelriTro.Engine.Function.AutoFilerStore;
using VelriTro.Engine.Function.AutoFilerStore.Interface;
using VelriTro.Engine.Function.AutoFilerStore.Model;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Structure;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.Model.Collection;
using VelriTro.WPFGUI.Model.Helper;
using VelriTro.WPFGUI.WindowView.AutoFile;
using VelriTro.WPFGUI.WindowView.AutoFile.Params;
using VelriTro.WPFGUI.WindowView.Main.Model;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink
  {
  /// <summary>
  /// Sidebar that lists the Document and Shared Auto Filers, along with controls to add, edit and run them against links
  ///
  /// </summary>
  public class SharedAutoFileModel : Shared.LinkBaseModel
    {
    /// <summary>
    /// Only the shared store is created here, rooted in the "Auto Filer" user subdirectory, because
    /// it does not depend on a document; the document store is built later in OnDocumentChanged.
    /// AlignModels is skipped when running inside the designer.
    /// </summary>
    public SharedAutoFileModel( WelmeLio.Core.Architecture.ZoneManager.ZoneArea zoneAreaParent ) : base( zoneAreaParent )
      {
      this._viewAutoFilesDocument = new CheckAutoFilerCollection( );
      this._viewAutoFilesShared = new CheckAutoFilerCollection( );

      this._autoFilerSourceShared = new AutoFileStoreFileSystem( base.AppEnvironment.MakeUserSubDirectory( "Auto Filer" ) );

      if( !WelmeLio.ApplicationCore.WPF.ViewModel.BaseCoreViewModel.InDesignMode( ) )
        this.AlignModels( );
          
      }

    protected override void DisposeObject( )
      {
      // Drops references to both stores, both lists and the load tracker after base cleanup, so
      // nothing holds the collections once the panel is disposed.
      base.DisposeObject( );

      if( this._autoFilerSourceShared != null )
        this._autoFilerSourceShared = null;

      if( this._autoFilerSourceDocument != null )
        this._autoFilerSourceDocument = null;

      if( this._viewAutoFilesDocument != null )
        this._viewAutoFilesDocument = null;

      if( this._viewAutoFilesShared != null )
        this._viewAutoFilesShared = null;

      this._trackerLoad = null;
      }

    protected override void OnDocumentChanging( )
      {
      // Any open rename is cancelled first, so a half-finished edit is never saved into the
      // outgoing document or carried over to the next one.
      this.CloseEdit( false );

      if( this.VelriTroDocument != null )
        {
        // Check state is written to the outgoing document's settings before its store reference is
        // cleared. OnDocumentChanged reads the same keys back for the new document.
        SaveSettings( );

        // Every handler attached in OnDocumentChanged is detached here. Without this, switching
        // documents would stack duplicate subscriptions and each event would run its handler more
        // than once.
        this._viewAutoFilesDocument.CollectionChanged -= this.AutoFiles_CollectionChanged;
        this._viewAutoFilesDocument.SelectionChanged -= this.ViewAutoFilesDocument_SelectionChanged;
        this._viewAutoFilesDocument.CheckChanged -= this.ViewAutoFiles_CheckChanged;
        this._viewAutoFilesDocument.BeginEdit -= this.ViewAutoFiles_BeginEdit;
        this._viewAutoFilesDocument.EndEdit -= this.ViewAutoFiles_EndEdit;

        this._viewAutoFilesShared.CollectionChanged -= this.AutoFiles_CollectionChanged;
        this._viewAutoFilesShared.SelectionChanged -= this.ViewAutoFilesShared_SelectionChanged;
        this._viewAutoFilesShared.CheckChanged -= this.ViewAutoFiles_CheckChanged;
        this._viewAutoFilesShared.BeginEdit -= this.ViewAutoFiles_BeginEdit;
        this._viewAutoFilesShared.EndEdit -= this.ViewAutoFiles_EndEdit;

        // Only the document store is tied to the document; the shared store lives for the whole
        // panel, as the comment below notes.
        this._autoFilerSourceDocument = null;

        //
        // Wait to unload the Link View as the LinkSelection list may be modified
        //

        // Do not nullify the Shared Filer Source object
        }

      this._trackerLoad = null;

      base.OnDocumentChanging( );
      }

    protected override void OnDocumentChanged( )
      {
      if( this.VelriTroDocument != null )
        {
        // Handlers are attached only while a document is open, matching the detach in
        // OnDocumentChanging, which also runs only when a document exists.
        this._viewAutoFilesDocument.CollectionChanged += this.AutoFiles_CollectionChanged;
        this._viewAutoFilesDocument.CheckChanged += this.ViewAutoFiles_CheckChanged;
        this._viewAutoFilesDocument.SelectionChanged += this.ViewAutoFilesDocument_SelectionChanged;
        this._viewAutoFilesDocument.BeginEdit += this.ViewAutoFiles_BeginEdit;
        this._viewAutoFilesDocument.EndEdit += this.ViewAutoFiles_EndEdit;

        // Another sidebar View may have a reference as well
        this._viewAutoFilesShared.CollectionChanged += this.AutoFiles_CollectionChanged;
        this._viewAutoFilesShared.SelectionChanged += this.ViewAutoFilesShared_SelectionChanged;
        this._viewAutoFilesShared.CheckChanged += this.ViewAutoFiles_CheckChanged;
        this._viewAutoFilesShared.BeginEdit += this.ViewAutoFiles_BeginEdit;
        this._viewAutoFilesShared.EndEdit += this.ViewAutoFiles_EndEdit;

        // The document store wraps the new document's storage, so filers added to the Document
        // list are saved inside that document.
        this._autoFilerSourceDocument = new AutoFileStoreStorage( this.VelriTroDocument.VelriTroStorage );

        // Passing false reloads both lists and reapplies both saved check sets for the new
        // document.
        this.LoadSettings( false );
        }

      // Raised even when no document is open, so bindings on the lists and the execute state
      // refresh after a document is closed.
      this.RaisePropertyChanged( nameof( this.AutoFilesDocument ) );
      this.RaisePropertyChanged( nameof( this.AutoFilesShared ) );
      this.RaisePropertyChanged( nameof( this.CanExecute ) );

      base.OnDocumentChanged( );
      }

    private IAutoFileStore _autoFilerSourceDocument;
    private IAutoFileStore _autoFilerSourceShared;

    /// <summary>
    /// The setter cleans the typed text before storing it, so the bound textbox may show a changed
    /// value. CanAutoFilerAdd tests this cleaned name for duplicates.
    /// </summary>
    public  string              NewAutoFilerDocumentName        { get => this._newAutoFilerDocumentName;  set { value = AutoFileHelper.CleanAutoFilerNameEdit( value ); this.SetAndNotify( ref this._newAutoFilerDocumentName, value ); } }
    private string              _newAutoFilerDocumentName       = string.Empty;
    private CheckAutoFilerCollection     _viewAutoFilesDocument;
    public  CheckAutoFilerCollection     AutoFilesDocument               { get { return this._viewAutoFilesDocument; } }

    public  string              NewAutoFilerSharedName          { get => this._newAutoFilerSharedName; set { value = AutoFileHelper.CleanAutoFilerNameEdit( value ); this.SetAndNotify( ref this._newAutoFilerSharedName, value ); } }
    private string              _newAutoFilerSharedName         = string.Empty;
    private CheckAutoFilerCollection     _viewAutoFilesShared;
    public  CheckAutoFilerCollection     AutoFilesShared                 { get { return this._viewAutoFilesShared; } }

    /// <summary>
    /// Supplies the display entries of the AutoFilerScope enum for a scope picker. FilerScope holds
    /// the choice, and it defaults to All_Links_In_View.
    /// </summary>
    public IEnumerable<ListEntry<AutoFilerScope>> FilerScopeList          { get { return Enum<AutoFilerScope>.GetDisplayList( ); } }
    public AutoFilerScope                         FilerScope              { get { return _autoFilerScope; } set { this.SetAndNotify( ref this._autoFilerScope, value ); } }
    private AutoFilerScope                        _autoFilerScope         = AutoFilerScope.All_Links_In_View;

    /// <summary>
    /// Holds the clone being renamed, not the list item. Setting it also copies the clone's name
    /// into `_autoFilerEditingName` and notifies AutoFileNameEditing, so the rename box starts with
    /// the current name.
    /// </summary>
    public AutoFilerEntry       AutoFilerRenameing                        { get => this._autoFilerEditing;  set { this.SetAndNotify( ref this._autoFilerEditing, value ); this._autoFilerEditingName = this._autoFilerEditing?.Name; this.RaisePropertyChanged( nameof( this.AutoFileNameEditing ) ); } }
    private AutoFilerEntry      _autoFilerEditing;
    /// <summary>
    /// Cleaned text is written straight into the clone's Name, so CanSaveEdit sees the pending name
    /// at once. The real list entry changes only when the edit ends.
    /// </summary>
    public string               AutoFileNameEditing                       { get { return this._autoFilerEditingName; } set { value = AutoFileHelper.CleanAutoFilerNameEdit( value ); this._autoFilerEditing.Name = value; this.SetAndNotify( ref this._autoFilerEditingName, value ); } }
    private string              _autoFilerEditingName;
    /// <summary>
    /// The list that raised BeginEdit. CloseEdit uses it to end the edit on the right list, and it
    /// is null when no rename is open.
    /// </summary>
    private CheckAutoFilerCollection     _viewAutoFilesEditing;

    /// <summary>
    /// Both flags are false while a load tracker is set or a rename is open. They are raised again
    /// from BeginEdit and EndEdit so the bound controls lock and unlock.
    /// </summary>
    public bool                 CanAdd                         { get { if( this._trackerLoad != null ) return false; if( this._autoFilerEditing != null ) return false; return true; } }
    public bool                 CanChangeCheck                 { get { if( this._trackerLoad != null ) return false; if( this._autoFilerEditing != null ) return false; return true; } }

    /// <summary>
    /// Uses the same rule as CanAutoFilerExecute: an updatable document, a link container, and at
    /// least one checked filer in either list. It is raised after each check change.
    /// </summary>
    public bool                 CanExecute                     { get { if( !this.VelriTroDocument.CanUpdate( ) ) return false; if( this.LinkContainer == null ) return false; return ( this._viewAutoFilesDocument.CheckedCount > 0 || this._viewAutoFilesShared.CheckedCount > 0 ); } }

    /// <summary>
    /// A load in progress takes priority over an empty link selection. IsLoading follows the same
    /// order, so it is also true when no links are selected, not only while loading.
    /// </summary>
    public string               LoadingMessage                 { get { if( this._trackerLoad != null ) return "Loading..."; if( this.LinkSelection.Links.Count == 0 ) return "Select one or more links"; return String.Empty; } }
    public bool                 IsLoading                      { get { if( this._trackerLoad != null ) return true; if( this.LinkSelection.Links.Count == 0 ) return true; return false; } }

    private ITracker            _trackerLoad;
    /// <summary>
    /// Guards the two selection handlers against each other. Clearing one list's selection raises
    /// that list's SelectionChanged, which would otherwise clear the first list in turn.
    /// </summary>
    private bool                _bSelecting = false;

    #region Checks and Commands

    /// <summary>
    /// Does nothing when no rename is open. The argument is inverted before it is passed on, so
    /// CloseEdit(true) hands false to the list and CloseEdit(false) hands true.
    /// </summary>
    public void CloseEdit( bool bSave )
      {
      if( this._viewAutoFilesEditing == null )
        return;

      this._viewAutoFilesEditing.CloseEdit( !bSave );
      }

    /// <summary>
    /// Allows a save only when a rename is open on a known list and the pending name does not
    /// belong to a different filer.
    /// </summary>
    public bool CanSaveEdit( )
      {
      if( !this.VelriTroDocument.CanUpdate( ) )
        return false;

      // Do not allow saving w/o an editable item that matches
      if( this._autoFilerEditing == null )
        return false;

      if( this._viewAutoFilesEditing == null )
        return false;

      // Check that if the name matches another that the matched item is the editing item
      AutoFilerEntry itemEntry = this._viewAutoFilesEditing.Find( t => string.Compare( t.Name, this._autoFilerEditing.Name, StringComparison.CurrentCultureIgnoreCase ) == 0 );

      // if no item exists with the requested name, or the item found was the edit item is OK
      if( itemEntry == null || itemEntry.ID == this._autoFilerEditing.ID )
        return true;

      return false;
      }

    /// <summary>
    /// Each command is created on first access and cached in the field below it, so bindings always
    /// receive the same instance. The cancel command has no CanExecute predicate, so it is always
    /// enabled.
    /// </summary>
    public ICommand CommandCheckAll   { get { return _cmdCheckAll     ?? ( _cmdCheckAll     = new RelayCommand( ActionCheckAll,      CanCheckAll ) ); } }
    public ICommand CommandCheckNone  { get { return _cmdCheckNone    ?? ( _cmdCheckNone    = new RelayCommand( ActionCheckNone,     CanCheckNone ) ); } }
    public ICommand CommandAutoFilerAdd { get { return _cmdAutoFilerAdd     ?? ( _cmdAutoFilerAdd     = new RelayCommand( ActionAutoFilerAdd,      CanAutoFilerAdd ) ); } }
    public ICommand CommandAutoFilerDelete { get { return _cmdAutoFilerDelete  ?? ( _cmdAutoFilerDelete  = new RelayCommand( ActionAutoFilerDelete,   CanAutoFilerDelete ) ); } }
    public ICommand CommandAutoFilerRename { get { return _cmdAutoFilerRename  ?? ( _cmdAutoFilerRename  = new RelayCommand( ActionAutoFilerRename,   CanAutoFilerRename ) ); } }
    public ICommand CommandAutoFilerEdit { get { return _cmdAutoFilerEdit    ?? ( _cmdAutoFilerEdit    = new RelayCommand( ActionAutoFilerEdit,     CanAutoFilerEdit ) ); } }
    public ICommand CommandAutoFilerExecute { get { return _cmdAutoFilerExecute ?? ( _cmdAutoFilerExecute = new RelayCommand( ActionAutoFilerExecute,  CanAutoFilerExecute ) ); } }
    public ICommand CommandAutoFilerSave { get { return _cmdAutoFilerSave    ?? ( _cmdAutoFilerSave    = new RelayCommand( ActionAutoFilerSave,     CanAutoFilerSave ) ); } }
    public ICommand CommandAutoFilerSaveCancel { get { return _cmdAutoFilerSaveCancel ?? ( _cmdAutoFilerSaveCancel = new RelayCommand( ActionAutoFilerSaveCancel )   ); } }

    private RelayCommand _cmdCheckAll;
    private RelayCommand _cmdCheckNone;
    private RelayCommand _cmdAutoFilerAdd;
    private RelayCommand _cmdAutoFilerDelete;
    private RelayCommand _cmdAutoFilerRename;
    private RelayCommand _cmdAutoFilerEdit;
    private RelayCommand _cmdAutoFilerExecute;
    private RelayCommand _cmdAutoFilerSave;
    private RelayCommand _cmdAutoFilerSaveCancel;
#endregion

    private void ActionCheckAll( object objParams )
      {
      if( !this.VelriTroDocument.CanView( ) )
        return;

      // The target list is the Owner of the resolved row. That row is either the parameter or the
      // single selected row, so Check All acts on whichever list that row belongs to.
      CheckAutoFilerCollection collectionContext = ( this.ResolveContextAutoFile( objParams )?.Owner as CheckAutoFilerCollection );
      if( collectionContext != null )
        collectionContext.SetCheckedItems( i => true, true );
      }

    private bool CanCheckAll( object objParams )
      {
      if( !this.VelriTroDocument.CanView( ) )
        return false;

      CheckAutoFilerCollection collectionContext = ( this.ResolveContextAutoFile( objParams )?.Owner as CheckAutoFilerCollection );
      // Enabled only while some item in that list is still unchecked. For example, 2 checked out
      // of 5 enables it, and 5 out of 5 disables it.
      return ( collectionContext != null && collectionContext.CheckedCount < collectionContext.Count );
      }

    private void ActionCheckNone( object objParams )
      {
      if( !this.VelriTroDocument.CanView( ) )
        return;

      CheckAutoFilerCollection collectionContext = ( this.ResolveContextAutoFile( objParams )?.Owner as CheckAutoFilerCollection );
      if( collectionContext != null )
        collectionContext.SetCheckedItems( i => true, false );
      }

    private bool CanCheckNone( object objParams )
      {
      if( !this.VelriTroDocument.CanView( ) )
        return false;

      CheckAutoFilerCollection collectionContext = ( this.ResolveContextAutoFile( objParams )?.Owner as CheckAutoFilerCollection );
      // Enabled only while at least one item in the resolved list is checked.
      return ( collectionContext != null && collectionContext.CheckedCount > 0 );
      }

    private void ActionAutoFilerAdd( object objParams )
      {
      // The parameter string is compared with "DOCUMENT". Any other value sends the add to the
      // shared name, list and store.
      string which = objParams.GetParameter<string>( "DOCUMENT" );

      string strNewName;
      CheckAutoFilerCollection filerCollection;
      IAutoFileStore storeProvider;

      // Determine where the add comes 
      if( which == "DOCUMENT" )
        {
        strNewName = this._newAutoFilerDocumentName;
        filerCollection = this._viewAutoFilesDocument;
        storeProvider = this._autoFilerSourceDocument;
        }
      else
        {
        strNewName = this._newAutoFilerSharedName;
        filerCollection = this._viewAutoFilesShared;
        storeProvider = this._autoFilerSourceShared;
        }

      // The list builds the new entry from the typed name. The entry is then taken out again so it
      // can be registered with the store first and re-added afterwards.
      AutoFilerEntry autofiler = filerCollection.AddNextName( strNewName );
      filerCollection.Remove( autofiler );

      storeProvider.AddAutoFilerEntry( autofiler );

      // Ensure that the list is sorted
      int idxNew = filerCollection.Add( autofiler );

      // Clear the textbox on a successful add
      if( which == "DOCUMENT" )
        NewAutoFilerDocumentName = string.Empty;
      else
        NewAutoFilerSharedName = string.Empty;

      // Check state is persisted before the editor opens, so the document settings match the lists
      // at that point.
      this.SaveSettings();

      // Find the item
      ShowAutoFilerEdit( filerCollection[ idxNew ] );
      }

    /// <summary>
    /// Uses the same "DOCUMENT" parameter test as ActionAutoFilerAdd, so the name check runs
    /// against the same list that the add would use.
    /// </summary>
    private bool CanAutoFilerAdd( object objParams )
      {
      if( !this.VelriTroDocument.CanUpdate( ) )
        return false;

      CheckAutoFilerCollection collectionContext;
      string autoFileName;   

      if( objParams.GetParameter<string>( "DOCUMENT" ) == "DOCUMENT" )
        {
        autoFileName = this._newAutoFilerDocumentName;
        collectionContext = this._viewAutoFilesDocument;
        }
      else
        {
        autoFileName = this._newAutoFilerSharedName;
        collectionContext = this._viewAutoFilesShared;
        }

      // Do not allow add where there is an edit, or add with an existing name       
      return ( ( this._autoFilerEditing == null ) && ( !collectionContext.ContainsName( autoFileName ) ) );
      }

    private void ActionAutoFilerRename( object objParams )
      {
      // Rename only switches the row into edit mode. The row's list then raises BeginEdit, which
      // sets up the clone and the editing list.
      ItemCheckSync<string, AutoFilerEntry> checkItem = this.ResolveContextAutoFile( objParams );
      if( checkItem != null )
        (( ItemEditSync<string, AutoFilerEntry> ) checkItem).IsEditing = true;
      }

    private bool CanAutoFilerRename( object objParams )
      {
      if( !this.VelriTroDocument.CanUpdate( ) )
        return false;

      // Requires either a row passed as the parameter or exactly one selected row across both
      // lists.
      return this.HaveContextAutoFile( objParams );
      }

    private void ActionAutoFilerEdit( object objParams )
      {
      if( !this.VelriTroDocument.CanUpdate( ) )
        return;

      ItemCheckSync<string, AutoFilerEntry> checkItem = this.ResolveContextAutoFile( objParams );
      // Check state is saved before the rule editor opens.
      SaveSettings( );

      this.ShowAutoFilerEdit( checkItem );
      }

    private bool CanAutoFilerEdit( object objParams )
      {
      if( !this.VelriTroDocument.CanUpdate( ) )
        return false;

      return this.HaveContextAutoFile( objParams );
      }

    private void ActionAutoFilerExecute( object objParams )
      {
      if( !this.VelriTroDocument.CanUpdate( ) )
        return;

      if( this.LinkContainer == null )
        return;

      // Rule sets are collected in a fixed order, document filers first and then shared ones, and
      // passed to the executor in that order.
      var ruleSets = new List<AutoFiler>( );

      // Document first
      foreach( AutoFilerEntry checkItem in this._viewAutoFilesDocument.GetCheckedItems( ) )
        {
        AutoFiler replaceSet = this._autoFilerSourceDocument.LoadAutoFiler( checkItem.ID );
        // A filer that fails to load, or that has no rules, is left out rather than sent to the
        // executor.
        if( replaceSet != null && replaceSet.Rules.Count > 0 )
          ruleSets.Add( replaceSet );
        }

      // Shared sets
      foreach( AutoFilerEntry checkItem in this._viewAutoFilesShared.GetCheckedItems( ) )
        {
        AutoFiler replaceSet = this._autoFilerSourceShared.LoadAutoFiler( checkItem.ID );
        if( replaceSet != null && replaceSet.Rules.Count > 0 )
          ruleSets.Add( replaceSet );
        }

      IEnumerable<LinkURL> links = null;

      var executor = new FilerExecutor( ruleSets );

      switch( this._autoFilerScope )
        {
        // Any scope value not listed falls back to the selected links only.
        default:
        case AutoFilerScope.Selected_Links_In_View:
          links = this.LinkContainer.GetSelectedLinks( ).Select( l => new LinkURL( l ) );
          break;

        case AutoFilerScope.All_Links_In_View:
          links = this.LinkContainer.GetAllLinks( ).Select( l => new LinkURL( l ) );
          break;

        case AutoFilerScope.All_Links_In_Document:
          links = null;  // Indicates to search the complete Document
          break;
        }

      // The run is started on the document's async updater. AsyncAutoFileComplete is given as the
      // completion callback.
      this.VelriTroDocument.AsyncUpdate.StartAutoFileLinks( executor, links, true, this.AsyncAutoFileComplete );
      }

    private void AsyncAutoFileComplete( ITracker<Engine.Actions.Update.Automated.AutoFileLinksResult> obj )
      {
      // Little feed back other than the links taken out of the Link View (if on Level 1)
      }

    private bool CanAutoFilerExecute( object objParams )
      {
      if( !this.VelriTroDocument.CanUpdate( ) )
        return false;

      if( this.LinkContainer == null )
        return false;

      return ( this._viewAutoFilesDocument.CheckedCount > 0 || this._viewAutoFilesShared.CheckedCount > 0 );
      }

    private void ActionAutoFilerDelete( object objParams )
      {
      // The plural resolver is used here. With a null parameter it only looks at the Document
      // list, unlike Edit and Rename.
      ItemCheckSync<string, AutoFilerEntry> checkItem = this.ResolveContextAutoFiles( objParams );

      // Confirm
      var msgConfirm = new MsgActionConfirmSingle( )
        {
        Name = "Confirm Delete",
        Message = "Are you sure you want to delete this Auto Filer?"
        };

      // The confirmation message is sent through the application mediator, and its Proceed flag is
      // read after SendOne returns. The user's answer therefore has to be filled in during that
      // call.
      ZoneApplication.Current.Mediator.SendOne( this, msgConfirm );

      if( !msgConfirm.Proceed )
        return;      

      if( checkItem.Owner is CheckAutoFilerCollection autoFilerCollection )
        {
        IAutoFileStore storeProvider;

        // Determine where the delete comes from 
        if( autoFilerCollection == this._viewAutoFilesDocument )
          storeProvider = this._autoFilerSourceDocument;
        else
          storeProvider = this._autoFilerSourceShared;

        // The entry is removed from the store before it is removed from the list.
        storeProvider.RemoveAutoFilerEntry( checkItem.ID );
        autoFilerCollection.Remove( checkItem.Model );
        }
      }

    private bool CanAutoFilerDelete( object objParams )
      {
      if( !this.VelriTroDocument.CanUpdate( ) )
        return false;

      return this.HaveContextAutoFiles( objParams );
      }

    private void ActionAutoFilerSave( object obj )
      {
      this.CloseEdit( true );
      }

    private bool CanAutoFilerSave( object obj )
      {
      return this.CanSaveEdit( );
      }

    private void ActionAutoFilerSaveCancel( object obj )
      {
      this.CloseEdit( false );
      }

    public override LinkPanelType PanelType { get { return LinkPanelType.AutoFile; } }

    /// <summary>
    /// Declares the display elements this panel covers. EndEdit broadcasts refreshes for the same
    /// element.
    /// </summary>
    public override DisplayElements Elements { get { return ( DisplayElements.AutoFileSets ); } }

    public override int Frequency { get { return 750; } }

    /// <summary>
    /// A refresh reloads only the shared list and its checks, and keeps the document list as it is.
    /// </summary>
    public override void StartRefresh( DisplayElements displayElements )
      {
      this.LoadSettings( true );
      }

    private bool HaveContextAutoFile( object objParams )
      {
      // We have a Document Selected, to which we know the Sets
      if( !this.HaveDocument )
        return false;

      if( objParams == null )
        {
        // With no parameter, exactly one selected row in either list counts as a context. Two
        // selected rows in one list do not.
        if( this._viewAutoFilesDocument.SelectedCount == 1 || this._viewAutoFilesShared.SelectedCount == 1 )
          return true;

        return false;
        }

      if( objParams is ItemCheckSync<string, AutoFilerEntry> itemCheck )
        return true;

      return false;
      }

    private ItemCheckSync<string, AutoFilerEntry> ResolveContextAutoFile( object objParams )
      {
      if( !this.HaveDocument )
        return null;

      if( objParams == null )
        {
        // The document list is checked first, so it wins if both lists somehow have a single
        // selected row. The selection handlers normally keep only one list selected.
        if( this._viewAutoFilesDocument.SelectedCount == 1 )
          return this._viewAutoFilesDocument.FirstSelectedEntry( );
        else if( this._viewAutoFilesShared.SelectedCount == 1 )
          return this._viewAutoFilesShared.FirstSelectedEntry( );
        }
      else
        {
        return objParams as ItemCheckSync<string, AutoFilerEntry>;
        }

      return null;
      }

    private bool HaveContextAutoFiles( object objParams )
      {
      // We have a Document Selected, to which we know the Sets
      if( !this.HaveDocument )
        return false;

      if( objParams == null )
        {
        // With no parameter, only the document list's selection counts, and any number of selected
        // rows is enough.
        if( this._viewAutoFilesDocument.SelectedCount > 0 )
          return true;

        return false;
        }

      if( objParams is ItemCheckSync<string, AutoFilerEntry> itemCheck )
        return true;

      return false;
      }

    private ItemCheckSync<string, AutoFilerEntry> ResolveContextAutoFiles( object objParams )
      {
      if( !this.HaveDocument )
        return null;

      // We only consider those in the current Document section
      if( objParams == null )
        {
        // Returns the first selected document row. Only that one row is deleted, even if several
        // are selected.
        return this._viewAutoFilesDocument.FirstSelectedEntry( );
        }
      else
        {
        if( objParams is ItemCheckSync<string, AutoFilerEntry> itemCheckEntry )
          return itemCheckEntry;
        }

      return null;
      }

    protected override void OnSelectionChanged( )
      {
      // A change in the link selection cancels any open rename before the base class handles the
      // new selection. The loading message is raised afterwards because it depends on the link
      // count.
      this.CloseEdit( false );
      base.OnSelectionChanged( );
      this.RaisePropertyChanged( nameof( this.LoadingMessage ) );
      }

    private void AutoFiles_CollectionChanged( object sender, NotifyCollectionChangedEventArgs args )
      {
      // Every collection action leads to an empty branch, so list changes cause no work here.
      switch( args.Action )
        {
        case NotifyCollectionChangedAction.Add:
          break;

        case NotifyCollectionChangedAction.Remove:
          break;

        case NotifyCollectionChangedAction.Replace:
          break;

        case NotifyCollectionChangedAction.Move:
        case NotifyCollectionChangedAction.Reset:
        default:
          break;
        }
      }

    private void ViewAutoFilesDocument_SelectionChanged( BoundItemCollectionSync<string, AutoFilerEntry, ItemCheckSync<string, AutoFilerEntry>> sender, BoundSelectChangeSyncEventArgs<string, AutoFilerEntry> args )
      {
      if( this._bSelecting )
        return;

      // A single selection in this list cancels any open rename on either list.
      if( ( sender as CheckAutoFilerCollection ).SelectedCount == 1 )
        this.CloseEdit( false );

      this._bSelecting = true;

      // Unselect the other list
      this._viewAutoFilesShared.SelectAllItems( false );

      this._bSelecting = false;
      }

    private void ViewAutoFilesShared_SelectionChanged( BoundItemCollectionSync<string, AutoFilerEntry, ItemCheckSync<string, AutoFilerEntry>> sender, BoundSelectChangeSyncEventArgs<string, AutoFilerEntry> args )
      {
      if( this._bSelecting )
        return;

      if( ( sender as CheckAutoFilerCollection ).SelectedCount == 1 )
        this.CloseEdit( false );

      this._bSelecting = true;

      // Unselect the other list
      this._viewAutoFilesDocument.SelectAllItems( false );

      this._bSelecting = false;
      }

    private void ViewAutoFiles_CheckChanged( BoundItemCollectionSync<string, AutoFilerEntry, ItemCheckSync<string, AutoFilerEntry>> sender, BoundCheckChangeSyncEventArgs<string, AutoFilerEntry> args )
      {
      // Any check change cancels an open rename, then refreshes CanExecute, since the checked
      // counts feed it.
      this.CloseEdit( false );

      this.RaisePropertyChanged( nameof( this.CanExecute ) );
      }

    private void ViewAutoFiles_BeginEdit( BoundItemCollectionSync<string, AutoFilerEntry, ItemCheckSync<string, AutoFilerEntry>> sender, BoundSelectEditSyncEventArgs<string, AutoFilerEntry> args )
      {
      // The list that started the edit is kept so CloseEdit and EndEdit act on it. The entry is
      // cloned so rename keystrokes never touch the list item until the edit is committed.
      this._viewAutoFilesEditing = sender as CheckAutoFilerCollection;
      this.AutoFilerRenameing = ( AutoFilerEntry ) args.Item.Model.Clone( );

      this.RaisePropertyChanged( nameof( this.CanAdd ) );
      this.RaisePropertyChanged( nameof( this.CanChangeCheck ) );
      }

    private void ViewAutoFiles_EndEdit( BoundItemCollectionSync<string, AutoFilerEntry, ItemCheckSync<string, AutoFilerEntry>> sender, BoundSelectEditSyncEventArgs<string, AutoFilerEntry> args )
      {
      // Works only when a clone is held. The clone's ID is used to find the real entry in the list
      // that raised the event.
      if( this._autoFilerEditing != null )
        {
        if( sender is CheckAutoFilerCollection autoEditCollection )
          {
          AutoFilerEntry autoEditEntry = autoEditCollection.Find( this._autoFilerEditing.ID );
          if( autoEditEntry != null )
            {
            if( args.Cancelled )
              {
              // Do not allow a cancelled new name to remain in the list
              if( autoEditEntry.IsNew( ) )
                autoEditCollection.Remove( autoEditEntry );
              }
            else
              {
              DisplayElements displayElement = DisplayElements.AutoFileSets;

              // Update the original with the changed values
              autoEditEntry.UpdateFrom( this._autoFilerEditing );

              // Move this item in place in the sidebar, since the name may have changed
              autoEditCollection.Remove( autoEditEntry );

              // Save to the store that owns the edited list
              IAutoFileStore storeProvider = ( autoEditCollection == this._viewAutoFilesDocument ) ? this._autoFilerSourceDocument : this._autoFilerSourceShared;

              // New entries are added to the store. Existing ones are updated, and their refresh
              // also names DocumentLinks, since renaming an existing filer can change what links
              // show.
              if( autoEditEntry.IsNew( ) )
                storeProvider.AddAutoFilerEntry( autoEditEntry );
              else
                {
                storeProvider.UpdateAutoFilerEntry( autoEditEntry );
                displayElement |= DisplayElements.DocumentLinks | DisplayElements.AutoFileSets;
                }

              autoEditCollection.Add( autoEditEntry );

              // The refresh goes to every listener in this panel's zone, carrying AutoFileSets
              // plus DocumentLinks for updates.
              this.Zone.Mediator.SendAll( this, new MsgRefreshView( displayElement ) );
              }
            }
          }

        // Cleared on every path, including an entry not being found, so CanAdd and CanChangeCheck
        // unlock below.
        this._autoFilerEditing = null;
        }

      this._viewAutoFilesEditing = null;

      this.RaisePropertyChanged( nameof( this.CanAdd ) );
      this.RaisePropertyChanged( nameof( this.CanChangeCheck ) );
      }

    private void ShowAutoFilerEdit( ItemCheckSync<string, AutoFilerEntry> itemCheck )
      {
      // A null row, or a row whose owner is not a CheckAutoFilerCollection, opens nothing.
      if( itemCheck?.Owner is CheckAutoFilerCollection autoFilerCollection )
        {
        IAutoFileStore currentSource;

        // Determine where the edit comes from 
        if( autoFilerCollection == this._viewAutoFilesDocument )
          currentSource = this._autoFilerSourceDocument;
        else
          currentSource = this._autoFilerSourceShared;

        // Bind to the window
        var editSource = new AutoFileEditParams( this.VelriTroDocument, currentSource, itemCheck.Model );

        // Show Window
        _ = this.ViewManager.ShowViewInline<WindowEditRuleSetModel>( this,
                (re) =>
                  {
                  re.EditSource = editSource;
                  } );
        }
      }

    private void LoadSettings( bool sharedOnly )
      {
      // When sharedOnly is true, the document list and its checks are left as they are. Otherwise
      // the document list is cleared and reloaded from the document store, if one exists.
      if( !sharedOnly )
        {
        this._viewAutoFilesDocument.Clear( );
        if( this._autoFilerSourceDocument != null )
          this._viewAutoFilesDocument.Load( this._autoFilerSourceDocument.FetchAutoFilerEntrys( ) );
        // Saved checks are reapplied by name after loading. An empty or missing setting leaves the
        // freshly loaded items as they are.
        this.SetChecks( this._viewAutoFilesDocument, this.VelriTroDocument.GetSetting<string>( "AutoFile/ChecksDocument", String.Empty ) );
        }

      this._viewAutoFilesShared.Clear( );
      if( this._viewAutoFilesShared != null )
        this._viewAutoFilesShared.Load( this._autoFilerSourceShared.FetchAutoFilerEntrys( ) );
      // The shared checks are stored in the current document's settings, so each document
      // remembers its own set of checked shared filers.
      this.SetChecks( this._viewAutoFilesShared, this.VelriTroDocument.GetSetting<string>( "AutoFile/ChecksShared", String.Empty ) );
      }

    private void SaveSettings( )
      {
      // Both lists' checks are written to the current document under fixed keys that LoadSettings
      // reads back.
      this.VelriTroDocument.UpdateSetting( "AutoFile/ChecksDocument", this.GetChecks( this._viewAutoFilesDocument ) );
      this.VelriTroDocument.UpdateSetting( "AutoFile/ChecksShared", this.GetChecks( this._viewAutoFilesShared ) );
      }

    private void SetChecks( CheckAutoFilerCollection autoFilerView, string checkNames )
      {
      if( !String.IsNullOrEmpty( checkNames) )
        {
        // The setting is a JSON array of names. Matching uses the set's default string comparer,
        // so a saved "Music" does not match an item named "music".
        HashSet<string> setCheckNames = JSON.Decode<HashSet<string>>( checkNames );

        // Items are matched by name, not ID. For example, a saved set of ["A","C"] over items A, B
        // and C checks A and C. If two items share a name, both are checked.
        autoFilerView.SetCheckedItems( ( item ) => setCheckNames.Contains( item.Name ) );
        }
      }

    private string GetChecks( CheckAutoFilerCollection autoFilerView )
      {
      // Only checked names are stored, and the set collapses duplicate names into one entry. For
      // example, checked items A and C encode as a two-name JSON array.
      return JSON.Encode( new HashSet<string>( autoFilerView.GetCheckedItems( ).Select( item => item.Name ) ) );
      }
    /// <summary>
    /// Scope choices for the auto filer run. ActionAutoFilerExecute maps the two view scopes to
    /// selected or all links from the link container, and maps All_Links_In_Document to a null link
    /// list.
    /// </summary>
    public enum AutoFilerScope
      {
      Selected_Links_In_View,

      All_Links_In_View,

      All_Links_In_Document,
      }
    }
  }
