/*
 * Keeps a checkable, synchronised list of auto filer entries keyed by string, each wrapped in an
 * ItemCheckSync. SortComparer is set to AutoFilerComparer, which orders by name ignoring case.
 * Find and IndexOf hide the base versions and take a predicate over the entry type.
 */
using System;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;
using VelriTro.Engine.Function.AutoFilerStore.Model;
using VelriTro.WPFGUI.Model.Comparer;

namespace VelriTro.WPFGUI.Model.Collection;

public class CheckAutoFilerCollection :
	BoundItemCollectionCheckSync<string, AutoFilerEntry, ItemCheckSync<string, AutoFilerEntry>>
{
	public CheckAutoFilerCollection() : base(tag => new ItemCheckSync<string, AutoFilerEntry>(tag))
	{
		SortComparer = new AutoFilerComparer();
	}

	public new AutoFilerEntry? Find(Func<AutoFilerEntry, bool> func)
	{
		return base.Find(o => func(o));
	}

	public new int IndexOf(Func<AutoFilerEntry, bool> func)
	{
		return base.IndexOf(o => func(o));
	}
}
