/*
 * View model for a panel that lists the notes of the currently selected links and lets the user
 * view, copy, edit or reveal them. A selection change starts an asynchronous fetch through the
 * document's AsyncRead. The completion is moved onto the UI dispatcher and then published as
 * DocumentNotes. One note at a time is edited, through _linkNoteEditing, TextEditing and
 * _editingSecret. CloseEdit writes the text back, encrypting it for secret notes, and starts an
 * asynchronous update. Every secret action first goes through Secret_CheckKey, which may prompt
 * for a password or open the options page when no key is loaded.
 */
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using System.Collections.Generic;
using System.Windows;
using VelriTro.Engine.Actions.Read;
using VelriTro.Engine.Actions.Update.LinksContent;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Helper;
using VelriTro.Engine.Mapper;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.AutoFile;
using VelriTro.WPFGUI.WindowView.AutoFile.Params;
using VelriTro.WPFGUI.WindowView.EnterPassword;
using VelriTro.WPFGUI.WindowView.EnterPassword.Constant;
using VelriTro.WPFGUI.WindowView.EnterPassword.Params;
using VelriTro.WPFGUI.WindowView.Main.Model;
using VelriTro.WPFGUI.WindowView.Main.PanelLink.Shared;
using VelriTro.WPFGUI.WindowView.Options.Constants;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink
{
  public class LinkNotesModel : LinkBaseModel
  {
    public LinkNotesModel(ZoneArea zoneAreaParent) : base(zoneAreaParent)
    {
      // AlignModels is skipped when the view model is created by the designer.
      if (!BaseCoreViewModel.InDesignMode())
      {
        this.AlignModels();
      }
    }

    protected override void DisposeObject()
    {
      // Dropping the tracker makes any fetch completion that arrives after disposal fail the
      // identity check in SyncFetchNotesComplete, so it is ignored.
      this._trackerLoad = null;
      base.DisposeObject();
    }

    public List<LinkNote> DocumentNotes
    {
      get
      {
        return this._listNotes;
      }
      private set
      {
        this.SetAndNotify<List<LinkNote>>(ref this._listNotes, value, nameof (DocumentNotes), false);
      }
    }

    public LinkNote NoteEditing
    {
      get
      {
        return this._linkNoteEditing;
      }
      private set
      {
        // IsViewing and IsEditing are derived from _linkNoteEditing, so they are re-announced only
        // when the note actually changed.
        if (!this.SetAndNotify<LinkNote>(ref this._linkNoteEditing, value, nameof (NoteEditing), false))
          return;
        this.RaisePropertyChanged("IsViewing");
        this.RaisePropertyChanged("IsEditing");
      }
    }

    /// <summary>
    /// IsEditing and IsViewing are always opposites; both depend only on whether a note is being
    /// edited.
    /// </summary>
    public bool IsEditing
    {
      get
      {
        return this._linkNoteEditing != null;
      }
    }

    public bool IsViewing
    {
      get
      {
        return this._linkNoteEditing == null;
      }
    }

    public string TextEditing
    {
      get
      {
        return this._strTextEditing;
      }
      set
      {
        this.SetAndNotify<string>(ref this._strTextEditing, value, nameof (TextEditing), false);
      }
    }

    /// <summary>
    /// Inverse of _editingSecret; the TextEditingSecret setter raises its change notification.
    /// </summary>
    public bool TextEditingNormal
    {
      get
      {
        return !this._editingSecret;
      }
    }

    public bool TextEditingSecret
    {
      get
      {
        return this._editingSecret;
      }
      set
      {
        if (!this.SetAndNotify<bool>(ref this._editingSecret, value, nameof (TextEditingSecret), false))
          return;
        this.RaisePropertyChanged("TextEditingNormal");
      }
    }

    public bool TextWrap
    {
      get
      {
        return this._textWrap;
      }
      set
      {
        this.SetAndNotify<bool>(ref this._textWrap, value, nameof (TextWrap), false);
      }
    }

    public string LoadingMessage
    {
      get
      {
        // A running fetch takes priority over the selection check: with no tracker and zero links
        // the message is "Select one or more links", and with links loaded it is empty.
        if (this._trackerLoad != null)
          return "Loading...";
        return this.LinkSelection.Links.Count == 0 ? "Select one or more links" : string.Empty;
      }
    }

    public bool IsLoading
    {
      get
      {
        // Also true for an empty selection, so the panel shows the message instead of a list.
        return this._trackerLoad != null || this.LinkSelection.Links.Count == 0;
      }
    }

    protected override void OnDocumentChanging()
    {
      // Any open edit belongs to the old document, so it is discarded rather than saved, and the
      // pending fetch is orphaned.
      this.CloseEdit(false);
      this._trackerLoad = null;
      base.OnDocumentChanging();
    }

    protected override void OnDocumentChanged()
    {
      this.NoteEditing = null;
      this.DocumentNotes = null;
      base.OnDocumentChanged();
    }

    protected override void OnSelectionChanged()
    {
      // An open edit is saved before the notes for the new selection are fetched.
      this.CloseEdit(true);
      this.StartFetchNotes();
      base.OnSelectionChanged();
    }

    public RelayCommand CommandUseInAutoFile
    {
      get
      {
        // Commands are created on first access and cached in their fields.
        return this._cmdUseInAutoFile ?? (this._cmdUseInAutoFile = new RelayCommand(new System.Action<object>(this.ActionUseInAutoFile), new System.Predicate<object>(this.CanUseInAutoFile)));
      }
    }

    public RelayCommand CommandCopy
    {
      get
      {
        return this._cmdCopy ?? (this._cmdCopy = new RelayCommand(new System.Action<object>(this.ActionCopy), new System.Predicate<object>(this.CanCopy)));
      }
    }

    public RelayCommand CommandCopyAll
    {
      get
      {
        return this._cmdCopyAll ?? (this._cmdCopyAll = new RelayCommand(new System.Action<object>(this.ActionCopyAll), new System.Predicate<object>(this.CanCopyAll)));
      }
    }

    public RelayCommand CommandOpenEditNote
    {
      get
      {
        return this._cmdOpenEditNote ?? (this._cmdOpenEditNote = new RelayCommand(new System.Action<object>(this.ActionOpenEditNote), new System.Predicate<object>(this.CanOpenEditNote)));
      }
    }

    public RelayCommand CommandOpenEditSecret
    {
      get
      {
        return this._cmdOpenEditSecret ?? (this._cmdOpenEditSecret = new RelayCommand(new System.Action<object>(this.ActionOpenEditSecret), new System.Predicate<object>(this.CanOpenEditSecret)));
      }
    }

    public RelayCommand CommandShowSecret
    {
      get
      {
        return this._cmdShowSecret ?? (this._cmdShowSecret = new RelayCommand(new System.Action<object>(this.ActionShowSecret), new System.Predicate<object>(this.CanShowSecret)));
      }
    }

    public RelayCommand CommandCloseEdit
    {
      get
      {
        // No CanExecute predicate is given, so closing is always available.
        return this._cmdCloseEdit ?? (this._cmdCloseEdit = new RelayCommand(new System.Action<object>(this.ActionCloseEdit)));
      }
    }

    private void ActionCopy(object objParam)
    {
      // Copy actions do nothing until a notes list has been loaded.
      if (this._listNotes == null)
        return;
      if (objParam is LinkNote linkNote)
        InteractiveExchange.SetClipboardText(LinkExHelper.AsText(LinkExMapper.ToLinkExchange(linkNote)), false);
    }

    private bool CanCopy(object objParam)
    {
      if (this._listNotes == null)
        return false;
      // Only notes with a non-empty plain Note can be copied.
      return objParam is LinkNote linkNote && !string.IsNullOrEmpty(linkNote.Note);
    }

    private void ActionUseInAutoFile(object objParam)
    {
      if (this._listNotes == null)
        return;
      if (objParam is LinkNote linkNote)
      {
        // The note's text becomes the scratch text of a new AutoFile edit, and the rule-set view
        // is shown inline in the main window found in the zone registry.
        AutoFileEditParams editSource = new AutoFileEditParams(this.VelriTroDocument);
        WindowMainModel registryItem = this.Zone.Registery.Locate<WindowMainModel>();
        editSource.ScratchText = LinkExHelper.AsText(LinkExMapper.ToLinkExchange(linkNote));
        System.Action<WindowEditRuleSetModel> initSource = (System.Action<WindowEditRuleSetModel>) (re => re.EditSource = editSource);
        this.ViewManager.ShowViewInline<WindowEditRuleSetModel>(registryItem, initSource);
      }
    }

    private bool CanUseInAutoFile(object objParam)
    {
      if (this._listNotes == null)
        return false;
      return objParam is LinkNote linkNote && !string.IsNullOrEmpty(linkNote.Note);
    }

    private void ActionCopyAll(object obj)
    {
      // Hands the whole list to the exchange helper; CanCopyAll guarantees it holds at least one
      // note.
      InteractiveExchange.NotesToClipBoard(this.VelriTroDocument, (IEnumerable<LinkNote>) this._listNotes);
    }

    private bool CanCopyAll(object obj)
    {
      return this._listNotes != null && this._listNotes.Count > 0;
    }

    private void ActionOpenEditNote(object objParam)
    {
      if (objParam is LinkNote linkNote)
      {
        // The field is set directly, and the three notifications are raised only after TextEditing
        // is filled, so the view switches to edit mode with the text already in place.
        this._linkNoteEditing = linkNote;
        this.TextEditingSecret = false;
        // A null or empty Note is edited as an empty string.
        this.TextEditing = string.IsNullOrEmpty(this._linkNoteEditing.Note) ? string.Empty : this._linkNoteEditing.Note;
        this.RaisePropertyChanged("NoteEditing");
        this.RaisePropertyChanged("IsViewing");
        this.RaisePropertyChanged("IsEditing");
      }
    }

    private bool CanOpenEditNote(object objParam)
    {
      return this._listNotes != null && objParam is LinkNote;
    }

    private void ActionOpenEditSecret(object objParam)
    {
      SecretManager secretManager = this.VelriTroDocument?.Secrets;
      // The edit opens only if Secret_CheckKey reports a key after any prompt it shows.
      if (objParam is LinkNote linkNote && secretManager != null && this.Secret_CheckKey())
      {
        this._linkNoteEditing = linkNote;
        // Decrypts the stored secret into NoteUnlocked, which seeds the editor.
        this._linkNoteEditing.UnlockSecretNote(new System.Func<byte[], string>(secretManager.DecryptMessage));
        this.TextEditingSecret = true;
        this.TextEditing = string.IsNullOrEmpty(this._linkNoteEditing.NoteUnlocked) ? string.Empty : this._linkNoteEditing.NoteUnlocked;
        this.RaisePropertyChanged("NoteEditing");
        this.RaisePropertyChanged("IsViewing");
        this.RaisePropertyChanged("IsEditing");
      }
    }

    private bool CanOpenEditSecret(object objParam)
    {
      SecretManager secretManager = this.VelriTroDocument?.Secrets;
      return this._listNotes != null && secretManager != null && objParam is LinkNote;
    }

    private void ActionShowSecret(object objParam)
    {
      SecretManager secretManager = this.VelriTroDocument?.Secrets;
      if (objParam is LinkNote linkNote && secretManager != null && this.Secret_CheckKey())
      {
        // Acts as a toggle: a revealed secret is cleared again, a hidden one is decrypted.
        if (linkNote.HaveNoteUnlocked)
          linkNote.ClearSecretNote();
        else
          linkNote.UnlockSecretNote(new System.Func<byte[], string>(secretManager.DecryptMessage));
      }
    }

    private bool CanShowSecret(object objParam)
    {
      SecretManager secretManager = this.VelriTroDocument?.Secrets;
      // Enabled only for notes that actually carry a secret.
      return this._listNotes != null && secretManager != null && objParam is LinkNote linkNote && linkNote.HaveNoteSecret;
    }

    private void ActionCloseEdit(object obj)
    {
      // Only the parameter "S" saves; any other value or null discards the edit.
      this.CloseEdit(obj is string str && str == "S");
    }

    public override LinkPanelType PanelType
    {
      get
      {
        return LinkPanelType.Notes;
      }
    }

    public override DisplayElements Elements
    {
      get
      {
        return DisplayElements.Note;
      }
    }

    public override int Frequency
    {
      get
      {
        return 300;
      }
    }

    public override void StartRefresh(DisplayElements displayElements)
    {
      // The requested display elements are ignored; a refresh always refetches all notes.
      this.StartFetchNotes();
    }

    private void StartFetchNotes()
    {
      // Without a document there is nothing to fetch, and the current state is left unchanged.
      if (!this.HaveDocument)
        return;
      // Example: two quick selection changes. The first starts fetch A. The second cancels A and
      // sets _bReprocess. When A completes, SyncFetchNotesComplete sees the flag and starts fetch
      // B for the current selection, and the list notifications wait for B.
      if (this._trackerLoad == null)
      {
        this._bReprocess = false;
        this._trackerLoad = this.VelriTroDocument.AsyncRead.StartFetchNotes(this.LinkSelection.Links, new System.Action<ITracker<FetchNotesResult>>(this.AsyncFetchNotesComplete));
        this.RaisePropertyChanged("LoadingMessage");
        this.RaisePropertyChanged("IsLoading");
      }
      else
      {
        this._trackerLoad.Cancel();
        this._bReprocess = true;
      }
    }

    private void AsyncFetchNotesComplete(ITracker<FetchNotesResult> tracker)
    {
      // The completion may arrive on a worker thread, so handling is queued onto the UI
      // dispatcher.
      System.Windows.Application.Current.Dispatcher.BeginInvoke((System.Delegate) new System.Action<ITracker<FetchNotesResult>>(this.SyncFetchNotesComplete), (object) tracker);
    }

    private void SyncFetchNotesComplete(ITracker<FetchNotesResult> tracker)
    {
      // Results from trackers that were dropped by a document change or disposal are ignored.
      if (tracker != this._trackerLoad)
        return;
      this._trackerLoad = null;
      // A missing result leaves _listNotes null, which disables the copy and edit commands.
      this._listNotes = tracker.Result?.Notes;
      if (this._bReprocess)
      {
        this.StartFetchNotes();
      }
      else
      {
        // _listNotes was assigned to the field rather than through the property, so the change is
        // announced here.
        this.RaisePropertyChanged("DocumentNotes");
        this.RaisePropertyChanged("LoadingMessage");
        this.RaisePropertyChanged("IsLoading");
      }
    }

    private void CloseEdit(bool saveChanges)
    {
      // Without an open note or with saveChanges false, only the edit state is reset.
      if (this._linkNoteEditing != null && saveChanges)
      {
        if (this._editingSecret)
        {
          SecretManager secretManager = this.VelriTroDocument?.Secrets;
          // The edited text is encrypted only when a key is available after the check.
          if (secretManager != null && this.Secret_CheckKey())
            this._linkNoteEditing.UpdateSecretNote(this.TextEditing, new System.Func<string, byte[]>(secretManager.EncryptMessage));
        }
        else
          this._linkNoteEditing.Note = this.TextEditing;
        // The update runs asynchronously with no completion callback.
        this.VelriTroDocument.AsyncUpdate.StartUpdateLinkNote(this._linkNoteEditing, (System.Action<ITracker<UpdateLinkNoteResult>>) null);
      }
      // Edit state is cleared in every case, whether or not the changes were saved.
      this.TextEditing = null;
      this.TextEditingSecret = false;
      this._linkNoteEditing = null;
      this.RaisePropertyChanged("NoteEditing");
      this.RaisePropertyChanged("IsViewing");
      this.RaisePropertyChanged("IsEditing");
    }

    /// <summary>
    /// Returns whether the document's secret manager holds a key. If a password hash exists, it
    /// shows the password view inline in the main window; otherwise it asks for the
    /// document-maintenance options page. HaveKey is read again after either step.
    /// </summary>
    private bool Secret_CheckKey()
    {
      SecretManager secretManager = this.VelriTroDocument?.Secrets;
      if (secretManager == null)
        return false;
      if (!secretManager.HaveKey)
      {
        WindowMainModel registryItem = this.Zone.Registery.Locate<WindowMainModel>();
        if (secretManager.HaveHash)
        {
          EnterPasswordParams importParams = new EnterPasswordParams()
          {
            Mode = PasswordMode.Enter,
            Document = this.VelriTroDocument
          };
          System.Action<WindowEnterPasswordModel> initSource = (System.Action<WindowEnterPasswordModel>) (re => re.Parameters = importParams);
          this.ViewManager.ShowViewInline<WindowEnterPasswordModel>(registryItem, initSource);
        }
        else
          ZoneApplication.Current.Mediator.SendOne<MsgShowOptions>((object) this, (System.Func<MsgShowOptions>) (() => new MsgShowOptions(OptionPage.Doc_Maintenance)));
      }
      return secretManager.HaveKey;
    }

    /// <summary>
    /// Null until a fetch completes or after a document change; the commands treat null as "not
    /// loaded".
    /// </summary>
    private List<LinkNote> _listNotes;
    private LinkNote _linkNoteEditing;
    private bool _editingSecret;
    private string _strTextEditing;
    /// <summary>
    /// Identifies the single fetch in progress; a completion counts only if it matches this
    /// tracker.
    /// </summary>
    private ITracker _trackerLoad;
    /// <summary>
    /// Set when a fetch is requested while one is running, so another fetch follows the current
    /// one.
    /// </summary>
    private bool _bReprocess;
    /// <summary>
    /// Word wrap starts on by default.
    /// </summary>
    private bool _textWrap = true;
    private RelayCommand _cmdUseInAutoFile;
    private RelayCommand _cmdCopy;
    private RelayCommand _cmdCopyAll;
    private RelayCommand _cmdOpenEditNote;
    private RelayCommand _cmdOpenEditSecret;
    private RelayCommand _cmdShowSecret;
    private RelayCommand _cmdCloseEdit;
  }
}
