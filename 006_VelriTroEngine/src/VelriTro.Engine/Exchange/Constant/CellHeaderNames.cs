/*
 * Holds the header texts for tabular link exchange, with display forms such as "Last Click" and
 * "Secret Notes". HeaderList yields all twelve of them.
 */
namespace VelriTro.Engine.Exchange.Constant
{
	using System.Collections.Generic;

	public static class CellHeaderNames
	{
		public const string URL = "URL";
		public const string Name = "Name";
		public const string Description = "Description";
		public const string Rating = "Rating";
		public const string Expires = "Expires";
		public const string LastClick = "Last Click";
		public const string Tags = "Tags";
		public const string Folders = "Folders";
		public const string SiteDescription = "Site Description";
		public const string SiteRating = "Site Rating";
		public const string Notes = "Notes";
		public const string SecretNotes = "Secret Notes";

		/// <summary>
		/// A lazy iterator that yields the headers in a fixed order, URL first and Secret Notes
		/// last, so callers that write columns from it get the same order every time.
		/// </summary>
		public static IEnumerable<string> HeaderList()
		{
			yield return URL;
			yield return Name;
			yield return Description;
			yield return Rating;
			yield return Expires;
			yield return LastClick;
			yield return Tags;
			yield return Folders;
			yield return SiteDescription;
			yield return SiteRating;
			yield return Notes;
			yield return SecretNotes;
		}
	}
}
