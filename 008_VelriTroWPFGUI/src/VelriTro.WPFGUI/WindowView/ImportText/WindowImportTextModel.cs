/*
 * Runs a six-page wizard that imports links from tabular text taken from the clipboard or from a
 * file. The Previous and Next commands move CurrentPage through SelectSource, Parsing, Mapping,
 * SelectFolder, SelectTags and PreviewLinks, and each page change starts or cancels background
 * work. Worker-thread completions are marshalled to the dispatcher, where they fill PreviewText,
 * PreviewTable and the link tree. The CSV parsing configuration is read from and written to JSON
 * files under the user data path, and an editor panel holds the live edits. Parameters must be set
 * to supply the target columns and document, and CompleteOperation("Import") writes the checked
 * links, folder and tags back into those parameters.
 */
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Encrypt.Hash.SimHash;
using WelmeLio.Core.Encrypt.Hash.SimHash.Interfaces;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.MVVM.ViewModel.Events;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using VelriTro.Engine.Actions.Exchange.Import.General;
using VelriTro.Engine.Actions.Exchange.Import.Preview;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.ExchangeEdit.Configuration;
using VelriTro.Engine.ExchangeEdit.Container;
using VelriTro.Engine.ExchangeEdit.Interface;
using VelriTro.Engine.ExchangeEdit.Macro;
using VelriTro.WPFGUI.ComponentView;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.Model.DataBind;
using VelriTro.WPFGUI.WindowView.EnterPassword;
using VelriTro.WPFGUI.WindowView.EnterPassword.Constant;
using VelriTro.WPFGUI.WindowView.EnterPassword.Params;
using VelriTro.WPFGUI.WindowView.Import.Component;
using VelriTro.WPFGUI.WindowView.Import.Mapper;
using VelriTro.WPFGUI.WindowView.ImportText.ConfigEditor.Interface;
using VelriTro.WPFGUI.WindowView.ImportText.ConfigEditor.Mapper;
using VelriTro.WPFGUI.WindowView.ImportText.Model;
using VelriTro.WPFGUI.WindowView.ImportText.Params;
using VelriTro.WPFGUI.WindowView.Options.Constants;
using IContainer = VelriTro.Engine.ExchangeEdit.Interface.IContainer;

namespace VelriTro.WPFGUI.WindowView.ImportText
{
  /// <summary>
  /// Passes itself as the IConfigOwner to the configuration editor panel through Initialise when a
  /// configuration is shown.
  /// </summary>
  public class WindowImportTextModel : BaseWindowViewModel, IConfigOwner, INotifyPropertyChanged
  {
    /// <summary>
    /// Subfolder of the user data path where Rule_GetPath stores configuration JSON files.
    /// </summary>
    private readonly string _rootStorePath = "Import";
    private ImportParamsText _importParams;
    /// <summary>
    /// Holds one mapping per column of the current preview table; it is rebuilt whenever
    /// PreviewTable changes.
    /// </summary>
    private readonly ColumnMappingCollection _columnMappings;
    private WindowImportTextModel.ImportPage _importPage;
    private string _strImportDescription;
    private string _strImportMessage;
    private ImportSource _importSource;
    private string _strFilePath;
    /// <summary>
    /// Defaults to true; SettingsLoad overwrites it with the saved value during construction.
    /// </summary>
    private bool _bIncludeFolders = true;
    private string _strPasswordStatus;
    private IConfiguration _currentConfig;
    private IConfigEditor _currentConfigPanel;
    /// <summary>
    /// Links produced by the last CSV import run. Null means nothing has been fetched yet, so
    /// Source_CheckFetch starts a new import; Background_Cancel clears it when killData is set.
    /// </summary>
    private LinkExCollection _listLinks;
    /// <summary>
    /// Row count passed to both the raw text load and the parsed table load.
    /// </summary>
    private int _previewLines = 50;
    private readonly ImportGridModel _viewGridModel = new ImportGridModel();
    private Table _bufferTable;
    /// <summary>
    /// Choices offered for each mapping; the first entry is always "&lt;Unmapped&gt;" with a null
    /// index, followed by the target columns.
    /// </summary>
    private readonly ObservableCollection<ColumnTarget> _columnsTarget = new ObservableCollection<ColumnTarget>();
    private readonly FolderSelectSingleModel _folderSelectSingle;
    private readonly TagSelectModel _tagSelect;
    private ListLinksAnchorModel _linksAnchorModel;
    private RelayCommand _cmdBrowseFile;
    private RelayCommand _cmdSetCurrentConfig;
    private RelayCommand _cmdMapAuto;
    private RelayCommand _cmdMapClear;
    private RelayCommand _cmdPrevious;
    private RelayCommand _cmdNext;
    private RelayCommand _cmdUpdatePassword;
    private RelayCommand _cmdExpandFolders;
    private RelayCommand _cmdPreviewCheck;
    private RelayCommand _cmdPreviewExpand;
    /// <summary>
    /// Each of the three trackers is non-null only while its background task runs; the completion
    /// handlers set it back to null.
    /// </summary>
    private ITracker _trackerLoadText;
    private ITracker _trackerLoadData;
    private ITracker _trackerLinks;
    private int _progressLinkCount;
    private string _progressMessage = string.Empty;
    /// <summary>
    /// Polls the link import tracker for progress; TaskTrack enables it only while a tracker is
    /// set.
    /// </summary>
    private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();

    /// <summary>
    /// SettingsLoad runs first but only assigns the source, path and folder flag, so it does not
    /// depend on the collections created after it.
    /// </summary>
    public WindowImportTextModel()
    {
      this.SettingsLoad();
      this._columnMappings = new ColumnMappingCollection();
      this._columnMappings.CollectionChanged += new NotifyCollectionChangedEventHandler(this._columnMappings_CollectionChanged);
      this._columnMappings.ModelPropertyChanged += new ModelPropertyChangedDelegate<ColumnMapping>(this._columnMappings_ModelPropertyChanged);
      this._folderSelectSingle = new FolderSelectSingleModel();
      this._tagSelect = new TagSelectModel();
      this._timerUpdate.Tick += new EventHandler(this._timerUpdate_Tick);
      // A 100 ms interval gives about ten progress updates per second while links are imported.
      this._timerUpdate.Interval = TimeSpan.FromMilliseconds(100.0);
      this._timerUpdate.IsEnabled = false;
    }

    /// <summary>
    /// Unhooks the handlers subscribed in the constructor, then clears Parameters so its setter
    /// releases the folder, tag and link state.
    /// </summary>
    protected override void DisposeObject()
    {
      this._timerUpdate.Tick -= new EventHandler(this._timerUpdate_Tick);
      this._columnMappings.CollectionChanged -= new NotifyCollectionChangedEventHandler(this._columnMappings_CollectionChanged);
      this._columnMappings.ModelPropertyChanged -= new ModelPropertyChangedDelegate<ColumnMapping>(this._columnMappings_ModelPropertyChanged);
      this.Parameters = (ImportParamsText) null;
      base.DisposeObject();
    }

