/*
 * Orders recently used entries by DisplayName using the current culture, ignoring case, for a
 * stable alphabetical list.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.WPFGUI.Common;

namespace VelriTro.WPFGUI.Model.Comparer;

public class StartupFileComparer : IComparer<MRUEntry>
{
	public int Compare(MRUEntry? x, MRUEntry? y)
	{
		return string.Compare(x.DisplayName, y.DisplayName, StringComparison.CurrentCultureIgnoreCase);
	}
}
