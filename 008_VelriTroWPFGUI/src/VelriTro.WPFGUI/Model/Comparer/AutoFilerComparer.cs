/*
 * Orders auto filer entries by Name using the current culture, ignoring case, so names differing
 * only in case compare as equal.
 */
using System;
using System.Collections.Generic;
using VelriTro.Engine.Function.AutoFilerStore.Model;

namespace VelriTro.WPFGUI.Model.Comparer;

public class AutoFilerComparer : IComparer<AutoFilerEntry>
{
	public int Compare(AutoFilerEntry? x, AutoFilerEntry? y)
	{
		return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
	}
}
