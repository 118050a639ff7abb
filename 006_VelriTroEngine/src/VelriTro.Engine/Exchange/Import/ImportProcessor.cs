/*
 * Writes imported LinkEx records into storage. Each link is opened or created by URL, updated from
 * the import data, and then given notes, a log entry, folder placements in the destination target,
 * and tags. The constructor resolves the destination target and tag path once, so every link in a
 * batch lands in the same place. The batch overload walks the links under a monitor for progress
 * and cooperative cancel, and counts the links the per-link overload reports as stored. Secret
 * notes are decrypted, extended and re-encrypted only when the secret manager holds a key.
 */
namespace VelriTro.Engine.Exchange.Import
{
	using System.Collections.Generic;
	using Common;
	using WelmeLio.Core.Architecture.Interface;
	using VelriTro.Engine.Document;
	using VelriTro.Engine.Exchange.Model;
	using VelriTro.Engine.Mapper;
	using VelriTro.Engine.Navigation;
	using VelriTro.Storage.Contract.Constant;
	using VelriTro.Storage.Contract.Interface.Storage;
	using VelriTro.Storage.Contract.Interface.Storage.Relation;
	using VelriTro.Storage.Contract.Model.Storage;
	using VelriTro.Storage.Contract.Structure;

	public class ImportProcessor
	{
		private readonly IVelriTroStorage _linkerStorage;
		private readonly SecretManager _secretManager;
		private readonly string _strDestPath;
		private readonly string _strDestTags;
		private readonly Target.DataTarget _dataTarget;
		private readonly TagPath _tagPath;
		private readonly TagWriter _tagWriter;

		public ImportProcessor(IVelriTroStorage linkerStorage, SecretManager secretManager, string strDestPath, string strDestTags)
		{
			_linkerStorage = linkerStorage;
			_secretManager = secretManager;
			_strDestPath = strDestPath;
			_strDestTags = strDestTags;
			// May be null, in which case links are stored and tagged but not placed in any folder.
			_dataTarget = ExchangeProcessor.ResolveDataTarget(_linkerStorage, _strDestPath);
			_tagPath = new TagPath(_strDestTags);
			_tagWriter = new TagWriter(_linkerStorage);
		}

		public IVelriTroStorage VelriTroStorage => _linkerStorage;
		public string DestPath => _strDestPath;
		public string DestTags => _strDestTags;

		public static int UpdateDataStore(IMonitor monitor, IVelriTroStorage linkerStorage, SecretManager secretManager, IEnumerable<LinkEx> enumLinks, string strDestPath, string strDestTags, bool bUseSourcePath)
		{
			ImportProcessor importProcessor = new ImportProcessor(linkerStorage, secretManager, strDestPath, strDestTags);

			return importProcessor.UpdateDataStore(monitor, enumLinks, bUseSourcePath);
		}

		/// <summary>
		/// Returns only the number of links stored successfully. Progress is reported before each
		/// link with the count so far, and a cancel stops the loop before the next link is touched.
		/// </summary>
		public int UpdateDataStore(IMonitor monitor, IEnumerable<LinkEx> enumLinks, bool bUseSourcePath)
		{
			int nProcessed = 0;

			foreach (LinkEx linkEx in enumLinks)
			{
				// Cooperative cancel
				if (!monitor.Running)
				{
					break;
				}

				monitor.SetMessageTemplate($"Importing: {linkEx.PageURL}");
				monitor.UpdateProgress(nProcessed);

				if (UpdateDataStore(linkEx, bUseSourcePath))
				{
					nProcessed++;
				}
			}

			monitor.SetMessageTemplate("Processed");

			return nProcessed;
		}

