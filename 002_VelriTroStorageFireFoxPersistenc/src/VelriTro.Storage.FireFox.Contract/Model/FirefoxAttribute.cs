using System;

namespace VelriTro.Storage.FireFox.Contract.Model
{
	/// <summary>
	/// A bookmark annotation (bookmarkProperties/...), such as its description.
	/// </summary>
	public class FirefoxAttribute
	{
		public Int32 LinkID { get; set; }

		public String Name { get; set; }

		public String Value { get; set; }
	}
}
