/*
 * Copies link data between the exchange form (LinkEx, with MetaData keyed by MetaID) and the edit
 * form (LinkEdit, with Page and Site parts), and builds exchange objects from notes and content.
 * UpdateLink writes exchange values into a LinkEdit. ImportLink goes the other way and writes only
 * values that are present, so empty names, ratings that are null or not above zero, and null dates
 * add no keys. The ToLinkExchange overloads create a new LinkEx from FullPath, then either run
 * ImportLink or store a single note or content value. The sequence forms yield their results
 * lazily.
 */
using System;
using System.Collections.Generic;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;

// ReSharper disable ConvertIfStatementToSwitchStatement
// ReSharper disable LoopCanBeConvertedToQuery

namespace VelriTro.Engine.Mapper
{
	/// <summary>
	/// Mapper for LinkEx
	/// </summary>
	public static class LinkExMapper
	{
		/// <summary>
		/// Only the MetaID keys present in the source are applied, and keys the switch does not
		/// list are ignored. Target fields without a matching key keep their current values.
		/// </summary>
		public static void UpdateLink(this LinkEx linkExSource, LinkEdit linkEditTarget)
		{
			if(String.IsNullOrEmpty(linkExSource.Name) == false)
				linkEditTarget.Page.Name = linkExSource.Name;

			if(linkExSource.MetaData.Count > 0)
			{
				LinkExMeta linkMeta = linkExSource.MetaData;
				foreach(MetaID metaID in linkMeta)
				{
					switch(metaID)
					{
						case MetaID.SiteDescription:
							// The second GetValue argument matches the target field's type: an
							// empty string for text, 0 for ratings and a null DateTime? for dates.
							linkEditTarget.Site.Description = linkMeta.GetValue(metaID, string.Empty);
							break;

						case MetaID.SiteRating:
							linkEditTarget.Site.Rating = linkMeta.GetValue(metaID, 0);
							break;

						case MetaID.PageDescription:
							linkEditTarget.Page.Description = linkMeta.GetValue(metaID, string.Empty);
							break;

						case MetaID.PageRating:
							linkEditTarget.Page.Rating = linkMeta.GetValue(metaID, 0);
							break;

						case MetaID.PageExpires:
							linkEditTarget.Page.DateExpires = linkMeta.GetValue(metaID, default(DateTime?));
							break;

						case MetaID.PageLastClick:
							linkEditTarget.Page.DateLastClick = linkMeta.GetValue(metaID, default(DateTime?));
							break;
					}
				}
			}
		}

		public static void ImportLink(this LinkEx linkExTarget, LinkEdit linkEditSource)
		{
			// Override of name
			if(String.IsNullOrEmpty(linkEditSource.Page.Name) == false)
				linkExTarget.Name = linkEditSource.Page.Name;

			// Site Data
			if(String.IsNullOrEmpty(linkEditSource.Site.Description) == false)
				linkExTarget.MetaData.SetValue(MetaID.SiteDescription, linkEditSource.Site.Description);

			// A null rating, or one of zero or less, counts as unset and is not exported.
			// UpdateLink then leaves that field alone, because the key is absent.
			if(linkEditSource.Site.Rating != null && linkEditSource.Site.Rating > 0)
				linkExTarget.MetaData.SetValue(MetaID.SiteRating, linkEditSource.Site.Rating);

			// Page Data
			if(String.IsNullOrEmpty(linkEditSource.Page.Description) == false)
				linkExTarget.MetaData.SetValue(MetaID.PageDescription, linkEditSource.Page.Description);

			if(linkEditSource.Page.Rating != null && linkEditSource.Page.Rating > 0)
				linkExTarget.MetaData.SetValue(MetaID.PageRating, linkEditSource.Page.Rating);

			// Dates are exported whenever they are non-null, with no further range check.
			if(linkEditSource.Page.DateExpires != null)
				linkExTarget.MetaData.SetValue(MetaID.PageExpires, linkEditSource.Page.DateExpires);

			if(linkEditSource.Page.DateLastClick != null)
				linkExTarget.MetaData.SetValue(MetaID.PageLastClick, linkEditSource.Page.DateLastClick);
		}

		public static LinkEx ToLinkExchange(this LinkEdit linkEdit)
		{
			// No name is passed here, so ImportLink sets the name only when Page.Name is
			// non-empty.
			LinkEx linkEx = new LinkEx(linkEdit.FullPath);
			linkEx.ImportLink(linkEdit);

			return linkEx;
		}

		// Note
		public static LinkEx ToLinkExchange(this LinkNote linkNote)
		{
			// The note is stored without any presence check, unlike the checks ImportLink makes.
			LinkEx linkEx = new LinkEx(linkNote.FullPath, linkNote.Name);
			linkEx.MetaData.SetValue(MetaID.PageNote, linkNote.Note);

			return linkEx;
		}

		public static IEnumerable<LinkEx> ToLinkExchange(this IEnumerable<LinkNote> enumLinkNotes)
		{
			// Conversion happens during enumeration, so enumerating twice builds new LinkEx
			// objects each time.
			foreach(LinkNote linkNote in enumLinkNotes)
				yield return linkNote.ToLinkExchange();
		}

		// Content
		public static LinkEx ToLinkExchange(this LinkContent linkContent)
		{
			LinkEx linkEx = new LinkEx(linkContent.FullPath, linkContent.Name);
			linkEx.MetaData.SetValue(MetaID.PageContent, linkContent.ContentHTML);

			return linkEx;
		}

		public static IEnumerable<LinkEx> ToLinkExchange(this IEnumerable<LinkContent> enumLinkContent)
		{
			// Lazy like the note overload: each content item is converted only when it is reached.
			foreach(LinkContent linkContent in enumLinkContent)
				yield return linkContent.ToLinkExchange();
		}
	}
}
