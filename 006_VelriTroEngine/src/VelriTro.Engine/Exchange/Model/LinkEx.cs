/*
 * One link in exchange form: a page URL, a cleaned name, and optional lists of folders, tags and
 * metadata, written to and read from a binary stream in a fixed field order. The optional parts
 * stay null until first read through their properties, and the Has* checks test the fields so they
 * create nothing.
 */
using System;
using System.IO;

using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;
using VelriTro.Engine.Helper;
using VelriTro.Storage.Contract.Structure;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;

namespace VelriTro.Engine.Exchange.Model
{
	[Serializable]
	public class LinkEx : INamedItem
	{
		readonly string _strPageURL;
		string _strName;

		LinkExLocations _lstFolders;
		LinkExLocations _lstTags;
		LinkExMeta _linkMeta;
		LinkURL _linkUrl;

		public LinkEx(string strPageUrl)
		{
			_strPageURL = strPageUrl;
			Name = string.Empty;
		}

		public LinkEx(string strPageUrl, string strName)
		{
			_strPageURL = strPageUrl;
			Name = strName;
		}

		public LinkEx(Link linkCopy)
		{
			_strPageURL = linkCopy.PageURL;
			Name = linkCopy.Name;
		}

		/// <summary>
		/// Empty lists in the source stay null in the copy, and folders are dropped unless
		/// bIncludeFolders is set. The cached LinkUrl is not copied.
		/// </summary>
		public LinkEx(LinkEx linkCopy, bool bIncludeFolders)
		{
			_strPageURL = linkCopy._strPageURL;
			_strName = linkCopy._strName;

			_lstFolders = (!bIncludeFolders || linkCopy.Folders.Count == 0) ? null :
				new LinkExLocations(linkCopy._lstFolders);
			_lstTags = linkCopy.Tags.Count == 0 ? null :
				new LinkExLocations(linkCopy._lstTags);
			_linkMeta = linkCopy.MetaData.Count == 0 ? null :
				new LinkExMeta(linkCopy._linkMeta);
		}

		/// <summary>
		/// Reads fields in the order WriteBinary writes them: URL, name, folders, tags, metadata.
		/// Changing either side requires changing the other.
		/// </summary>
		public LinkEx(BinaryReader binaryReader)
		{
			_strPageURL = binaryReader.ReadString();
			_strName = binaryReader.ReadString();
			_lstFolders = new LinkExLocations(binaryReader);
			_lstTags = new LinkExLocations(binaryReader);
			_linkMeta = new LinkExMeta(binaryReader);
		}

		/// <summary>
		/// Writes through the properties, so an absent list is created and written as empty.
		/// </summary>
		public void WriteBinary(BinaryWriter binaryWriter)
		{
			binaryWriter.Write(_strPageURL);
			binaryWriter.Write(_strName);

			Folders.WriteBinary(binaryWriter);
			Tags.WriteBinary(binaryWriter);
			MetaData.WriteBinary(binaryWriter);
		}

		public string PageURL
		{
			get
			{
				return _strPageURL;
			}
		}

		public string Name
		{
			get
			{
				return _strName;
			}
			// Assignments through this property pass through LinkExHelper.CleanName; the copy and
			// binary constructors set the field directly and skip it.
			set
			{
				_strName = LinkExHelper.CleanName(value);
			}
		}

		/// <summary>
		/// Built from the page URL on first access and cached; it is not part of the binary form.
		/// </summary>
		public LinkURL LinkUrl
		{
			get
			{
				return _linkUrl ?? (_linkUrl = new LinkURL(_strPageURL));
			}
		}

		public LinkExLocations Folders
		{
			get
			{
				return _lstFolders ?? (_lstFolders = new LinkExLocations());
			}
		}

		public LinkExLocations Tags
		{
			get
			{
				return _lstTags ?? (_lstTags = new LinkExLocations());
			}
		}

		public LinkExMeta MetaData
		{
			get
			{
				return _linkMeta ?? (_linkMeta = new LinkExMeta());
			}
		}

		public bool HasName
		{
			get
			{
				return !string.IsNullOrWhiteSpace(_strName);
			}
		}

		public bool HasFolders
		{
			get
			{
				return _lstFolders != null && _lstFolders.Count > 0;
			}
		}

		public bool HasTags
		{
			get
			{
				return _lstTags != null && _lstTags.Count > 0;
			}
		}

		public bool HasMeta
		{
			get
			{
				return _linkMeta != null && _linkMeta.Count > 0;
			}
		}
	}
}