    /// <summary>
    /// Drops the anchor model before the zone changes; the LinksAnchorModel setter unsubscribes its
    /// event.
    /// </summary>
    protected override void OnZoneChanging()
    {
      if (this.Zone != null)
        this.LinksAnchorModel = (ListLinksAnchorModel) null;
      base.OnZoneChanging();
    }

    protected override void OnZoneChanged()
    {
      if (this.Zone != null)
      {
        // Each zone gets its own anchor model, and this view model registers itself in that zone's
        // registry under its own type.
        this.LinksAnchorModel = new ListLinksAnchorModel(this.AreaZone);
        this.Zone.Registery.Set<WindowImportTextModel>(this);
      }
      base.OnZoneChanged();
    }

    /// <summary>
    /// Swapping parameters rebuilds all state derived from them: the mappings, the target list, the
    /// folder and tag selectors, the configuration and the preview text.
    /// </summary>
    public ImportParamsText Parameters
    {
      get => this._importParams;
      set
      {
        if (object.Equals((object) this._importParams, (object) value))
          return;
        // Mappings are cleared first because their target indexes refer to the old parameters'
        // target columns.
        this._columnMappings.Clear();
        if (this._importParams != null)
        {
          this._folderSelectSingle.Parameters = (FolderSelectSingleParams) null;
          this._tagSelect.Parameters = (TagSelectParams) null;
          this._linksAnchorModel.Links = null;
        }
        this._importParams = value;
        this._columnsTarget.Clear();
        // For example, target columns URL (ordinal 0) and Title (ordinal 1) give the list
        // <Unmapped>:null, URL:0, Title:1.
        this._columnsTarget.Add(new ColumnTarget("<Unmapped>", new int?()));
        if (this._importParams != null)
        {
          // A source fixed by the parameters overrides the saved setting, and CanEditImportMode
          // then reports false.
          if (this._importParams.ImportSource.HasValue)
            this._importSource = this._importParams.ImportSource.Value;
          if (this._importParams.TargetColumns != null)
          {
            foreach (Column targetColumn in (IEnumerable<Column>) this._importParams.TargetColumns)
              this._columnsTarget.Add(new ColumnTarget(targetColumn.Name, new int?(targetColumn.Ordinal)));
          }
          if (this._importParams.HaveDocument)
          {
            this._folderSelectSingle.Parameters = new FolderSelectSingleParams(this._importParams.Document, true);
            this._tagSelect.Parameters = new TagSelectParams(this._importParams.Document, true);
            // The folder tree opens at the folder of the location given in the parameters.
            this._folderSelectSingle.OpenPath(this._importParams.Location.FolderPath);
          }
          // Restores the last rule type from view settings, defaulting to "csv", and reuses its
          // saved file. Then it cancels background work and reloads the preview text.
          this.ShowConfiguration(this.ViewSettings.GetValue<string>("ConfigRule", "csv"), false);
          this.Source_CheckText(true);
        }
        // These notifications are raised even when the new value is null, so bindings reset as
        // well.
        this.RaisePropertyChanged("ImportMode");
        this.RaisePropertyChanged("ColumnMappings");
        this.Secret_UpdateStatus();
        this.UpdatePageMessage();
      }
    }

    public FolderSelectSingleModel FolderSelectSingle => this._folderSelectSingle;

    public bool FolderSelectEnabled => true;

    public TagSelectModel TagSelect => this._tagSelect;

    /// <summary>
    /// Moves the LinkCheckChanged subscription to the new model so that only the current model's
    /// check changes requery the commands.
    /// </summary>
    public ListLinksAnchorModel LinksAnchorModel
    {
      get => this._linksAnchorModel;
      set
      {
        if (object.Equals((object) this._linksAnchorModel, (object) value))
          return;
        if (this._linksAnchorModel != null)
          this._linksAnchorModel.LinkCheckChangedChanged -= new EventHandler(this._linksAnchorModel_LinkCheckChangedChanged);
        this._linksAnchorModel = value;
        if (this._linksAnchorModel != null)
          this._linksAnchorModel.LinkCheckChangedChanged += new EventHandler(this._linksAnchorModel_LinkCheckChangedChanged);
        this.RaisePropertyChanged("LinksAnchorModel");
      }
    }

    /// <summary>
    /// Numeric page position, from SelectSource = 0 to PreviewLinks = 5.
    /// </summary>
    public int PageIndex => (int) this._importPage;

    /// <summary>
    /// SetAndNotify returns false for an unchanged value, so the page side effects below run only
    /// on a real change.
    /// </summary>
    public WindowImportTextModel.ImportPage CurrentPage
    {
      get => this._importPage;
      set
      {
        if (!this.SetAndNotify<WindowImportTextModel.ImportPage>(ref this._importPage, value, "CurrentPage"))
          return;
        this.RaisePropertyChanged("ImportTitle");
        this.RaisePropertyChanged("PageIndex");
        this.UpdatePageMessage();
        this.UpdateMessage();
        switch (this._importPage)
        {
          case WindowImportTextModel.ImportPage.SelectSource:
            // Passing false reloads the text only when no preview text is held.
            this.Source_CheckText(false);
            break;
          case WindowImportTextModel.ImportPage.Parsing:
            // Passing false parses only when no table is buffered yet; the reload happens only
            // while the page is Parsing.
            this.StartLoadData(false);
            break;
          case WindowImportTextModel.ImportPage.Mapping:
            // The grid refresh is queued at Render priority instead of running inside the setter.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Delegate) new Action(this.Grid_Refresh));
            break;
          case WindowImportTextModel.ImportPage.SelectFolder:
            // Leaving for the folder or tag pages cancels all trackers and drops the cached links,
            // so the PreviewLinks page imports again with the current settings; the text and table
            // are kept.
            this.Background_Cancel(false, false, true);
            break;
          case WindowImportTextModel.ImportPage.SelectTags:
            this.Background_Cancel(false, false, true);
            break;
          case WindowImportTextModel.ImportPage.PreviewLinks:
            // Starts the link import only if no links are cached.
            this.Source_CheckFetch();
            break;
        }
      }
    }

    /// <summary>
    /// The order matters here. Clearing the panel makes its setter copy pending edits into the old
    /// configuration before Rule_ToFile saves it. A new panel is then created, given this owner,
    /// and filled from the previous configuration, which is null on the first call. Finally the
    /// table reloads if the Parsing page is showing.
    /// </summary>
    public IConfiguration CurrentConfiguration
    {
      get => this._currentConfig;
      private set
      {
        if (object.Equals((object) this._currentConfig, (object) value))
          return;
        IConfiguration currentConfig = this._currentConfig;
        if (this._currentConfig != null)
        {
          this.CurrentConfigurationPanel = (IConfigEditor) null;
          this.Rule_ToFile<IConfiguration>(this._currentConfig);
        }
        this._currentConfig = value;
        if (this._currentConfig != null)
        {
          this.CurrentConfigurationPanel = ConfigViewMapper.CreateEditorViewModel<IConfiguration, IConfigEditor>(this._currentConfig);
          this.CurrentConfigurationPanel.Initialise((IConfigOwner) this);
          this.CurrentConfigurationPanel.SetFrom(currentConfig);
        }
        this.RaisePropertyChanged("CurrentConfiguration");
        this.RaisePropertyChanged("CurrentConfigurationPanel");
        this.StartLoadData(true);
      }
    }

