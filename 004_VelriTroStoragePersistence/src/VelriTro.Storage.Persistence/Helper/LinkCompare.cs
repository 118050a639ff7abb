/*
 * Decides whether a stored table row differs from an incoming link-edit object by checking the
 * compared fields in turn and returning true at the first mismatch. Strings compare with null and
 * empty counted as equal, so a row holding null and an input holding an empty string need no
 * update.
 */
using VelriTro.Storage.Contract.Model.Storage.LinkEditParts;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Helper
{
	public static class LinkCompare
	{
		public static bool NeedsUpdate(SiteLE site, SiteEntity siteDto)
		{
			if (!StringEqualsNull(siteDto.Path, site.Path))
				return true;

			if (!StringEqualsNull(siteDto.Description, site.Description))
				return true;

			// Site rows are compared only on path, description and rating, and rating by plain
			// value.
			if (siteDto.Rating != site.Rating)
				return true;

			return false;
		}

		public static bool NeedsUpdate(PageLE page, PageEntity pageDto)
		{
			if (!StringEqualsNull(pageDto.Path, page.Path))
				return true;

			if (!StringEqualsNull(pageDto.Name, page.Name))
				return true;

			if (!StringEqualsNull(pageDto.Description, page.Description))
				return true;

			if (pageDto.Rating != page.Rating)
				return true;

			if (!StringEqualsNull(pageDto.BrowserID, page.BrowserID))
				return true;

			if (pageDto.OpenMode != page.OpenMode)
				return true;

			if (pageDto.DateExpires != page.DateExpires)
				return true;

			if (pageDto.DateLastClick != page.DateLastClick)
				return true;

			return false;
		}

		public static bool NeedsUpdate(SiteOnlineLE siteOnline, SiteOnlineEntity siteOnlineDto)
		{
			if (siteOnlineDto.OnlineStatus != siteOnline.OnlineStatus)
				return true;

			if (!StringEqualsNull(siteOnlineDto.URL, siteOnline.URL))
				return true;

			if (!StringEqualsNull(siteOnlineDto.Name, siteOnline.Name))
				return true;

			return false;
		}

		// note: with sqlite, string.Empty == null ALWAYS (we don't support any older legacy systems that might play this game)
		private static bool StringEqualsNull(string one, string two)
		{
			// Example: (null, "") and ("", null) return true here, while ("a", "A") falls through
			// to the ordinal == and returns false.
			if (string.IsNullOrEmpty(one) && string.IsNullOrEmpty(two))
				return true;

			return one == two;
		}
	}
}
