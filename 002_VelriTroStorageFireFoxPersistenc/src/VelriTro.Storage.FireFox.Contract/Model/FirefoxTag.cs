using System;

namespace VelriTro.Storage.FireFox.Contract.Model
{
	/// <summary>
	/// A tag of a bookmark: the title of a folder under the tags root.
	/// </summary>
	public class FirefoxTag
	{
		public Int32 LinkID { get; set; }

		public String Value { get; set; }
	}
}
