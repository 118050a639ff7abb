/*
 * Keeps a selectable, synchronised list of location group entries keyed by Guid, each wrapped in
 * an ItemSelectSync. SortComparer is set to LocationGroupComparer, which orders by name ignoring
 * case. Find and IndexOf hide the base versions and take a predicate over the entry type.
 */
using System;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;
using VelriTro.Engine.Function.LocationGroupStore.Model;
using VelriTro.WPFGUI.Model.Comparer;

namespace VelriTro.WPFGUI.Model.Collection;

public class SelectLocationGroupCollection :
	BoundItemCollectionSelectSync<Guid, LocationGroupEntry, ItemSelectSync<Guid, LocationGroupEntry>>
{
	public SelectLocationGroupCollection() : base(tag => new ItemSelectSync<Guid, LocationGroupEntry>(tag))
	{
		SortComparer = new LocationGroupComparer();
	}

	public new LocationGroupEntry? Find(Func<LocationGroupEntry, bool> func)
	{
		return base.Find(o => func(o));
	}

	public new int IndexOf(Func<LocationGroupEntry, bool> func)
	{
		return base.IndexOf(o => func(o));
	}
}
