using System.Collections.Generic;
using VelriTro.Engine.Document.FileCache;

namespace VelriTro.WPFGUI.WindowView.FileRecover.Params
{
	/// <summary>
	/// Defines the parameters for recovering existing <see cref="LocalFileHandle"/> files
	/// </summary>
	public class FileRecoverParams
	{
		public List<LocalFileHandle> ExistingHandles { get; set; }

		/// <summary>
		/// Rebuilt from the checked files with a good cache whenever a check changes.
		/// </summary>
		public List<LocalFileHandle> SelectedHandles { get; set; }
	}
}