    /// <summary>
    /// Detaching a panel copies its edits into CurrentConfiguration, and attaching one loads it
    /// from CurrentConfiguration. The setter must run while _currentConfig still holds the
    /// configuration that the panel belongs to.
    /// </summary>
    public IConfigEditor CurrentConfigurationPanel
    {
      get => this._currentConfigPanel;
      private set
      {
        if (object.Equals((object) this._currentConfigPanel, (object) value))
          return;
        if (this._currentConfigPanel != null)
        {
          // Unsubscribes before CopyTo so that copying the edits does not trigger a reload through
          // the property-changed handler.
          this._currentConfigPanel.PropertyChanged -= new PropertyChangedEventHandler(this._delimetersSource_PropertyChanged);
          this._currentConfigPanel.CopyTo(this.CurrentConfiguration, false);
        }
        this._currentConfigPanel = value;
        if (this._currentConfigPanel == null)
          return;
        this._currentConfigPanel.SetFrom(this.CurrentConfiguration);
        this._currentConfigPanel.PropertyChanged += new PropertyChangedEventHandler(this._delimetersSource_PropertyChanged);
      }
    }

    /// <summary>
    /// Title built from the enum name of the current page, passed through AddSpace.
    /// </summary>
    public string ImportTitle
    {
      get
      {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(this._importPage.ToString().AddSpace());
        return stringBuilder.ToString();
      }
    }

    public string ImportDescription
    {
      get => this._strImportDescription;
      set => this.SetAndNotify<string>(ref this._strImportDescription, value, "ImportDescription");
    }

    public string ImportMessage
    {
      get => this._strImportMessage;
      set
      {
        // ShowImportMessage is raised only when the message text actually changes.
        if (!this.SetAndNotify<string>(ref this._strImportMessage, value, "ImportMessage"))
          return;
        this.RaisePropertyChanged("ShowImportMessage");
      }
    }

    public bool ShowImportMessage => !string.IsNullOrEmpty(this._strImportMessage);

    /// <summary>
    /// A new row count reloads the raw text on SelectSource and the table on Parsing; on other
    /// pages it is only stored for later loads.
    /// </summary>
    public int PreviewLines
    {
      get => this._previewLines;
      set
      {
        if (!this.SetAndNotify<int>(ref this._previewLines, value, nameof (PreviewLines)))
          return;
        switch (this._importPage)
        {
          case WindowImportTextModel.ImportPage.SelectSource:
            this.StartLoadBufferFile();
            break;
          case WindowImportTextModel.ImportPage.Parsing:
            this.StartLoadData(true);
            break;
        }
      }
    }

    /// <summary>
    /// Values are normalised by Source_Clean, so any source other than ClipboardText is stored as
    /// FileText before the comparison.
    /// </summary>
    public ImportSource ImportMode
    {
      get => this._importSource;
      set
      {
        value = this.Source_Clean(value);
        if (!this.SetAndNotify<ImportSource>(ref this._importSource, value, "ImportMode"))
          return;
        this.RaisePropertyChanged("HaveClipboardText");
        this.RaisePropertyChanged("HaveClipboardHTML");
        this.RaisePropertyChanged("FilePathEnabled");
        this.Source_CheckText(true);
      }
    }

    /// <summary>
    /// Both clipboard flags are false outside clipboard mode; the HTML flag also tests the
    /// ClipboardText mode.
    /// </summary>
    public bool HaveClipboardText => this._importSource == ImportSource.ClipboardText && InteractiveExchange.HaveClipboardText();

    public bool HaveClipboardHTML => this._importSource == ImportSource.ClipboardText && InteractiveExchange.HaveClipboardHTML();

    /// <summary>
    /// The source stays editable when there are no parameters or when the parameters leave the
    /// source unset.
    /// </summary>
    public bool CanEditImportMode => this._importParams == null || !this._importParams.ImportSource.HasValue;

    public string FilePath
    {
      get => this._strFilePath;
      set
      {
        if (!this.SetAndNotify<string>(ref this._strFilePath, value, "FilePath"))
          return;
        this.Source_CheckText(true);
      }
    }

    public bool FilePathEnabled => this._importSource == ImportSource.FileText;

    public string PasswordStatus
    {
      get => this._strPasswordStatus;
      set => this.SetAndNotify<string>(ref this._strPasswordStatus, value, "PasswordStatus");
    }

    /// <summary>
    /// True only when the parameters' document has secrets and a key is loaded.
    /// </summary>
    public bool HavePassword
    {
      get
      {
        SecretManager secrets = this._importParams?.Document?.Secrets;
        return secrets != null && secrets.HaveKey;
      }
    }

    public ColumnMappingCollection ColumnMappings => this._columnMappings;

    public ObservableCollection<ColumnTarget> ColumnsTarget => this._columnsTarget;

    public bool HaveTargetColumns => this._importParams?.TargetColumns != null;

    /// <summary>
    /// Rebuilds the link tree from the cached links without importing again; nothing happens before
    /// the first import.
    /// </summary>
    public bool IncludeFolders
    {
      get => this._bIncludeFolders;
      set
      {
        if (!this.SetAndNotify<bool>(ref this._bIncludeFolders, value, "IncludeFolders"))
          return;
        if (this._listLinks == null)
          return;
        this._linksAnchorModel.Links = LinkExToTreeMapper.Transform(this._listLinks, this._bIncludeFolders, false);
      }
    }

    public ITracker TaskLoadText
    {
      get => this._trackerLoadText;
      set => this.SetAndNotify<ITracker>(ref this._trackerLoadText, value, "TaskLoadText");
    }

    public ITracker TaskLoadData
    {
      get => this._trackerLoadData;
      set => this.SetAndNotify<ITracker>(ref this._trackerLoadData, value, "TaskLoadData");
    }

    public string PreviewText
    {
      get => this._previewText;
      set => this.SetAndNotify<string>(ref this._previewText, value, "PreviewText");
    }

    private string _previewText;

    public ImportGridModel GridView => this._viewGridModel;

    /// <summary>
    /// Binds the grid and creates one mapping per column. With no target columns each mapping
    /// starts at TargetIndex -1; with target columns each starts at null, the "&lt;Unmapped&gt;"
    /// choice.
    /// </summary>
    public Table PreviewTable
    {
      get => this._bufferTable;
      set
      {
        if (!this.SetAndNotify<Table>(ref this._bufferTable, value, "PreviewTable"))
          return;
        int? defaultTarget = !this.HaveTargetColumns ? new int?(-1) : new int?();
        this._viewGridModel.DataSource = this._bufferTable;
        this._viewGridModel.AutoSizeColumns(true);
        this._columnMappings.Clear();
        this._columnMappings.Load(((IEnumerable<Column>) this._bufferTable?.Columns)?.Select<Column, ColumnMapping>((Func<Column, ColumnMapping>) (col => new ColumnMapping(col.Name, col.Ordinal)
        {
          TargetIndex = defaultTarget
        })));
        this.RaisePropertyChanged("ColumnMappings");
      }
    }

