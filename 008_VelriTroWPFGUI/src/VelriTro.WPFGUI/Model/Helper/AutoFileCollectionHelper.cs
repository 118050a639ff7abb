/*
 * Extension methods that add auto filer entries to a CheckAutoFilerCollection by name without
 * creating duplicates. Names are matched using the current culture, ignoring case. AddNextName
 * first picks a free name by appending a counter, then AddName either returns the matching entry
 * or creates a new one and adds it.
 */
using System;
using VelriTro.Engine.Function.AutoFilerStore.Model;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.WPFGUI.Model.Collection;

namespace VelriTro.WPFGUI.Model.Helper;

public static class AutoFileCollectionHelper
{
	/// <summary>
	/// Returns the existing entry when one matches ignoring case, so "Docs" followed by "docs"
	/// yields the same entry; only when nothing matches is a new entry created and added.
	/// </summary>
	public static AutoFilerEntry AddName(this CheckAutoFilerCollection collection, string strName)
	{
		AutoFilerEntry foundEntry = _FindByName(collection, strName);
		
		if (foundEntry == null)
		{
			foundEntry = AutoFilerEntry.Create(strName);
			
			collection.Add(foundEntry);
		}

		return foundEntry;
	}

	public static AutoFilerEntry AddNextName(this CheckAutoFilerCollection collection, string strName)
	{
		// A null or empty name is replaced by a default base name before any numbering.
		if (string.IsNullOrEmpty(strName))
			strName = "New Link Filer";

		return collection.AddName(_FindNextName(collection, strName, true));
	}

	public static bool ContainsName(this CheckAutoFilerCollection collection, string strName)
	{
		return _IndexByName(collection, strName) != -1;
	}

	private static AutoFilerEntry _FindByName(this CheckAutoFilerCollection collection, string strName)
	{
		return collection.Find(o => string.Compare(strName, o.Name, StringComparison.CurrentCultureIgnoreCase) == 0);
	}

	/// <summary>
	/// IndexOf yields -1 when no entry matches, which ContainsName turns into false.
	/// </summary>
	private static int _IndexByName(this CheckAutoFilerCollection collection, string strName)
	{
		return collection.IndexOf(o => string.Compare(strName, o.Name, StringComparison.CurrentCultureIgnoreCase) == 0);
	}

	/// <summary>
	/// With bTryOrigional true, the bare name is tried first and numbering starts at 2: if "A" and
	/// "A 2" exist, the result is "A 3". With false, numbering starts at 1, so "A 1" is the first
	/// candidate.
	/// </summary>
	private static string _FindNextName(this CheckAutoFilerCollection collection, string strName, bool bTryOrigional)
	{
		string strNextName;

		int iCounter;

		if (bTryOrigional)
		{
			iCounter = 2;
			strNextName = strName;
		}
		else
		{
			iCounter = 1;
			strNextName = string.Format("{0} {1}", strName, iCounter++);
		}

		while (ContainsName(collection, strNextName))
			strNextName = string.Format("{0} {1}", strName, iCounter++);

		return strNextName;
	}
}
