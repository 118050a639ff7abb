/*
 * Keeps an editable, synchronised list of tag views keyed by Guid, ordered by TagComparer. Through
 * ITagViewCollection it serves TagCollectionHelper's name lookups and adds. Find and IndexOf hand
 * each TagView to the predicate as a Tag.
 */
using System;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.WPFGUI.Model.Comparer;
using VelriTro.WPFGUI.Model.Interface;

namespace VelriTro.WPFGUI.Model.Collection;

public class SelectTagViewCollection :
	BoundItemCollectionEditSync<Guid, TagView, ItemEditSync<Guid, TagView>>, ITagViewCollection
{
	public SelectTagViewCollection() : base(tag => new ItemCheckSync<Guid, TagView>(tag))
	{
		SortComparer = new TagComparer();
	}

	public TagView? Find(Func<Tag, bool> func)
	{
		return base.Find(o => func(o));
	}

	public int IndexOf(Func<Tag, bool> func)
	{
		return base.IndexOf(o => func(o));
	}
}
