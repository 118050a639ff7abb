/*
 * Carries what a folder editor works with: the document, the folder, and a clone of that folder
 * that takes the edits. Both checks hand the original and the clone to callbacks the caller
 * supplied, so the caller judges the new name and acts on the change.
 */
namespace VelriTro.WPFGUI.WindowView.EditFolder.Params;

using System;

using VelriTro.Engine.Document;
using VelriTro.Storage.Contract.Model.Storage;

public class EditFolderParams
{
    private readonly VelriTroDocument _linkerDocument;
    private readonly Folder _folder;
    private readonly Folder _folderEditing;
    private readonly Func<Folder, Folder, bool> _funcCheckNameCallback;
    private readonly Action<Folder, Folder> _actionUpdateCallback;

    public EditFolderParams(VelriTroDocument linkerDocument, Folder folder, Func<Folder, Folder, bool> funcCheckNameCallback, Action<Folder, Folder> actionUpdateCallback)
    {
        _linkerDocument = linkerDocument;
        _folder = folder;
        // Edits go to this clone, which leaves the original untouched; folder must not be null.
        _folderEditing = (Folder)folder.Clone();
        _funcCheckNameCallback = funcCheckNameCallback;
        _actionUpdateCallback = actionUpdateCallback;
    }

    public VelriTroDocument Document => _linkerDocument;

    public Folder Folder => _folder;

    public Folder FolderEditing => _folderEditing;

    public bool CheckNameValid()
    {
        // With no name callback, every name counts as valid.
        return _funcCheckNameCallback == null || _funcCheckNameCallback(_folder, _folderEditing);
    }

    public void NotifyFolderChanged()
    {
        _actionUpdateCallback?.Invoke(_folder, _folderEditing);
    }
}