		/// <summary>
		/// Returns false for a null link or a URL that LinkURL.TryParse rejects, and nothing is
		/// written in either case. Otherwise it returns true after the link, notes, log, folders
		/// and tags are handled.
		/// </summary>
		public bool UpdateDataStore(LinkEx linkEx, bool bUseSourcePath)
		{
			if (linkEx == null)
			{
				return false;
			}

			// Create or update the link storage
			ILinkStorage linkStorage = _linkerStorage.LinkEditStorage;
			LinkURL linkUrl = LinkURL.TryParse(linkEx.PageURL);
			LinkEdit linkEdit = null;
			bool bCreated = false;
			string strSource = null;

			// Prepare the link storage
			if (linkUrl != null)
			{
				linkEdit = linkStorage.OpenCreateLink(linkUrl, out bCreated);
				LinkExMapper.UpdateLink(linkEx, linkEdit);
				LinkEditMapper.SyncOfflineInformation(linkEdit, false);
				linkStorage.SaveLink(linkEdit);
			}

			if (linkEdit == null)
			{
				return false;
			}

			//Prepare the notes
			if (linkEx.HasMeta)
			{
				// Missing notes read as empty strings, and the note record is only fetched or
				// created when at least one of the two is non-empty.
				string strNote = linkEx.MetaData.GetValue(MetaID.PageNote, string.Empty);
				string strNoteSec = linkEx.MetaData.GetValue(MetaID.PageNoteSecret, string.Empty);

				// Only when there is something to add
				if (!string.IsNullOrEmpty(strNote) || !string.IsNullOrEmpty(strNoteSec))
				{
					PageNote pageNote = linkStorage.FetchNote(linkEdit);

					if (pageNote == null)
					{
						pageNote = new PageNote(linkEdit);
					}

					// Append the note, no duplicates
					pageNote.AppendIfDifferent(strNote);

					// decrypt the current note
					// append the new note items
					// encrypt note
					ProcessSecretNote(pageNote, strNoteSec);

					// Save
					_linkerStorage.LinkEditStorage.UpdateNote(pageNote);
				}

				// The source name comes only from metadata, and falls back to "external" below;
				// the created-link log then reads "Added from 'external'.".
				strSource = linkEx.MetaData.GetValue(MetaID.Source, string.Empty);
			}

			// Prepare the logs
			if (string.IsNullOrEmpty(strSource))
			{
				strSource = "external";
			}

			if (bCreated)
			{
				linkStorage.AddLog(linkEdit, LinkLogType.Create, "Added from '" + strSource + "'.");
			}
			else
			{
				linkStorage.AddLog(linkEdit, LinkLogType.Computed, "Update from '" + strSource + "'.");
			}

			// Assign to a folder
			if (_dataTarget != null)
			{
				// With source paths, a link in folders "A" and "B" is added to the view under
				// both. Otherwise it is added once at the target's root, which
				// MoveTo(string.Empty) selects.
				if (bUseSourcePath && linkEx.HasFolders)
				{
					foreach (string strFolder in linkEx.Folders)
					{
						_dataTarget.MoveTo(strFolder);
						_dataTarget.LinkViewStorage.AddLink(linkEdit);
					}
				}
				else
				{
					_dataTarget.MoveTo(string.Empty);
					_dataTarget.LinkViewStorage.AddLink(linkEdit);
				}
			}

			// Prepare the tags
			if (_tagPath.HasTags)
			{
				// The destination tags are appended to the caller's LinkEx itself, so the same
				// object carries them after this call.
				linkEx.Tags.Add(_tagPath.Tags);
			}

			if (linkEx.HasTags)
			{
				// The link's existing tag IDs are kept and each imported tag's ID is added to the
				// set. An import never removes tags, and a tag already present is not stored
				// twice.
				HashSet<System.Guid> setTags = _tagWriter.GetLinkTags(linkEx.LinkUrl);

				foreach (string strTag in linkEx.Tags)
				{
					setTags.Add(_tagWriter.GetTag(strTag, true).ID);
				}

				_tagWriter.UpdateLinkTags(linkEx.LinkUrl, setTags);
			}

			return true;
		}

		/// <summary>
		/// Leaves the note unchanged when the new secret text is empty, when there is no manager,
		/// when the manager has no key, or when the decrypted text already equals the new text.
		/// Otherwise existing "a" plus new "b" becomes "a\n\nb" before re-encryption.
		/// </summary>
		private void ProcessSecretNote(PageNote pageNote, string noteSecret)
		{
			if (string.IsNullOrEmpty(noteSecret))
			{
				return;
			}

			// Need the manager
			if (_secretManager == null)
			{
				return;
			}

			// Need the key
			if (!_secretManager.HaveKey)
			{
				return;
			}

			// Decrypt
			string tempNote = _secretManager.DecryptMessage(pageNote.NoteSecret);

			// No duplicates
			if (string.Equals(tempNote, noteSecret))
			{
				return;
			}

			// Append
			if (!string.IsNullOrEmpty(tempNote))
			{
				tempNote = tempNote + "\n\n";
			}

			tempNote += noteSecret;

			// Encrypt
			pageNote.NoteSecret = _secretManager.EncryptMessage(tempNote);
		}
	}
}