    /// <summary>
    /// Each new tracker resets the progress display, and the polling timer runs only while a
    /// tracker is set.
    /// </summary>
    public ITracker TaskTrack
    {
      get => this._trackerLinks;
      set
      {
        if (!this.SetAndNotify<ITracker>(ref this._trackerLinks, value, "TaskTrack"))
          return;
        this.ProgressMessage = string.Empty;
        this.ProgressLinkCount = 0;
        this._timerUpdate.IsEnabled = this._trackerLinks != null;
        this.RaisePropertyChanged("ShowLinkProgress");
      }
    }

    public int ProgressLinkCount
    {
      get => this._progressLinkCount;
      set => this.SetAndNotify<int>(ref this._progressLinkCount, value, "ProgressLinkCount");
    }

    public string ProgressMessage
    {
      get => this._progressMessage;
      set => this.SetAndNotify<string>(ref this._progressMessage, value, "ProgressMessage");
    }

    /// <summary>
    /// Visible only while a link import tracker exists and has not completed.
    /// </summary>
    public bool ShowLinkProgress => this._trackerLinks != null && !this._trackerLinks.IsCompleted();

    /// <summary>
    /// Target columns from the parameters, or null when there are none.
    /// </summary>
    public IColumnCollection Columns => this._importParams?.TargetColumns;

    /// <summary>
    /// Only "csv" is recognised, in any letter case. Other names leave the configuration and the
    /// saved rule name unchanged. With forceCreate true a fresh configuration replaces the saved
    /// file. The parameters must be set, because their culture code is copied.
    /// </summary>
    public void ShowConfiguration(string strConfigType, bool forceCreate)
    {
      if (string.IsNullOrEmpty(strConfigType))
        return;
      IConfiguration config = (IConfiguration) null;
      if (strConfigType.ToLower() == "csv")
        config = (IConfiguration) this.Rule_FromFile<ConfigurationCSV>((Func<ConfigurationCSV>) (() => new ConfigurationCSV()), forceCreate);
      if (config == null)
        return;
      this.ViewSettings["ConfigRule"] = (object) strConfigType;
      config.CultureCode = this._importParams.CultureCode;
      this.CurrentConfiguration = config;
    }

    /// <summary>
    /// Only "Import" succeeds; it saves the view settings and then copies the selections into the
    /// parameters. Any other parameter returns false.
    /// </summary>
    public bool? CompleteOperation(string parameter)
    {
      if (!(parameter == "Import"))
        return new bool?(false);
      this.SettingsSave();
      this.UpdateReturnParams();
      return new bool?(true);
    }

    /// <summary>
    /// Parameters other than "Import" are always allowed. Import requires the PreviewLinks page, a
    /// URL mapping and no running text or table load; a running link import is not counted.
    /// </summary>
    public bool CanCompleteOperation(string parameter) => !(parameter == "Import") || this._importPage == WindowImportTextModel.ImportPage.PreviewLinks && this._columnMappings.HaveMappingFor("URL", this._importParams?.TargetColumns) && !this.Background_IsActive();

    /// <summary>
    /// Clipboard state is rechecked on each activation, so the clipboard flags recompute against
    /// current contents.
    /// </summary>
    protected override void OnViewActivated()
    {
      InteractiveExchange.CheckClipboardData();
      this.RaisePropertyChanged("CanEditImportMode");
      this.RaisePropertyChanged("HaveClipboardText");
      this.RaisePropertyChanged("HaveClipboardHTML");
      InteractiveExchange.HaveClipboardHTML();
      base.OnViewActivated();
    }

    /// <summary>
    /// Each command is created on first access and then cached.
    /// </summary>
    public RelayCommand CommandBrowseFile => this._cmdBrowseFile ?? (this._cmdBrowseFile = new RelayCommand(new Action<object>(this.ActionBrowseFile), new Predicate<object>(this.ActionCanBrowseFile)));

    public RelayCommand CommandSetCurrentConfig => this._cmdSetCurrentConfig ?? (this._cmdSetCurrentConfig = new RelayCommand(new Action<object>(this.ActionSetCurrentConfig), new Predicate<object>(this.ActionCanSetCurrentConfig)));

    public RelayCommand CommandDetectMappings => this._cmdMapAuto ?? (this._cmdMapAuto = new RelayCommand(new Action<object>(this.ActionDetectMappings), new Predicate<object>(this.ActionCanDetectMappings)));

    public RelayCommand CommandClearMappings => this._cmdMapClear ?? (this._cmdMapClear = new RelayCommand(new Action<object>(this.ActionClearMappings), new Predicate<object>(this.ActionCanClearMappings)));

    public RelayCommand CommandUpdatePassword => this._cmdUpdatePassword ?? (this._cmdUpdatePassword = new RelayCommand(new Action<object>(this.ActionUpdatePassword), new Predicate<object>(this.CanUpdatePassword)));

    public RelayCommand CommandExpandFolders => this._cmdExpandFolders ?? (this._cmdExpandFolders = new RelayCommand(new Action<object>(this.ActionExpandFolders), new Predicate<object>(this.ActionCanExpandFolders)));

    public RelayCommand CommandPreviewCheck => this._cmdPreviewCheck ?? (this._cmdPreviewCheck = new RelayCommand(new Action<object>(this.ActionPreviewCheck), new Predicate<object>(this.ActionCanPreviewCheck)));

    public RelayCommand CommandPreviewExpand => this._cmdPreviewExpand ?? (this._cmdPreviewExpand = new RelayCommand(new Action<object>(this.ActionPreviewExpand), new Predicate<object>(this.ActionCanPreviewExpand)));

    public RelayCommand CommandPrevious => this._cmdPrevious ?? (this._cmdPrevious = new RelayCommand(new Action<object>(this.ActionPrevious), new Predicate<object>(this.ActionCanPrevious)));

    public RelayCommand CommandNext => this._cmdNext ?? (this._cmdNext = new RelayCommand(new Action<object>(this.ActionNext), new Predicate<object>(this.ActionCanNext)));

    private void ActionBrowseFile(object objParams)
    {
      if (this._importSource != ImportSource.FileText)
        return;
      // The dialog opens through the mediator and is preselected with the current path.
      MsgShowOpenFile msg = new MsgShowOpenFile()
      {
        Title = "Open Source File",
        Filter = "Tabular Text Files (*.csv, *.psv, *.tsv, *.tab, *.txt)|*.csv;*.psv;*.tsv;*.tab;*.txt|JSON Files (*.json)|*.json|XML Files (*.xml)|*.xml|HTML Files (*.htm)|*.htm;*.html|All Files (*.*)|*.*",
        FileName = this.FilePath
      };
      // If no handler takes the message, or the user does not proceed, the path stays unchanged.
      // Otherwise setting FilePath reloads the preview.
      if (!ZoneApplication.Current.Mediator.SendOne<MsgShowOpenFile>((object) this, msg) || !msg.Proceed)
        return;
      this.FilePath = msg.FileName;
    }

    private bool ActionCanBrowseFile(object objParam)
    {
      return this._importSource == ImportSource.FileText;
    }

    private void ActionSetCurrentConfig(object objParams)
    {
      // A missing parameter becomes an empty string, which ShowConfiguration ignores.
      string parameter = objParams.GetParameter<string>(string.Empty);
      this.ShowConfiguration(parameter, false);
    }

