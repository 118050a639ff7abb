/*
 * Orders folder tree leaves by their LeafPath using the current culture; the comparison is
 * case-sensitive, unlike the name comparers beside it.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Structure;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.WPFGUI.Model.Comparer;

public class FolderComparer : IComparer<TreeLeaf<Guid, Folder>>
{
	public int Compare(TreeLeaf<Guid, Folder>? x, TreeLeaf<Guid, Folder>? y)
	{
		return string.Compare(x.LeafPath, y.LeafPath, StringComparison.CurrentCulture);
	}
}
