/*
 * Holds what an auto-filer editing session needs: the document, the store the auto-filer is read
 * from and written to, the store entry that identifies it, the loaded auto-filer, and a scratch
 * text. Both constructors load the auto-filer by the entry's ID straight away and turn on undo.
 * Save writes the auto-filer back under that same ID.
 */
using VelriTro.Engine.Document;
using VelriTro.Engine.Function.AutoFile;
using VelriTro.Engine.Function.AutoFilerStore;
using VelriTro.Engine.Function.AutoFilerStore.Interface;

namespace VelriTro.WPFGUI.WindowView.AutoFile.Params;

public class AutoFileEditParams
{
    private readonly VelriTroDocument _linkerDocument;
    private readonly IAutoFileStore _autoFileStore;
    private readonly Engine.Function.AutoFilerStore.Model.AutoFilerEntry _autoFilerEntry;
    private readonly AutoFiler _autoFiller;
    /// <summary>
    /// Starts empty rather than null, so a binding reads an empty string before anything is typed.
    /// </summary>
    private string _strScratchText = string.Empty;

    public AutoFileEditParams(VelriTroDocument linkerDocument)
    {
        _linkerDocument = linkerDocument;

        // Without a given store, one is built on the document's storage, and an entry named
        // "Default" is added to it before loading.
        _autoFileStore = new AutoFileStoreStorage(_linkerDocument.VelriTroStorage);
        _autoFilerEntry = _autoFileStore.AddAutoFilerName("Default");
        _autoFiller = _autoFileStore.LoadAutoFiler(_autoFilerEntry.ID);
        _autoFiller.UndoEnabled = true;
    }

    public AutoFileEditParams(VelriTroDocument linkerDocument, IAutoFileStore autoFileStore,
        Engine.Function.AutoFilerStore.Model.AutoFilerEntry autoFilerEntry)

    {
        _linkerDocument = linkerDocument;
        _autoFileStore = autoFileStore;
        _autoFilerEntry = autoFilerEntry;

        _autoFiller = _autoFileStore.LoadAutoFiler(_autoFilerEntry.ID);
        _autoFiller.UndoEnabled = true;
    }

    public VelriTroDocument Document => _linkerDocument;

    public AutoFiler AutoFiller => _autoFiller;

    public string Name => _autoFilerEntry.Name;

    public string ScratchText
    {
        get => _strScratchText;
        set => _strScratchText = value;
    }

    internal bool Save()
    {
        // Returns true whenever SaveAutoFiler returns without throwing.
        _autoFileStore.SaveAutoFiler(_autoFilerEntry.ID, _autoFiller);

        return true;
    }
}
