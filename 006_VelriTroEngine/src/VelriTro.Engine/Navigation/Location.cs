/*
 * Resolves a location string into the storage objects it names: folders through a tree navigator,
 * tags, an open-type group or a special folder. The constructor parses at once with
 * LocationParser. When bCreate is set, folders and tags that are missing are created in storage
 * along the way. Content ranks what was found, and CreateUpdateStorage uses that ranking to
 * request a matching link view updater from storage. The sets and the navigator are created only
 * when first needed, so Tags and Folders stay null until something is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Data.Model.Structure.Extras;
using VelriTro.Engine.Shared;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Navigation
{
	public class Location
	{
		private readonly IVelriTroStorage _linkerStorage;
		/// <summary>
		/// When true, parsing creates missing folders and tags instead of skipping them.
		/// </summary>
		private readonly bool _bCreate;

		// Target Tags
		private HashSet<Tag> _setTags;

		// Target Folders
		private HashSet<Folder> _setFolders;

		// Open Group
		private OpenType? _openType;

		// Special Folder Group
		private string _specialFolderID;

		// Target single folder
		private TreeNavigator<Guid, Folder> _treeNavigator;

		public Location(IVelriTroStorage linkerStorage, String strLocation, Boolean bCreate)
		{
			_linkerStorage = linkerStorage;
			_bCreate = bCreate;
			ParseLocation(strLocation);
		}

		public HashSet<VelriTro.Storage.Contract.Model.Storage.Tag> Tags => _setTags;

		public HashSet<Folder>? Folders => _setFolders;

		public TreeNavigator<Guid, Folder>? FolderNavigator => _treeNavigator;

		/// <summary>
		/// With several folder paths, the navigator rests at the last path moved to, so this path
		/// and FolderNavigator reflect only that folder.
		/// </summary>
		public String? FolderPath => _treeNavigator?.MakePath();

		public OpenType? Open => _openType;

		public ViewType Content
		{
			get
			{
				// Order matters here. Folders plus tags give Group before a single folder is
				// considered. Tags plus an open type give Tags, because Open is checked later.
				// Group tests the folder set, while Folder tests only the navigator's position.
				if(HaveFolders() && HaveTags()) return ViewType.Group;
				if(HaveFolder()) return ViewType.Folder;
				if(HaveTags()) return ViewType.Tags;
				if(HaveOpen()) return ViewType.Open;
				if(HaveConstruct()) return ViewType.Construct;
				return ViewType.Unknown;
			}
		}

		public Boolean HaveTags()
		{
			return _setTags != null && _setTags.Count > 0;
		}

		public Boolean HaveFolders()
		{
			return _setFolders != null && _setFolders.Count > 0;
		}

		public Boolean HaveFolder()
		{
			return _treeNavigator?.Location != null;
		}

		public Boolean HaveOpen()
		{
			return _openType != null;
		}

		public Boolean HaveConstruct()
		{
			// Only the special folder ID "CON" is recognised, and any other ID leads to Unknown.
			return String.IsNullOrEmpty(_specialFolderID) == false && _specialFolderID == "CON";
		}

		public ILinkViewUpdate CreateUpdateStorage()
		{
			switch(Content)
			{
				case ViewType.Folder:
					// This is the navigator's current folder, which is the last folder path
					// parsed.
					return _linkerStorage.CreateLinkViewUpdateFolder(_treeNavigator.Location);
				case ViewType.Tags:
					return _linkerStorage.CreateLinkViewUpdateTags(_setTags);
				case ViewType.Group:
					throw new NotSupportedException($"View {Content} cannot be updated");
				case ViewType.Open:
					// The cast cannot fail here, because Content returns Open only when _openType
					// is non-null.
					return _linkerStorage.CreateLinkViewUpdateOpen((OpenType) _openType);
				case ViewType.Construct:
					return _linkerStorage.CreateLinkViewUpdateConstruct();
				default:
					// Unknown yields null, so callers must check the result.
					return null;
			}
		}

		private void ParseLocation(String strLocation)
		{
			LocationParser parser = new LocationParser(strLocation);

			// None
			if(parser.Content == ViewType.Unknown)
			{
				// An unrecognised location falls back to the empty path. Whatever location MoveTo
				// leaves is added as the only folder.
				CheckNavigator();
				_treeNavigator.MoveTo(string.Empty, _bCreate);
				CheckFolders();
				_setFolders.Add(_treeNavigator.Location);
				return;
			}

			// Folder
			if(parser.HaveFolders())
			{
				CheckNavigator();

				foreach(String strFolderPath in parser.FolderPaths)
				{
					_treeNavigator.MoveTo(strFolderPath, _bCreate);

					// A path that was neither found nor created leaves no location and adds
					// nothing.
					if(_treeNavigator.Location != null)
					{
						CheckFolders();
						_setFolders.Add(_treeNavigator.Location);
					}
				}
			}

			// Tags
			if(parser.HaveTags())
			{
				foreach(String strTagName in parser.Tags)
				{
					// A missing tag is created with a random display colour and stored only when
					// _bCreate is set. Otherwise the name is dropped without error.
					Tag tag = _linkerStorage.TagStorage.FindItem(strTagName);
					if(tag == null && _bCreate)
					{
						tag = VelriTro.Storage.Contract.Model.Storage.Tag.Create(strTagName, DisplayColorCollection.Instance.GetRandomColor());
						_linkerStorage.TagStorage.AddItem(tag);
					}

					if(tag != null)
					{
						CheckTags();
						_setTags.Add(tag);
					}
				}
			}

			// Open Group
			if(parser.HaveOpenTypes())
			{
				// Only the first open type is kept, even if the parser found several.
				_openType = parser.OpenTypes.FirstOrDefault();
			}

			// Special Group
			if(parser.HaveSpecialFolder())
			{
				_specialFolderID = parser.SpecialFolder;
			}
		}

		private void CheckTags()
		{
			if(_setTags == null) _setTags = new HashSet<Tag>();
		}

		private void CheckFolders()
		{
			if(_setFolders == null) _setFolders = new HashSet<Folder>();
		}

		private void CheckNavigator()
		{
			// The navigator works over FolderStorage, rooted at a new home folder. It uses
			// CreateFolder to build missing folders and CleanFolderPath to normalise paths.
			if(_treeNavigator == null)
				_treeNavigator = new TreeNavigator<Guid, Folder>(_linkerStorage.FolderStorage, Folder.CreateHome(), CreateFolder, VelriTro.Storage.Contract.Common.FolderHelper.CleanFolderPath);
		}

		private Folder CreateFolder(TreeNavigator<Guid, Folder> treeNavigator, String strName)
		{
			// The new folder's parent is the navigator's current location, and its depth is the
			// navigator's current depth.
			Folder folder = Folder.Create(treeNavigator.Location.ID, strName);
			folder.Depth = treeNavigator.Depth;

			return folder;
		}
	}
}
