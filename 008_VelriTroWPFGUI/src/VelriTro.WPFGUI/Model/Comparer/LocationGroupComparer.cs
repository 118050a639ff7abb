/*
 * Orders location group entries by Name using the current culture, ignoring case, so "Home" and
 * "home" compare as equal.
 */
using System;
using System.Collections.Generic;
using VelriTro.Engine.Function.LocationGroupStore.Model;

namespace VelriTro.WPFGUI.Model.Comparer;

public class LocationGroupComparer : IComparer<LocationGroupEntry>
{
	public int Compare(LocationGroupEntry? x, LocationGroupEntry? y)
	{
		return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
	}
}
