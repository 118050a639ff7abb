/*
 * Orders tags by Name using the current culture, ignoring case, so "Work" and "work" tie.
 */
using System;
using System.Collections.Generic;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.WPFGUI.Model.Comparer;

public class TagComparer : IComparer<Tag>
{
	public int Compare(Tag? x, Tag? y)
	{
		return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
	}
}
