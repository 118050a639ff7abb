/*
 * Keeps a checkable, synchronised list of tag views keyed by Guid, each wrapped in an
 * ItemCheckSync and ordered by TagComparer. It implements ITagViewCollection so that
 * TagCollectionHelper can look up and add tags by name. Find and IndexOf hand each TagView to the
 * predicate as a Tag.
 */
using System;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.WPFGUI.Model.Comparer;
using VelriTro.WPFGUI.Model.Interface;

namespace VelriTro.WPFGUI.Model.Collection;

public class CheckTagViewCollection :
	BoundItemCollectionCheckSync<Guid, TagView, ItemCheckSync<Guid, TagView>>, ITagViewCollection
{
	public CheckTagViewCollection() : base(tag => new ItemCheckSync<Guid, TagView>(tag))
	{
		SortComparer = new TagComparer();
	}

	public new TagView? Find(Func<Tag, bool> func)
	{
		return base.Find(o => func(o));
	}

	public new int IndexOf(Func<Tag, bool> func)
	{
		return base.IndexOf(o => func(o));
	}
}
