/*
 * Options page for startup behavior. The file mode and start-with-OS flag read and write user
 * settings directly, while the startup file list lives in a collection. PageOpen fills that
 * collection from one '|'-joined settings string, and the add and remove commands change the
 * collection and then write the whole list back in the same form.
 */
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Common;
using WelmeLio.Core.WPFGUI.Messages;
using System;
using System.Linq;
using VelriTro.WPFGUI.Constant;
using VelriTro.WPFGUI.Model.Collection;
using VelriTro.WPFGUI.WindowView.Options.ViewModelShared;

namespace VelriTro.WPFGUI.WindowView.Options.Pages;

public class OptionPageStartupModel : OptionPageBase
{
    private readonly StartupFileCollection _startupFiles = new();

    private RelayCommand _relayCmdStartupFileAdd;
    private RelayCommand _relayCmdStartupFileRemove;

    public OptionPageStartupModel(WindowOptionsModel settingsContainer) : base(settingsContainer)
    {
    }

    public override string Title
    {
        get => "Startup Settings";
    }

    protected internal override void PageOpen()
    {
        // Clearing first keeps a reopened page from listing each file twice.
        _startupFiles.Clear();
        // Empty pieces are dropped, so "a.linker||b.linker" gives two entries and an unset value
        // gives none.
        _startupFiles.Load(SettingsContainer.UserSettings.GetValue("Application/StartupFiles", string.Empty)
            .Split('|', StringSplitOptions.RemoveEmptyEntries)
            .Select(fileName => new MRUEntry(fileName)));
    }

    public StartupFileMode StartupFileMode
    {
        get => SettingsContainer.UserSettings.GetValue("Application/StartupFileMode", StartupFileMode.None);
        set => SettingsContainer.UserSettings.SetValue("Application/StartupFileMode", value);
    }

    public bool StartWithOS
    {
        get => SettingsContainer.UserSettings.GetValue("Application/StartWithOS", false);
        set => SettingsContainer.UserSettings.SetValue("Application/StartWithOS", value);
    }

    public StartupFileCollection StartupFiles
    {
        get => _startupFiles;
    }

    public RelayCommand CommandStartupFileAdd
    {
        // Built on first use and then reused.
        get => _relayCmdStartupFileAdd ?? (_relayCmdStartupFileAdd = new RelayCommand(ActionStartupFileAdd));
    }

    public RelayCommand CommandStartupFileRemove
    {
        // Remove is enabled only while at least one entry is selected.
        get => _relayCmdStartupFileRemove ?? (_relayCmdStartupFileRemove = new RelayCommand(ActionStartupFileRemove, CanStartupFileRemove));
    }

    private void ActionStartupFileAdd(object objParam)
    {
        MsgShowOpenFile msg = new()
        {
            Title = "Add Startup File",
            Filter = "VelriTro File (*.linker)|*.linker|All Files (*.*)|*.*",
            FileName = string.Empty
        };

        // Stops unless the mediator reports the message as delivered and the dialog comes back
        // with Proceed set.
        if (!ZoneApplication.Current.Mediator.SendOne(this, msg) || !msg.Proceed) return;
        // Names compare case-insensitively, so "C:\A.linker" is not added again when "c:\a.linker"
        // is already listed.
        if (_startupFiles.Find(entry => string.Equals(entry.FileName, msg.FileName, StringComparison.OrdinalIgnoreCase)) != null) return;

        _startupFiles.Add(new MRUEntry(msg.FileName));
        StartupFiles_Store();
    }

    private void ActionStartupFileRemove(object objParam)
    {
        // ToList fixes the selection before any entry is removed.
        foreach (MRUEntry entry in _startupFiles.GetSelectedItems().ToList())
        {
            _startupFiles.Remove(entry);
        }
        StartupFiles_Store();
    }

    private bool CanStartupFileRemove(object objParam)
    {
        return _startupFiles.SelectedCount > 0;
    }

    private void StartupFiles_Store()
    {
        // Writes the whole list as one '|'-joined string, the form that PageOpen splits.
        SettingsContainer.UserSettings.SetValue("Application/StartupFiles", string.Join("|", _startupFiles.Select(item => item.Model.FileName)));
    }
}
