using System;

namespace VelriTro.Storage.FireFox.Contract.Model
{
	/// <summary>
	/// A bookmark folder of places.sqlite.
	/// </summary>
	public class FirefoxFolder
	{
		public Int32 ID { get; set; }

		public Int32 ParentID { get; set; }

		public String Title { get; set; }
	}
}
