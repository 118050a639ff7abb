/*
 * Holds a selectable list of folder tree leaves, each wrapped in an ItemCheck. It sets no sort
 * comparer and does not hide Find or IndexOf.
 */
using System;
using WelmeLio.Core.Data.Model.Structure;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.WPFGUI.Model.Collection;

public class SelectFoldersCollection :
	BoundItemCollectionSelect<TreeLeaf<Guid, Folder>, ItemCheck<TreeLeaf<Guid, Folder>>>
{
	public SelectFoldersCollection() : base(folder => new ItemCheck<TreeLeaf<Guid, Folder>>(folder))
	{
	}
}
