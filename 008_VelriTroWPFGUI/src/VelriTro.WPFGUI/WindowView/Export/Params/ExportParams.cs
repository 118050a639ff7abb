/*
 * Collects the choices for one export of links and hands them to the document's asynchronous
 * export in a single call. The constructor fixes the document, the link container and a Location
 * built from the given path. Callers then set the source, paths, format, selected links and
 * include flags before calling StartExportUpdate, which reads every field at that moment. Four
 * include flags travel inside an ExportOptions object, while the folder-tree flag is passed as its
 * own argument.
 */
using WelmeLio.Core.Architecture.Interface;

using System;
using System.Collections.Generic;

using VelriTro.Engine.Actions.Exchange.Export;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.WPFGUI.WindowView.Export.Params {
	public class ExportParams {
		private readonly VelriTroDocument _linkerDocument;
		private readonly Interfaces.ILinkContainer _linkSelector;
		private readonly Location _locationEdit;

		/// <summary>
		/// By default the export reads from the link collection and writes the Chrome format, and
		/// both paths start empty rather than null.
		/// </summary>
		private ExportSource _exportSource = ExportSource.LinkerCollection;
		private string _strSourcePath = String.Empty;
		private string _strTargetPath = String.Empty;
		private ExportFormat _exportFormat = ExportFormat.ExportChrome;

		/// <summary>
		/// Stays null until SelectedLinks is set, and is passed to StartExport as it stands.
		/// </summary>
		private List<LinkURL> _listSelected;

		private bool _bIncludeFolderTree = true;
		private bool _bIncludeFolders = true;
		private bool _bIncludeTags = true;
		private bool _bIncludeNotes = true;
		/// <summary>
		/// Secret notes are the only content left out by default, since every other include flag
		/// starts true.
		/// </summary>
		private bool _bIncludeNotesSecret;

		public ExportParams(VelriTroDocument linkerDocument, Interfaces.ILinkContainer linkSelector, string strLocation) {
			_linkerDocument = linkerDocument;
			_linkSelector = linkSelector;
			// The location is resolved against the document's storage with bCreate set to false.
			_locationEdit = new Location(_linkerDocument.VelriTroStorage, strLocation, bCreate: false);
		}

		public VelriTroDocument Document { get { return _linkerDocument; } }

		public Interfaces.ILinkContainer Selection { get { return _linkSelector; } }

		public Location Location { get { return _locationEdit; } }

		public List<LinkURL> SelectedLinks {
			get { return _listSelected; }
			set { _listSelected = value; }
		}

		public ExportSource ExportSource {
			get { return _exportSource; }
			set { _exportSource = value; }
		}

		public string SourcePath {
			get { return _strSourcePath; }
			set { _strSourcePath = value; }
		}

		public string TargetPath {
			get { return _strTargetPath; }
			set { _strTargetPath = value; }
		}

		public ExportFormat ExportFormat {
			get { return _exportFormat; }
			set { _exportFormat = value; }
		}


		public bool IncludeFolderTree {
			get { return _bIncludeFolderTree; }
			set { _bIncludeFolderTree = value; }
		}

		public bool IncludeFolders {
			get { return _bIncludeFolders; }
			set { _bIncludeFolders = value; }
		}

		public bool IncludeTags {
			get { return _bIncludeTags; }
			set { _bIncludeTags = value; }
		}

		public bool IncludeNotes {
			get { return _bIncludeNotes; }
			set { _bIncludeNotes = value; }
		}

		public bool IncludeNotesSecret {
			get { return _bIncludeNotesSecret; }
			set { _bIncludeNotesSecret = value; }
		}

		/// <summary>
		/// Builds a fresh ExportOptions at call time, so later changes to the flag properties leave
		/// a started export unchanged. actComplete and the returned tracker pass straight through
		/// StartExport.
		/// </summary>
		public ITracker StartExportUpdate(Action<ITracker<ExportResult>> actComplete) {
			ExportOptions options = new ExportOptions {
				IncludeFolders = _bIncludeFolders,
				IncludeTags = _bIncludeTags,
				IncludeNotes = _bIncludeNotes,
				IncludeNotesSecret = _bIncludeNotesSecret
			};

			return _linkerDocument.AsyncUpdate.StartExport(_listSelected, _exportSource, _strSourcePath, _strTargetPath, _exportFormat, _bIncludeFolderTree, options, actComplete);
		}
	}
}
