/*
 * Builds a synchronised tree of folder views, rooted at the home folder view, with names compared
 * using the current culture.
 */
using System;
using WelmeLio.Core.MVVM.ViewModelTreeSync;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.WPFGUI.Model.Collection;

public class SelectFolderViewTree : BoundTreeRootSync<Guid, FolderView>
{
	public SelectFolderViewTree() : base(FolderView.CreateHome(), StringComparison.CurrentCulture)
	{
	}

	/// <summary>
	/// Passes the parent leaf's folder ID, together with the requested name, to FolderView.Create.
	/// </summary>
	public override FolderView CreateItem(BoundTreeLeafSync<Guid, FolderView> treeLeafParent, string strName)
	{
		Folder folder = treeLeafParent.Model;

		return FolderView.Create(folder.ID, strName);
	}

	/// <summary>
	/// Guid.Empty is the only identity treated as unset.
	/// </summary>
	public override bool IsEmptyIdentity(Guid identity)
	{
		return identity == Guid.Empty;
	}
}
