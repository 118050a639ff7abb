/*
 * Builds a slash-separated folder path for a bookmark by repeatedly looking up the parent row in
 * moz_bookmarks.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Text;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using VelriTro.Storage.FireFox.Contract.Model;

namespace VelriTro.Storage.FireFox.Persistence.Storage
{
	public class FolderStorage
	{
		private readonly IScopeConnection _scopeConnection;

		internal FolderStorage(IScopeConnection scopeConnection)
		{
			_scopeConnection = scopeConnection;
		}

		/// <summary>
		/// Walks upward, pushing each parent title until GetParent returns null. Popping the stack
		/// then writes the outermost folder first. For example, parents A (direct), then B, then C
		/// give the path C/B/A, and an item with no parent gives an empty string.
		/// </summary>
		public String GetPath(int intLinkID)
		{
			StringBuilder path = new StringBuilder();
			Stack<String> pathStack = new Stack<String>();

			for (FirefoxFolder parent = GetParent(intLinkID); parent != null; parent = GetParent(parent.ID))
			{
				pathStack.Push(parent.Title);
			}

			while (pathStack.Count > 0)
			{
				if (path.Length > 0)
				{
					path.Append('/');
				}
				path.Append(pathStack.Pop());
			}

			return path.ToString();
		}

		/// <summary>
		/// Returns the folder row that contains intChildID. GetPath feeds each result's ID back in
		/// to climb the tree.
		/// </summary>
		public FirefoxFolder GetParent(int intChildID)
		{
			using (var scopeInstance = _scopeConnection.EnterUpdate())
			{
				dynamic parameter = new ExpandoObject();
				parameter.childID = intChildID;
				return DTOMacro.FetchSingle<FirefoxFolder>(scopeInstance, _strFolderQuery, parameter);
			}
		}

		private const String _strFolderQuery = @"
SELECT
	parent.id			as ID,
	parent.parent		as ParentID,
	parent.title		as Title
FROM
	moz_bookmarks child
		LEFT JOIN moz_bookmarks parent ON child.parent = parent.id
WHERE
	child.id = @childID";
	}
}
