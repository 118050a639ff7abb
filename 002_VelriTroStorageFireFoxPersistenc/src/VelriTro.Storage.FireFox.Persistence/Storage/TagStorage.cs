/*
 * Collects the tag names of a bookmark. A tag is stored as a bookmark row inside a folder under
 * the Tags root, and it points to the same place (fk) as the real bookmark.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using VelriTro.Storage.FireFox.Contract.Model;

namespace VelriTro.Storage.FireFox.Persistence.Storage
{
	public class TagStorage
	{
		private readonly IScopeConnection _scopeConnection;

		internal TagStorage(IScopeConnection scopeConnection)
		{
			_scopeConnection = scopeConnection;
		}

		/// <summary>
		/// The stack reverses the query order, and the names are joined with commas and no spaces.
		/// Rows "a" then "b" give "b,a", and a bookmark with no tags gives an empty string.
		/// </summary>
		public String GetTags(int intLinkID)
		{
			StringBuilder tagsBuilder = new StringBuilder();
			Stack<String> tagStack = new Stack<string>(FetchNames(intLinkID));
			while (tagStack.Count > 0)
			{
				if (tagsBuilder.Length > 0)
				{
					tagsBuilder.Append(',');
				}
				tagsBuilder.Append(tagStack.Pop());
			}

			return tagsBuilder.ToString();
		}

		public IEnumerable<String> FetchNames(int intLinkID)
		{
			// Projects each tag row to its folder title.
			return Fetch(intLinkID).Select(firefoxTag => firefoxTag.Value);
		}

		public IEnumerable<FirefoxTag> Fetch(int intLinkID)
		{
			using (var scopeInstance = _scopeConnection.EnterUpdate())
			{
				dynamic parameter = new ExpandoObject();
				parameter.linkID = intLinkID;
				return DTOMacro.FetchAll<FirefoxTag>(scopeInstance, _strTagQuery, parameter);
			}
		}

		/// <summary>
		/// tagChild is a tag folder under Tags, and tag is an entry inside it. linkTag is any
		/// bookmark sharing that entry's fk, so every bookmark for the same place gets the tag.
		/// </summary>
		private const String _strTagQuery = @"
SELECT
	linkTag.id      as LinkID,
	tagChild.Title  as Value
FROM
	moz_bookmarks tagChild
		JOIN moz_bookmarks tag ON tag.parent = tagChild.id
		JOIN moz_bookmarks linkTag ON tag.fk = linkTag.fk
		JOIN moz_bookmarks tagsRoot ON tagChild.parent = tagsRoot.id AND tagsRoot.title = 'Tags' COLLATE NOCASE
WHERE
	linkTag.id = @linkID";
	}
}