    private bool ActionCanSetCurrentConfig(object objParam) => true;

    /// <summary>
    /// Each source column gets the closest target by name, or null when no target is close enough;
    /// this replaces any earlier choice.
    /// </summary>
    private void ActionDetectMappings(object objParams)
    {
      IAnalyser analyser = (IAnalyser) new SimHashAnalyser();
      foreach (ColumnMapping columnMapping in this._columnMappings)
      {
        ColumnTarget columnTarget = this.FindClosestName(analyser, columnMapping.SourceName);
        columnMapping.TargetIndex = columnTarget?.Index;
      }
    }

    private bool ActionCanDetectMappings(object objParam) => this.HaveTargetColumns && this._columnMappings.Count > 0;

    /// <summary>
    /// Clearing sets every mapping to null, the "&lt;Unmapped&gt;" choice, not -1.
    /// </summary>
    private void ActionClearMappings(object objParams)
    {
      foreach (ColumnMapping columnMapping in this._columnMappings)
        columnMapping.TargetIndex = new int?();
    }

    private bool ActionCanClearMappings(object objParam) => this._columnMappings.HaveMappings();

    /// <summary>
    /// Does nothing without document secrets, or when the key is still missing after the prompt;
    /// otherwise it refreshes the status text.
    /// </summary>
    private void ActionUpdatePassword(object objParam)
    {
      if (this._importParams?.Document?.Secrets == null || !this.Secret_CheckKey())
        return;
      this.Secret_UpdateStatus();
      this.RaisePropertyChanged("HavePassword");
    }

    private bool CanUpdatePassword(object objParam)
    {
      SecretManager secrets = this._importParams?.Document?.Secrets;
      return secrets != null && !secrets.HaveKey;
    }

    /// <summary>
    /// The argument maps to a layer count: "none" gives 1, "l1" to "l4" give 2 to 5, and "all"
    /// gives int.MaxValue. A missing argument means "none", and unknown values do nothing.
    /// </summary>
    private void ActionExpandFolders(object objParams)
    {
      switch (objParams.GetParameter<string>("none"))
      {
        case "all":
          this._folderSelectSingle.ExpandLayers(int.MaxValue);
          break;
        case "none":
          this._folderSelectSingle.ExpandLayers(1);
          break;
        case "l1":
          this._folderSelectSingle.ExpandLayers(2);
          break;
        case "l2":
          this._folderSelectSingle.ExpandLayers(3);
          break;
        case "l3":
          this._folderSelectSingle.ExpandLayers(4);
          break;
        case "l4":
          this._folderSelectSingle.ExpandLayers(5);
          break;
      }
    }

    private bool ActionCanExpandFolders(object objParam) => true;

    /// <summary>
    /// The preview check and expand commands forward to the anchor model's own commands.
    /// </summary>
    private void ActionPreviewCheck(object objParam) => this._linksAnchorModel.CommandCheckItems.Execute(objParam);

    private bool ActionCanPreviewCheck(object objParam) => this._linksAnchorModel.CommandCheckItems.CanExecute(objParam);

    private void ActionPreviewExpand(object objParam) => this._linksAnchorModel.CommandExpandFolders.Execute(objParam);

    private bool ActionCanPreviewExpand(object objParam) => this._linksAnchorModel.CommandExpandFolders.CanExecute(objParam);

    /// <summary>
    /// Steps back one page; on SelectSource nothing happens.
    /// </summary>
    private void ActionPrevious(object objParams)
    {
      switch (this._importPage)
      {
        case WindowImportTextModel.ImportPage.SelectSource:
          break;
        case WindowImportTextModel.ImportPage.Parsing:
          this.CurrentPage = WindowImportTextModel.ImportPage.SelectSource;
          break;
        case WindowImportTextModel.ImportPage.Mapping:
          this.CurrentPage = WindowImportTextModel.ImportPage.Parsing;
          break;
        case WindowImportTextModel.ImportPage.SelectFolder:
          this.CurrentPage = WindowImportTextModel.ImportPage.Mapping;
          break;
        case WindowImportTextModel.ImportPage.SelectTags:
          this.CurrentPage = WindowImportTextModel.ImportPage.SelectFolder;
          break;
        case WindowImportTextModel.ImportPage.PreviewLinks:
          this.CurrentPage = WindowImportTextModel.ImportPage.SelectTags;
          break;
      }
    }

    private bool ActionCanPrevious(object objParam)
    {
      switch (this._importPage)
      {
        case WindowImportTextModel.ImportPage.Parsing:
        case WindowImportTextModel.ImportPage.Mapping:
        case WindowImportTextModel.ImportPage.SelectFolder:
        case WindowImportTextModel.ImportPage.SelectTags:
        case WindowImportTextModel.ImportPage.PreviewLinks:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Steps forward one page. PreviewLinks has no next page, because the wizard finishes through
    /// CompleteOperation.
    /// </summary>
    private void ActionNext(object objParam)
    {
      switch (this._importPage)
      {
        case WindowImportTextModel.ImportPage.SelectSource:
          this.CurrentPage = WindowImportTextModel.ImportPage.Parsing;
          break;
        case WindowImportTextModel.ImportPage.Parsing:
          this.CurrentPage = WindowImportTextModel.ImportPage.Mapping;
          break;
        case WindowImportTextModel.ImportPage.Mapping:
          this.CurrentPage = WindowImportTextModel.ImportPage.SelectFolder;
          break;
        case WindowImportTextModel.ImportPage.SelectFolder:
          this.CurrentPage = WindowImportTextModel.ImportPage.SelectTags;
          break;
        case WindowImportTextModel.ImportPage.SelectTags:
          this.CurrentPage = WindowImportTextModel.ImportPage.PreviewLinks;
          break;
      }
    }

    /// <summary>
    /// SelectSource needs a readable source and Mapping needs a URL mapping. Parsing falls to the
    /// default case, which also clears ImportMessage each time the predicate is evaluated.
    /// </summary>
    private bool ActionCanNext(object objParam)
    {
      switch (this._importPage)
      {
        case WindowImportTextModel.ImportPage.SelectSource:
          return this.Source_IsValid();
        case WindowImportTextModel.ImportPage.Mapping:
          return this._columnMappings.HaveMappingFor("URL", this._importParams?.TargetColumns);
        case WindowImportTextModel.ImportPage.SelectFolder:
          return true;
        case WindowImportTextModel.ImportPage.SelectTags:
          return true;
        case WindowImportTextModel.ImportPage.PreviewLinks:
          return false;
        default:
          this.ImportMessage = string.Empty;
          return true;
      }
    }

    /// <summary>
    /// Copies the tracker's status text and position into bindable properties, and stops the timer
    /// once the tracker is cleared.
    /// </summary>
    private void _timerUpdate_Tick(object sender, EventArgs e)
    {
      if (this._trackerLinks == null)
      {
        this._timerUpdate.IsEnabled = false;
      }
      else
      {
        this.ProgressMessage = this._trackerLinks.GetStatusMessage();
        this.ProgressLinkCount = this._trackerLinks.TaskPosition;
      }
    }

    /// <summary>
    /// A rebuilt mapping list resizes and redraws the grid later, and asks WPF to re-evaluate
    /// command availability.
    /// </summary>
    private void _columnMappings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Delegate) new Action(this.Grid_Refresh));
      CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// A changed target choice updates the Mapping page warnings and command availability.
    /// </summary>
    private void _columnMappings_ModelPropertyChanged(object sender, ModelPropertyChangedEventArgs<ColumnMapping> args)
    {
      this.UpdateMessage();
      CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// Parsing settings edited in the panel reload the raw text on SelectSource and the parsed
    /// table on Parsing or Mapping; other pages ignore the edit.
    /// </summary>
    private void _delimetersSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (this._importPage)
      {
        case WindowImportTextModel.ImportPage.SelectSource:
          this.Source_CheckText(true);
          break;
        case WindowImportTextModel.ImportPage.Parsing:
        case WindowImportTextModel.ImportPage.Mapping:
          this.StartLoadData(true);
          break;
      }
    }

