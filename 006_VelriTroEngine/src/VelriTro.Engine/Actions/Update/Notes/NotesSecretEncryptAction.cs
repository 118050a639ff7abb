/*
 * Re-encrypts every secret note from OldKey to NewKey. Execute fetches only secret notes, sets the
 * progress total to their count, then decrypts each with the old key, encrypts it with the new one
 * and saves it. All of this runs inside one large-link-update scope. A note whose decrypt, encrypt
 * or save throws is counted as failed and skipped, so one bad note does not stop the rest. The
 * final message reports how many notes were updated and how many failed.
 */
using System.Collections.Generic;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Engine.Helper;

namespace VelriTro.Engine.Actions.Update.Notes
{
	class NotesSecretEncryptParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
		public byte[] OldKey { get; set; }
		public byte[] NewKey { get; set; }
	}
	public class NotesSecretEncryptResult : IRefreshResult, IMessageResult
	{
		public string Message { get; set; }

		public DisplayElements Elements => DisplayElements.LinkNotes;
	}

	class NotesSecretEncryptAction : IAsynAction<NotesSecretEncryptParams, NotesSecretEncryptResult>
	{
		public void Initialise(Monitor<NotesSecretEncryptParams, NotesSecretEncryptResult> monitor)
		{
			monitor.SetMessageTemplate("Note(s) re-encrypted: <%Status%>");
		}

		public void Execute(Monitor<NotesSecretEncryptParams, NotesSecretEncryptResult> monitor)
		{
			using (IVelriTroStorage VelriTroStorage = monitor.Parameter.Exchange.LinkStorageOpen())
			{
				using (VelriTroStorage.EnterLargeLinkUpdate())
				{
					List<PageNote> listNotes = VelriTroStorage.LinkEditStorage.FetchNotes(secretOnly:true);
					monitor.Initialise(listNotes.Count);
					int notesUpdated = 0;
					int notesFailed = 0;

					foreach (var note in listNotes)
					{
						try
						{
							// Decryption runs before NoteSecret is assigned, so a decrypt failure
							// leaves the in-memory note unchanged.
							string decrypt = IdentityFunctions.DecryptStringFromBytes(note.NoteSecret, monitor.Parameter.OldKey);
							note.NoteSecret = IdentityFunctions.EncryptStringToBytes(decrypt, monitor.Parameter.NewKey);

							VelriTroStorage.LinkEditStorage.UpdateNote(note);
							notesUpdated++;
						}
						catch
						{
							notesFailed++;
						}
						// Progress follows successful updates only: with 10 notes and 2 failures
						// it ends at 8 of 10.
						monitor.UpdateProgress(notesUpdated);
					}

					// With 10 notes and 2 failures the message reads "8 notes updates, 2 notes
					// failed to re-encrypt"; with no failures only the first part is shown.
					monitor.Result = new NotesSecretEncryptResult { Message = notesFailed == 0 ? $"{notesUpdated} notes updates" : $"{notesUpdated} notes updates, {notesFailed} notes failed to re-encrypt" };
				}
			}
		}

		public void Abandon()
		{
		}
	}
}
