/*
 * Static helpers for the exchange feature. They check export and import paths before any work
 * starts, force an export file name to carry the extension of its format, and turn a storage path
 * into the internal source or target object that an export or import uses. Both resolve methods
 * work the same way: a Location is built over the storage and the path, and its Content view type
 * picks the concrete class, which receives the Folder, Tags or Open data from that Location.
 */
using System.IO;

using VelriTro.Engine.Navigation;
using VelriTro.Engine.Exchange.Export.Source;
using VelriTro.Engine.Exchange.Import.Target;
using VelriTro.Storage.Contract.Interface.Storage;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.IO.Common;

namespace VelriTro.Engine.Exchange
{
	public class ExchangeProcessor
	{
		/// <summary>
		/// Returns false for a null or empty path, or for a format whose integer value is below
		/// zero or above Content's. Otherwise the answer comes from
		/// FilePathCheck.IsValidSaveLocation.
		/// </summary>
		public static bool ExportPathIsValid(ExportFormat exportFormat, string strPath)
		{
			if(string.IsNullOrEmpty(strPath))
			{
				return false;
			}

			if((int)exportFormat < 0 || (int)exportFormat > (int)ExportFormat.Content)
			{
				return false;
			}

			return FilePathCheck.IsValidSaveLocation(strPath);
		}

		/// <summary>
		/// Returns Unknown unless the path exists as the kind the source expects: a valid URL for
		/// WebPage, an existing non-directory for File, an existing directory for Directory.
		/// Favorites yields Directory for any non-empty path without touching the file system, and
		/// other sources stay Unknown.
		/// </summary>
		public static PathType GetImportPathType(ImportSource importSource,
			string strPath)
		{
			PathType pathType = PathType.Unknown;

			if(string.IsNullOrEmpty(strPath))
			{
				return pathType;
			}

			switch(importSource)
			{
				case ImportSource.WebPage:
					if(URLHelper.IsValidURL(strPath))
					{
						pathType = PathType.WEBPage;
					}
					break;
				case ImportSource.File:
					if(File.Exists(strPath))
					{
						FileAttributes attributes = File.GetAttributes(strPath);

						if((attributes & FileAttributes.Directory) == 0)
						{
							pathType = PathType.File;
						}
					}
					break;
				case ImportSource.Directory:
					if(Directory.Exists(strPath))
					{
						FileAttributes attributes = File.GetAttributes(strPath);

						if((attributes & FileAttributes.Directory) != 0)
						{
							pathType = PathType.Directory;
						}
					}
					break;
				case ImportSource.Favorites:
					pathType = PathType.Directory;
					break;
			}

			return pathType;
		}

		/// <summary>
		/// Example: CSV with C:\out\links.txt gives C:\out\links.csv, and HTML and Content both use
		/// .htm. A format missing from the switch returns the path unchanged. Blank input, or a
		/// path the Path methods reject, returns an empty string.
		/// </summary>
		public static string CleanExportName(ExportFormat dataFormat, string strDestLocation)
		{
			if(string.IsNullOrWhiteSpace(strDestLocation))
			{
				return string.Empty;
			}

			string strExt = string.Empty;
			switch(dataFormat)
			{
				case ExportFormat.HTML:
				case ExportFormat.Content:
					strExt = ".htm";
					break;
				case ExportFormat.HTMLNetScape:
					strExt = ".html";
					break;
				case ExportFormat.XML:
					strExt = ".xml";
					break;
				case ExportFormat.VelriTro:
					strExt = ".lnkxch";
					break;
				case ExportFormat.CSV:
					strExt = ".csv";
					break;
			}

			if(!string.IsNullOrEmpty(strExt))
			{
				try
				{
					string strDir = Path.GetDirectoryName(strDestLocation);
					strDestLocation = strDir + Path.DirectorySeparatorChar +
						Path.GetFileNameWithoutExtension(strDestLocation) + strExt;
				}
				catch
				{
					strDestLocation = string.Empty;
				}
			}

			return strDestLocation;
		}

		/// <summary>
		/// A Group view raises NotSupportedException and a view type not in the switch gives null,
		/// so callers must handle both.
		/// </summary>
		internal static DataTarget ResolveDataTarget(IVelriTroStorage linkerStorage,
			string strPath)
		{
			Location exchangeLocation = new Location(linkerStorage, strPath, true);

			switch(exchangeLocation.Content)
			{
				case ViewType.Folder:
					return new DataTargetFolder(linkerStorage, exchangeLocation.FolderNavigator);
				case ViewType.Tags:
					return new DataTargetTags(linkerStorage, exchangeLocation.Tags);
				case ViewType.Group:
					throw new System.NotSupportedException(string.Format(
						"View {0} cannot be updated", exchangeLocation.Content));
				case ViewType.Open:
					return new DataTarget(linkerStorage);
				case ViewType.Construct:
					return new DataTargetConstruct(linkerStorage);
			}

			return null;
		}

		/// <summary>
		/// Works like ResolveDataTarget with false as the Location flag. Folder passes the Folders
		/// list rather than a navigator, and Open passes the Open value.
		/// </summary>
		internal static InternalSource ResolveDataSource(IVelriTroStorage linkerStorage,
			string strPath)
		{
			Location exchangeLocation = new Location(linkerStorage, strPath, false);

			switch(exchangeLocation.Content)
			{
				case ViewType.Folder:
					return new InternalSourceFolder(linkerStorage, exchangeLocation.Folders);
				case ViewType.Tags:
					return new InternalSourceTags(linkerStorage, exchangeLocation.Tags);
				case ViewType.Group:
					throw new System.NotSupportedException(string.Format(
						"View {0} cannot be a source", exchangeLocation.Content));
				case ViewType.Open:
					return new InternalSourceView(linkerStorage, exchangeLocation.Open.Value);
				case ViewType.Construct:
					return new InternalSourceConstruct(linkerStorage);
			}

			return null;
		}
	}
}
