/*
 * Keeps a stack of folder names during a recursive walk and exposes them joined by the platform
 * directory separator. The joined path is cached until the next EnterFolder or ExitFolder call.
 */
namespace VelriTro.Engine.Exchange.Common
{
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	public class PathTracker
	{
		private readonly List<string> _listFolders = new List<string>();
		private string _strFolderCurrent;

		public bool HavePath => _listFolders.Count > 0;
		public int Depth => _listFolders.Count;
		/// <summary>
		/// Built lazily: entering "Inbox" then "Work" gives "Inbox\Work" on Windows, and an empty
		/// stack gives an empty string.
		/// </summary>
		public string CurrentPath => _strFolderCurrent ?? (_strFolderCurrent = CompilePath());

		public void EnterFolder(string folderExport)
		{
			_listFolders.Add(folderExport);

			_strFolderCurrent = null;
		}

		public void ExitFolder()
		{
			// Calls must pair with EnterFolder; on an empty stack RemoveAt(-1) throws
			// ArgumentOutOfRangeException.
			_listFolders.RemoveAt(_listFolders.Count - 1);

			_strFolderCurrent = null;
		}

		private string CompilePath()
		{
			if (_listFolders.Count == 0)
			{
				return string.Empty;
			}

			StringBuilder stringBuilder = new StringBuilder();

			for (int i = 0; i < _listFolders.Count; i++)
			{
				if (i > 0)
				{
					stringBuilder.Append(Path.DirectorySeparatorChar);
				}
				stringBuilder.Append(_listFolders[i]);
			}

			return stringBuilder.ToString();
		}
	}
}
