/*
 * Keeps an editable, synchronised list of tags keyed by Guid, ordered by TagComparer, which
 * compares names ignoring case. Find and IndexOf hide the base versions and take a predicate over
 * Tag.
 */
using System;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.WPFGUI.Model.Comparer;

namespace VelriTro.WPFGUI.Model.Collection;

public class SelectTagCollection :
	BoundItemCollectionEditSync<Guid, Tag, ItemEditSync<Guid, Tag>>
{
	public SelectTagCollection() : base(tag => new ItemCheckSync<Guid, Tag>(tag))
	{
		SortComparer = new TagComparer();
	}

	public new Tag? Find(Func<Tag, bool> func)
	{
		return base.Find(o => func(o));
	}

	public new int IndexOf(Func<Tag, bool> func)
	{
		return base.IndexOf(o => func(o));
	}
}
