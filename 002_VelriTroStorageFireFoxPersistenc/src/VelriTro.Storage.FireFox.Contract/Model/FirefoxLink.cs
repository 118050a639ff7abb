using System;

namespace VelriTro.Storage.FireFox.Contract.Model
{
	/// <summary>
	/// A bookmark of places.sqlite (moz_bookmarks joined to moz_places); dates are PRTime (microseconds since 1970).
	/// </summary>
	public class FirefoxLink
	{
		public Int32 ID { get; set; }

		public Int32 ParentID { get; set; }

		public String Title { get; set; }

		public String URL { get; set; }

		public Int64? DateAdded { get; set; }

		public Int64? DateModified { get; set; }
	}
}