    private void _linksAnchorModel_LinkCheckChangedChanged(object sender, EventArgs e) => CommandManager.InvalidateRequerySuggested();

    /// <summary>
    /// Clipboard mode needs text on the clipboard and file mode needs an existing file; any other
    /// source is invalid.
    /// </summary>
    private bool Source_IsValid()
    {
      switch (this._importSource)
      {
        case ImportSource.ClipboardText:
          return InteractiveExchange.HaveClipboardText();
        case ImportSource.FileText:
          return File.Exists(this._strFilePath);
        default:
          return false;
      }
    }

    private ImportSource Source_Clean(ImportSource importSource)
    {
      switch (importSource)
      {
        case ImportSource.ClipboardText:
          return ImportSource.ClipboardText;
        default:
          return ImportSource.FileText;
      }
    }

    /// <summary>
    /// Counts only the text and table loads; the link import tracker is not included.
    /// </summary>
    private bool Background_IsActive() => this._trackerLoadText != null || this._trackerLoadData != null;

    /// <summary>
    /// All three trackers are cancelled whatever the flags are; the flags only choose which results
    /// to discard. Clearing the table also clears the mappings through the PreviewTable setter.
    /// </summary>
    private void Background_Cancel(bool killText, bool killTable, bool killData)
    {
      if (this._trackerLoadText != null)
        this._trackerLoadText.Cancel();
      if (this._trackerLoadData != null)
        this._trackerLoadData.Cancel();
      if (this._trackerLinks != null)
        this._trackerLinks.Cancel();
      if (killText)
        this.PreviewText = string.Empty;
      if (killTable)
        this.PreviewTable = (Table) null;
      if (killData)
        this._listLinks = (LinkExCollection) null;
    }

    /// <summary>
    /// Sets the fixed description for each page.
    /// </summary>
    private void UpdatePageMessage()
    {
      switch (this._importPage)
      {
        case WindowImportTextModel.ImportPage.SelectSource:
          this.ImportDescription = "Select the source from which to import";
          break;
        case WindowImportTextModel.ImportPage.Parsing:
          this.ImportDescription = "Configure how the source should be parsed";
          break;
        case WindowImportTextModel.ImportPage.Mapping:
          this.ImportDescription = "Map the source columns to the required columns";
          break;
        case WindowImportTextModel.ImportPage.SelectFolder:
          this.ImportDescription = "Select or create the folder in which to place imported links";
          break;
        case WindowImportTextModel.ImportPage.SelectTags:
          this.ImportDescription = "Select or create any tags to apply to imported links";
          break;
        case WindowImportTextModel.ImportPage.PreviewLinks:
          this.ImportDescription = "Check the links before import";
          break;
      }
    }

    /// <summary>
    /// Only the Mapping page produces warnings: one for a missing URL mapping and one for mapped
    /// Secret Notes without a loaded password. Every other page gets an empty message, which hides
    /// the message area.
    /// </summary>
    private void UpdateMessage()
    {
      StringBuilder stringBuilder = new StringBuilder();
      switch (this._importPage)
      {
        case WindowImportTextModel.ImportPage.SelectSource:
          break;
        case WindowImportTextModel.ImportPage.Parsing:
          break;
        case WindowImportTextModel.ImportPage.Mapping:
          if (!this._columnMappings.HaveMappingFor("URL", this._importParams?.TargetColumns))
            stringBuilder.AppendNewLine<string>("A URL source must be mapped.");
          if (this._columnMappings.HaveMappingFor("Secret Notes", this._importParams?.TargetColumns) && !this.HavePassword)
          {
            stringBuilder.AppendNewLine<string>("For a secret note to be imported a password in needed.");
            break;
          }
          break;
        case WindowImportTextModel.ImportPage.SelectFolder:
          break;
        case WindowImportTextModel.ImportPage.SelectTags:
          break;
        case WindowImportTextModel.ImportPage.PreviewLinks:
          break;
      }
      this.ImportMessage = stringBuilder.ToString();
    }

    /// <summary>
    /// The null-conditional calls make a late dispatcher callback harmless.
    /// </summary>
    private void Grid_Refresh()
    {
      this._viewGridModel?.AutoSizeColumns(true);
      this._viewGridModel?.InvalidateAll();
    }

    /// <summary>
    /// Reloads when no preview text is held or when forced. It first discards the text, table and
    /// cached links so that nothing stale remains from the previous source.
    /// </summary>
    private void Source_CheckText(bool alwaysLoad)
    {
      if (!(string.IsNullOrEmpty(this._previewText) | alwaysLoad))
        return;
      this.Background_Cancel(true, true, true);
      this.StartLoadBufferFile();
    }

    /// <summary>
    /// Imports at most once per cached link list. An empty clipboard starts nothing, and file mode
    /// passes the path.
    /// </summary>
    private void Source_CheckFetch()
    {
      if (this._listLinks != null)
        return;
      switch (this._importSource)
      {
        case ImportSource.ClipboardText:
          string clipboardText = ClipboardHelper.GetClipboardText();
          if (string.IsNullOrEmpty(clipboardText))
            break;
          this.StartImportCSV((string) null, clipboardText);
          break;
        case ImportSource.FileText:
          this.StartImportCSV(this._strFilePath, (string) null);
          break;
      }
    }

    /// <summary>
    /// Starts loading the raw preview text. When no container can be made, nothing starts and
    /// TaskLoadText keeps its value.
    /// </summary>
    private void StartLoadBufferFile()
    {
      IAdapter adapter = this.CreateEmptyAdaptor();
      if (adapter == null)
        return;
      LoadBufferFileParams bufferFileParams = new LoadBufferFileParams
      {
        Source = adapter,
        RowCount = this._previewLines
      };
      // Storing the tracker keeps Background_IsActive true until the completion handler clears it.
      this.TaskLoadText = Messenger.Start<LoadBufferFileAction, LoadBufferFileParams, LoadBufferFileResult>(bufferFileParams, new Action<ITracker<LoadBufferFileResult>>(this.AsyncLoadBufferFileComplete));
    }

