/*
 * Holds a selectable list of recently used entries, each wrapped in an ItemSelect and ordered by
 * StartupFileComparer, which compares display names ignoring case. Find and IndexOf take an entry
 * predicate.
 */
using System;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.WPFGUI.Common;
using VelriTro.WPFGUI.Model.Comparer;

namespace VelriTro.WPFGUI.Model.Collection;

public class StartupFileCollection :
	BoundItemCollectionSelect<MRUEntry, ItemSelect<MRUEntry>>
{
	public StartupFileCollection() : base(tag => new ItemSelect<MRUEntry>(tag))
	{
		SortComparer = new StartupFileComparer();
	}

	public new MRUEntry? Find(Func<MRUEntry, bool> func)
	{
		return base.Find(o => func(o));
	}

	public new int IndexOf(Func<MRUEntry, bool> func)
	{
		return base.IndexOf(o => func(o));
	}
}
