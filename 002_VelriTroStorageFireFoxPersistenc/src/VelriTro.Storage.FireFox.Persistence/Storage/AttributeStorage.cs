/*
 * Reads the bookmark properties of one Firefox item from the annotation tables and returns
 * FirefoxAttribute rows through the shared scope connection.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using VelriTro.Storage.FireFox.Contract.Model;

namespace VelriTro.Storage.FireFox.Persistence.Storage
{
	public class AttributeStorage
	{
		private readonly IScopeConnection _scopeConnection;

		internal AttributeStorage(IScopeConnection scopeConnection)
		{
			_scopeConnection = scopeConnection;
		}

		public IEnumerable<FirefoxAttribute> Fetch(int intLinkID)
		{
			using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
			{
				// The ExpandoObject member name matches the @linkID placeholder in the query.
				dynamic parameter = new ExpandoObject();
				parameter.linkID = intLinkID;
				return DTOMacro.FetchAll<FirefoxAttribute>(scopeInstance, _strAttributeQuery, parameter);
			}
		}

		/// <summary>
		/// Keeps only annotations whose name starts with bookmarkProperties/ and strips that
		/// prefix, so bookmarkProperties/description comes back as description. The filter on the
		/// name also drops rows with no matching attribute.
		/// </summary>
		private const String _strAttributeQuery = @"
SELECT
	moz_items_annos.item_id											as LinkID,
	replace(moz_anno_attributes.name, 'bookmarkProperties/', '')	as Name,
	moz_items_annos.content											as Value
FROM moz_items_annos
	LEFT JOIN moz_anno_attributes on moz_anno_attributes.id = moz_items_annos.anno_attribute_id
WHERE
	moz_anno_attributes.name LIKE 'bookmarkProperties/%' AND
	moz_items_annos.item_id = @linkID";
	}
}