    /// <summary>
    /// Completion can arrive off the UI thread, so the tracker is handed to the dispatcher before
    /// any bound property is touched.
    /// </summary>
    private void AsyncLoadBufferFileComplete(ITracker<LoadBufferFileResult> tracker) => System.Windows.Application.Current.Dispatcher.BeginInvoke((Delegate) new Action<ITracker<LoadBufferFileResult>>(this.SyncLoadBufferFileComplete), (object) tracker);

    /// <summary>
    /// The tracker is cleared before the result is read. An exception reading the result is logged,
    /// and PreviewText keeps its previous value.
    /// </summary>
    private void SyncLoadBufferFileComplete(ITracker<LoadBufferFileResult> tracker)
    {
      this.TaskLoadText = (ITracker) null;
      try
      {
        this.PreviewText = tracker.Result.FileText;
      }
      catch (Exception ex)
      {
        AppLog.Output.WriteError("Import preview.", ex);
      }
      CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// Runs only on the Parsing page, and skips when a table is buffered unless forced. Other work
    /// is cancelled and the old table and links are cleared before the new load starts.
    /// </summary>
    private void StartLoadData(bool alwaysLoad)
    {
      if (this._importPage != WindowImportTextModel.ImportPage.Parsing)
        return;
      if (this._bufferTable != null && !alwaysLoad)
        return;
      IAdapter adapter = this.CreateAdaptor();
      if (adapter == null)
        return;
      LoadBufferTableParams bufferTableParams = new LoadBufferTableParams
      {
        Source = adapter,
        RowCount = this._previewLines
      };
      this.Background_Cancel(false, true, true);
      this.TaskLoadData = Messenger.Start<LoadBufferTableAction, LoadBufferTableParams, LoadBufferTableResult>(bufferTableParams, new Action<ITracker<LoadBufferTableResult>>(this.AsyncLoadDataComplete));
    }

    /// <summary>
    /// The result is read on the calling thread, and exceptions are swallowed, so a failed load
    /// reaches the UI as null and clears the table.
    /// </summary>
    private void AsyncLoadDataComplete(ITracker<LoadBufferTableResult> tracker)
    {
      LoadBufferTableResult sourceResult = (LoadBufferTableResult) null;
      try
      {
        sourceResult = tracker.Result;
      }
      catch (Exception)
      {
      }
      System.Windows.Application.Current.Dispatcher.BeginInvoke((Delegate) new Action<LoadBufferTableResult>(this.SyncLoadDataComplete), (object) sourceResult);
    }

    private void SyncLoadDataComplete(LoadBufferTableResult sourceResult)
    {
      this.TaskLoadData = (ITracker) null;
      if (sourceResult != null)
        this.PreviewTable = sourceResult.Result;
      else
        this.PreviewTable = (Table) null;
      CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// Uses the panel's current settings as a CSV configuration, which is null for other types, and
    /// the column map built from the mappings. The path array always has one element, which is null
    /// for clipboard imports.
    /// </summary>
    private void StartImportCSV(string strSourcePath, string strSourceText)
    {
      ConfigurationCSV importConfig = this.CurrentConfigurationPanel.ToConfiguration() as ConfigurationCSV;
      Dictionary<string, int[]> mappings = this.MakeSourceMap();
      this.TaskTrack = AsyncExchangeShared.StartImportCSV(new string[1]
      {
        strSourcePath
      }, strSourceText, importConfig, mappings, new Action<ITracker<ImportCSVResult>>(this.AsyncImportCSVComplete));
    }

    private void AsyncImportCSVComplete(ITracker<ImportCSVResult> tracker) => System.Windows.Application.Current.Dispatcher.BeginInvoke((Delegate) new Action<ITracker<ImportCSVResult>>(this.SyncImportCSVComplete), (object) tracker);

    /// <summary>
    /// A completion that arrives after the anchor model was dropped is ignored. Clearing TaskTrack
    /// stops the progress timer. A null result leaves the cached links unchanged, and an empty
    /// result shows "No links found."
    /// </summary>
    private void SyncImportCSVComplete(ITracker<ImportCSVResult> tracker)
    {
      if (this._linksAnchorModel == null)
        return;
      ImportCSVResult importCsvResult = (ImportCSVResult) null;
      this.TaskTrack = (ITracker) null;
      ImportCSVResult result;
      if (tracker == null)
      {
        result = (ImportCSVResult) null;
      }
      else
      {
        importCsvResult = result = tracker.Result;
      }
      if (result != null)
      {
        this._listLinks = importCsvResult.Links;
        this._linksAnchorModel.Links = LinkExToTreeMapper.Transform(this._listLinks, this.IncludeFolders, false);
        if (this._listLinks.Count == 0)
          this.ImportMessage = "No links found.";
      }
      CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// Groups source column indexes by target column name, skipping unmapped entries. For example,
    /// sources 0 and 2 both mapped to target "URL" give {"URL": [0, 2]}. Without parameters the map
    /// is empty.
    /// </summary>
    private Dictionary<string, int[]> MakeSourceMap()
    {
      Dictionary<string, int[]> strArrayDictionary = new Dictionary<string, int[]>();
      if (this._importParams == null)
        return strArrayDictionary;
      foreach (ColumnMapping columnMapping in this._columnMappings.Where<ColumnMapping>((Func<ColumnMapping, bool>) (map => map.TargetIndex.HasValue)))
      {
        // TargetIndex holds the ordinal copied from the chosen ColumnTarget, and it is used here
        // as the TargetColumns indexer key.
        Column targetColumn = this._importParams.TargetColumns[columnMapping.TargetIndex.Value];
        int[] numArray;
        // A repeated target extends its array by one source index instead of replacing it.
        if (strArrayDictionary.TryGetValue(targetColumn.Name, out numArray))
          numArray = numArray.Concat<int>((IEnumerable<int>) new int[1]
          {
            columnMapping.SourceIndex
          }).ToArray<int>();
        else
          numArray = new int[1]{ columnMapping.SourceIndex };
        strArrayDictionary[targetColumn.Name] = numArray;
      }
      return strArrayDictionary;
    }

    /// <summary>
    /// Builds an adaptor for the raw text preview from the panel's configuration; it returns null
    /// when no container exists.
    /// </summary>
    private IAdapter CreateEmptyAdaptor()
    {
      IAdapter adaptor = (IAdapter) null;
      IContainer container = this.CreateContainer();
      if (container != null)
        adaptor = AdapterMacros.CreateEmptyAdaptor(this.CurrentConfigurationPanel.ToConfiguration(), container);
      return adaptor;
    }

    /// <summary>
    /// Builds the adaptor used for the parsed table preview, with the same null rule as the raw
    /// text adaptor.
    /// </summary>
    private IAdapter CreateAdaptor()
    {
      IAdapter adaptor = (IAdapter) null;
      IContainer container = this.CreateContainer();
      if (container != null)
        adaptor = AdapterMacros.CreateAdaptor(this.CurrentConfigurationPanel.ToConfiguration(), container);
      return adaptor;
    }

    /// <summary>
    /// Clipboard mode captures the clipboard text at call time; file mode wraps the current path.
    /// Any other mode returns null.
    /// </summary>
    private IContainer CreateContainer()
    {
      IContainer container = (IContainer) null;
      switch (this.ImportMode)
      {
        case ImportSource.ClipboardText:
          container = (IContainer) new BufferContainer(ClipboardHelper.GetClipboardText());
          break;
        case ImportSource.FileText:
          container = (IContainer) new FileContainer(this.FilePath);
          break;
      }
      return container;
    }

    /// <summary>
    /// Hands the checked links, chosen folder and tag path back through the parameters; the folder
    /// and tags become null when their selectors have no parameters.
    /// </summary>
    private void UpdateReturnParams()
    {
      this._importParams.LinksChecked = new WelmeLio.Core.Collections.ReadOnlySet<LinkEx>(this._linksAnchorModel.LinksChecked, true);
      this._importParams.FolderSelected = this._folderSelectSingle?.Parameters?.FolderSelected;
      this._importParams.TagsSelected = this._tagSelect?.Parameters?.MakeTagPath();
    }

    /// <summary>
    /// An exact, case-sensitive name match returns at once. Otherwise only targets scoring above
    /// 0.8 remain; the highest score wins, and a tie goes to the longer name. The
    /// "&lt;Unmapped&gt;" entry is compared like any target, and null is returned when no target
    /// qualifies.
    /// </summary>
    public ColumnTarget FindClosestName(IAnalyser analyser, string sourceName)
    {
      List<Tuple<float, ColumnTarget>> tupleList = new List<Tuple<float, ColumnTarget>>();
      foreach (ColumnTarget column in this._columnsTarget)
      {
        if (string.Equals(sourceName, column.Name))
          return column;
        float likenessValue = analyser.GetLikenessValue(sourceName, column.Name);
        if (likenessValue > 0.8)
          tupleList.Add(new Tuple<float, ColumnTarget>(likenessValue, column));
      }
      return tupleList.OrderByDescending<Tuple<float, ColumnTarget>, float>((Func<Tuple<float, ColumnTarget>, float>) (tup => tup.Item1)).ThenByDescending<Tuple<float, ColumnTarget>, int>((Func<Tuple<float, ColumnTarget>, int>) (tup => tup.Item2.Name.Length)).Select<Tuple<float, ColumnTarget>, ColumnTarget>((Func<Tuple<float, ColumnTarget>, ColumnTarget>) (tup => tup.Item2)).FirstOrDefault<ColumnTarget>();
    }

    /// <summary>
    /// Maps the secret state to one of four texts: no secrets, key loaded, password set but not
    /// entered, or no password configured.
    /// </summary>
    private void Secret_UpdateStatus()
    {
      SecretManager secrets = this._importParams?.Document?.Secrets;
      if (secrets == null)
        this.PasswordStatus = "Not available";
      else if (secrets.HaveKey)
        this.PasswordStatus = "Available";
      else if (secrets.HaveHash)
        this.PasswordStatus = "To import enter password";
      else
        this.PasswordStatus = "To import configure password";
    }

    /// <summary>
    /// When the key is missing, a stored hash brings up the password entry view inline; without a
    /// hash the options open at document maintenance. It returns whether the key is present after
    /// the prompt.
    /// </summary>
    private bool Secret_CheckKey()
    {
      SecretManager secrets = this._importParams?.Document?.Secrets;
      if (secrets == null)
        return false;
      if (!secrets.HaveKey)
      {
        if (secrets.HaveHash)
        {
          EnterPasswordParams passwordParams = new EnterPasswordParams()
          {
            Mode = PasswordMode.Enter,
            Document = this._importParams.Document
          };
          this.ViewManager.ShowViewInline<WindowEnterPasswordModel>((BaseViewModel) this, (Action<WindowEnterPasswordModel>) (re => re.Parameters = passwordParams));
        }
        else
          ZoneApplication.Current.Mediator.SendOne<MsgShowOptions>((object) this, (Func<MsgShowOptions>) (() => new MsgShowOptions(OptionPage.Doc_Maintenance)));
      }
      return secrets.HaveKey;
    }

    /// <summary>
    /// With forceCreate the saved file is skipped. A read or decode failure is logged and the file
    /// is deleted, so the next load starts fresh. A null result is replaced by createRule.
    /// </summary>
    private T Rule_FromFile<T>(Func<T> createRule, bool forceCreate) where T : IConfiguration
    {
      string filePath = this.Rule_GetPath(typeof (T));
      T obj = default (T);
      try
      {
        if (!forceCreate && File.Exists(filePath))
        {
          using (TextReader reader = (TextReader) new StreamReader(filePath, Encoding.UTF8, true))
            obj = reader.DecodeFrom<T>();
        }
      }
      catch (Exception ex)
      {
        AppLog.Output.WriteError("Loading rule", "Import Window", ex);
        try
        {
          File.Delete(filePath);
        }
        catch
        {
        }
      }
      if ((object) obj == null)
        obj = createRule();
      return obj;
    }

    /// <summary>
    /// The runtime type names the file, and an existing file is overwritten. If the write fails,
    /// the file is deleted so that a partial file is not reloaded later.
    /// </summary>
    private void Rule_ToFile<T>(T rcSave) where T : IConfiguration
    {
      if ((object) rcSave == null)
        return;
      string filePath = this.Rule_GetPath(((object) rcSave).GetType());
      try
      {
        using (TextWriter writer = (TextWriter) new StreamWriter(filePath, false, Encoding.UTF8))
          writer.EncodeTo<T>(rcSave);
      }
      catch (Exception ex)
      {
        AppLog.Output.WriteError("Saving rule", "Import Window", ex);
        try
        {
          File.Delete(filePath);
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// For ConfigurationCSV the path is &lt;UserDataPath&gt;\Import\ConfigurationCSV.json. The
    /// folder is created on each call if it is missing.
    /// </summary>
    private string Rule_GetPath(Type typeRule)
    {
      string path = this.AppEnvironment.UserDataPath + "\\" + this._rootStorePath;
      Directory.CreateDirectory(path);
      return path + "\\" + typeRule.Name + ".json";
    }

    /// <summary>
    /// Defaults are clipboard source, empty path and folders included. The loaded source is not
    /// passed through Source_Clean.
    /// </summary>
    private void SettingsLoad()
    {
      this._importSource = this.ViewSettings.GetValue<ImportSource>("Source", ImportSource.ClipboardText);
      this._strFilePath = this.ViewSettings.GetValue<string>("FilePath", string.Empty);
      this._bIncludeFolders = this.ViewSettings.GetValue<bool>("IncludeFolders", true);
    }

    /// <summary>
    /// Called only when the import completes, so a cancelled wizard keeps the previous settings.
    /// </summary>
    private void SettingsSave()
    {
      this.ViewSettings["Source"] = (object) this._importSource;
      this.ViewSettings["FilePath"] = (object) this._strFilePath;
      this.ViewSettings["IncludeFolders"] = (object) this._bIncludeFolders;
    }

    /// <summary>
    /// Declared in wizard order; PageIndex and the navigation switches rely on this order from 0 to
    /// 5.
    /// </summary>
    public enum ImportPage
    {
      SelectSource,
      Parsing,
      Mapping,
      SelectFolder,
      SelectTags,
      PreviewLinks,
    }
  }
}
