using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage;

namespace VelriTro.Engine.Actions.Update.Notes
{
	/// <summary>
	/// Wipes every secret note. Execute first resets the document's in-memory secrets, then opens
	/// storage and deletes all secret notes inside a large-link-update scope. The result carries a
	/// fixed message and asks for a refresh of link notes. Both the storage and the update scope
	/// are disposed when Execute leaves its using blocks, even if the delete throws.
	/// </summary>
	class NotesSecretDeleteParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
	}
	public class NotesSecretDeleteResult : IRefreshResult, IMessageResult
	{
		public string Message { get; set; }

		public DisplayElements Elements => DisplayElements.LinkNotes;
	}

	class NotesSecretDeleteAction : IAsynAction<NotesSecretDeleteParams, NotesSecretDeleteResult>
	{
		public void Initialise(Monitor<NotesSecretDeleteParams, NotesSecretDeleteResult> monitor)
		{
			monitor.SetMessageTemplate("Link(s) Delete: <%Status%>");
		}

		public void Execute(Monitor<NotesSecretDeleteParams, NotesSecretDeleteResult> monitor)
		{
			// The in-memory reset comes before storage is opened, so it has already happened even
			// when opening storage or the delete then fails.
			monitor.Parameter.Exchange.Document.Secrets.Reset();
			using (IVelriTroStorage VelriTroStorage = monitor.Parameter.Exchange.LinkStorageOpen())
			{
				using (VelriTroStorage.EnterLargeLinkUpdate())
				{
					VelriTroStorage.LinkEditStorage.DeleteAllNotesSecret();

					// Result is set only after DeleteAllNotesSecret returns, so a throwing delete
					// leaves no result.
					monitor.Result = new NotesSecretDeleteResult { Message = "Secret notes cleared" };
				}
			}
		}

		public void Abandon()
		{
		}
	}
}
