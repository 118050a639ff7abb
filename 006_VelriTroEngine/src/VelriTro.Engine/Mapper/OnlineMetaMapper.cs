/*
 * Turns the result of an online page check (PageInfo) into image candidates and metadata rows for
 * a link. FetchImageInfo lazily yields up to two images. One is a page preview from the "Image"
 * meta value. The other is a site icon from the "Icon" link value, or else the site's
 * /favicon.ico. Embedded images are decoded at once and marked successful, while URLs are returned
 * unchecked for a later fetch. BestImage picks one candidate by image type. ToOnlineMeta and
 * ToFeedMeta flatten feed links, page and link metadata, or an RSS feed item into OnlineMeta rows,
 * each stamped with local creation time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using WelmeLio.Core.WEB.RSS.Model;
using SkiaSharp;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Mapper
{
	public static class OnlineMetaMapper
	{
		public static IEnumerable<OnlineImage> FetchImageInfo(this LinkEdit linkEdit, PageInfo pageInfo)
		{
			// Because this is an iterator, these checks run on the first MoveNext, not at the
			// call. A null linkEdit yields nothing, but a null pageInfo throws when HeadDetected
			// is read.
			if(linkEdit == null) yield break;
			if(pageInfo.HeadDetected == false) yield break;

			String strImage;
			Size sizeImage;

			if(pageInfo.PageStatus == OnlineState.Success)
			{
				strImage = pageInfo.MetaData.GetValue("Image", null);
				if(String.IsNullOrWhiteSpace(strImage) == false)
				{
					if(AsyncExchangeRead.IsEmbeddedImage(strImage))
					{
						// An embedded image has no URL of its own, so the page path plus "#Page"
						// becomes its key. The data is re-encoded as JPEG with 64 passed to
						// ProcessEmbeddedImage.
						yield return new OnlineImage(linkEdit.FullPath + "#Page")
						{
							ImageType = OnlineImageType.Preview,
							ImageStatus = ImageOnlineState.Successful,

							Image = AsyncExchangeRead.ProcessEmbeddedImage(strImage, SKEncodedImageFormat.Jpeg, 64, out sizeImage)
						};
					}
					else
					{
						yield return new OnlineImage(strImage)
						{
							ImageType = OnlineImageType.Preview,
							ImageStatus = ImageOnlineState.Unchecked
						};
					}
				}
			}

			if(pageInfo.SiteStatus == OnlineState.Success)
			{
				strImage = pageInfo.LinkData.GetValue("Icon", null);
				// When no icon is listed, the code falls back to the site URL with "/favicon.ico"
				// appended, so a site URL of host root gives host root plus "/favicon.ico".
				if(string.IsNullOrWhiteSpace(strImage)) 
					strImage = linkEdit.SiteOnline.URL + "/favicon.ico";

				if(String.IsNullOrWhiteSpace(strImage) == false)
				{
					if(AsyncExchangeRead.IsEmbeddedImage(strImage))
					{
						// This case mirrors the preview: the key is the site path plus "#Icon",
						// and the data is re-encoded as PNG with 32 passed.
						yield return new OnlineImage(linkEdit.Site.Path + "#Icon")
						{
							ImageType = OnlineImageType.Icon,
							ImageStatus = ImageOnlineState.Successful,

							Image = AsyncExchangeRead.ProcessEmbeddedImage(strImage, SKEncodedImageFormat.Png, 32, out sizeImage)
						};
					}
					else
					{
						yield return new OnlineImage(strImage)
						{
							ImageType = OnlineImageType.Icon,
							ImageStatus = ImageOnlineState.Unchecked
						};
					}
				}
			}
		}

		public static OnlineImage? BestImage(this IEnumerable<OnlineImage>? onlineImages)
		{
			// The candidate with the highest ImageType value wins. Ties keep yield order, because
			// OrderByDescending is stable. A null or empty input gives null.
			return onlineImages?.OrderByDescending(img => img.ImageType).FirstOrDefault();
		}

		public static List<OnlineMeta> ToOnlineMeta(ILinkID linkId, PageInfo pageInfo)
		{
			List<OnlineMeta> listMeta = new List<OnlineMeta>();

			// RSS 
			OnlineMeta onlineMeta;
			// Item numbers the feed links 0, 1, 2, and so on, so several "Rss" rows can share one
			// MetaID. Page and link rows all use Item 0.
			int nIndex = 0;

			foreach(WelmeLio.Core.WEB.Markup.HTML.Extraction.Model.Link linkFeed in pageInfo.FeedLinks)
			{
				onlineMeta = new OnlineMeta(linkId)
				{
					MetaID = "Rss",
					Item = nIndex,
					Type = OnlineMetaType.Reference,
					Value = linkFeed.FullURL,
					DateCreated = DateTime.Now
				};
				listMeta.Add(onlineMeta);

				nIndex++;
			}

			// Page Meta Data
			foreach(var pairKeyValue in pageInfo.MetaData)
			{
				// Page keys "Image", "Url" and "Identifier-Url" become Reference rows, and every
				// other key becomes a Tag row (see GetFactType).
				onlineMeta = new OnlineMeta(linkId)
				{
					MetaID = pairKeyValue.Key,
					Item = 0,
					Type = GetFactType(pairKeyValue.Key),
					Value = pairKeyValue.Value,
					DateCreated = DateTime.Now
				};
				listMeta.Add(onlineMeta);
			}

			// Link Meta Data
			foreach(var pairKeyValue in pageInfo.LinkData)
			{
				// Embedded image data is not copied into the row; its value is the literal
				// "Embedded" and its type is LinkData.
				if(AsyncExchangeRead.IsEmbeddedImage(pairKeyValue.Value))
				{
					onlineMeta = new OnlineMeta(linkId)
					{
						MetaID = pairKeyValue.Key,
						Item = 0,
						Type = OnlineMetaType.LinkData,
						Value = "Embedded",
						DateCreated = DateTime.Now
					};
				}
				else
				{
					// GetLinkType returns Reference for every key, so each non-embedded link value
					// is stored as a reference.
					onlineMeta = new OnlineMeta(linkId)
					{
						MetaID = pairKeyValue.Key,
						Item = 0,
						Type = GetLinkType(pairKeyValue.Key),
						Value = pairKeyValue.Value,
						DateCreated = DateTime.Now
					};
				}

				listMeta.Add(onlineMeta);
			}

			return listMeta;
		}

		public static List<OnlineMeta> ToFeedMeta(ILinkID linkId, FeedItem? feedItem)
		{
			List<OnlineMeta> listMeta = new List<OnlineMeta>();

			// A null feed item gives an empty list.
			if(feedItem != null)
			{
				// AddMeta drops null or empty values, so a missing author or publishing date
				// produces no row.
				AddMeta(linkId, listMeta, "Author", feedItem.Author);

				AddMeta(linkId, listMeta, "Published-Time", feedItem.PublishingDateString);

				// "Type" is always added with the value "article" whenever a feed item exists.
				AddMeta(linkId, listMeta, "Type", "article");

				if(feedItem.Categories != null)
				{
					// Categories are joined with commas, so ["a","b"] gives "a,b". An empty
					// collection joins to "", which AddMeta then drops.
					AddMeta(linkId, listMeta, "Tags", String.Join(",", feedItem.Categories));
				}
			}

			return listMeta;
		}

		private static OnlineMetaType GetFactType(string knownTag)
		{
			switch(knownTag)
			{
				case "Image":
				case "Url":
				case "Identifier-Url":
					return OnlineMetaType.Reference;
			}

			return OnlineMetaType.Tag;
		}

		/// <summary>
		/// The tag is not consulted, and every link data key maps to Reference.
		/// </summary>
		private static OnlineMetaType GetLinkType(string knownTag)
		{
			return OnlineMetaType.Reference;
		}

		/// <summary>
		/// Every row built here is a Tag with Item 0, and null or empty values add nothing.
		/// </summary>
		private static void AddMeta(ILinkID linkId, List<OnlineMeta> listMeta, string metaID, string? metaValue)
		{
			if(string.IsNullOrEmpty(metaValue)) return;

			OnlineMeta onlineMeta = new OnlineMeta(linkId)
			{
				MetaID = metaID,
				Item = 0,
				Type = OnlineMetaType.Tag,
				Value = metaValue,
				DateCreated = DateTime.Now
			};

			listMeta.Add(onlineMeta);
		}
	}
}
