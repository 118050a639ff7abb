/*
 * Extension methods for tag collections. MakeTagPath joins tag names into one string, and the name
 * helpers add tag views to any ITagViewCollection without duplicates. Names are matched using the
 * current culture, ignoring case. AddNextName finds the first free numbered name, then AddName
 * returns the matching tag view or creates one with a random display colour and adds it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VelriTro.Engine.Shared;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.WPFGUI.Model.Interface;

namespace VelriTro.WPFGUI.Model.Helper;

public static class TagCollectionHelper
{
	/// <summary>
	/// Each name is prefixed with "#" and names are separated by "|": tags a and b give "#a|#b",
	/// and an empty sequence gives an empty string.
	/// </summary>
	public static string MakeTagPath(this IEnumerable<Tag> enumTags)
	{
		StringBuilder strBuilder = new();

		foreach (Tag tag in enumTags)
		{
			if (strBuilder.Length > 0)
				strBuilder.Append("|");
			strBuilder.Append("#");
			strBuilder.Append(tag.Name);
		}
		return strBuilder.ToString();
	}

	public static TagView AddName(this ITagViewCollection collection, string strName)
	{
		TagView foundTag = _FindByName(collection, strName);

		if (foundTag == null)
		{
			// A colour is drawn only when a new tag view is created; a matched tag keeps its own
			// colour.
			int foundColor = DisplayColorCollection.Instance.GetRandomColor();
			foundTag = TagView.Create(strName, foundColor);

			collection.Add(foundTag);
		}
		return foundTag;
	}

	public static TagView AddNextName(this ITagViewCollection collection, string strName)
	{
		// Unlike the auto filer helper, an empty name gets no default here and goes to the
		// numbering step unchanged.
		return collection.AddName(_FindNextName(collection, strName, true));
	}

	public static bool ContainsName(this ITagViewCollection collection, string strName)
	{
		return _IndexByName(collection, strName) != -1;
	}

	private static TagView _FindByName(this ITagViewCollection collection, string strName)
	{
		return collection.Find(o => string.Compare(strName, o.Name, StringComparison.CurrentCultureIgnoreCase) == 0);
	}

	private static int _IndexByName(this ITagViewCollection collection, string strName)
	{
		// IndexOf yields -1 when no tag view matches, which ContainsName turns into false.
		return collection.IndexOf(o => string.Compare(strName, o.Name, StringComparison.CurrentCultureIgnoreCase) == 0);
	}

	/// <summary>
	/// The numbering matches the auto filer helper: with bTryOrigional true, "Red" is tried first,
	/// then "Red 2", "Red 3" and so on; with false, the first candidate is "Red 1".
	/// </summary>
	private static string _FindNextName(this ITagViewCollection collection, string strName, bool bTryOrigional)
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
