/*
 * Collapses tags that share a name into one per group. Storage returns groups of tags with the
 * same name. In each group of more than one, the first tag is kept, and each later tag has its
 * pages transferred to it and is then deleted. Everything runs inside one large-link-update scope.
 * The result reports how many tags were deleted and asks for a refresh of tags and link tags.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage;

namespace VelriTro.Engine.Actions.Update.Tag
{
	class TagRemoveDuplicateParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
	}
	public class TagRemoveDuplicateResult : IRefreshResult, IMessageResult
	{
		public string Message { get; set; }

		public DisplayElements Elements => DisplayElements.Tags | DisplayElements.LinkTags;
	}

	class TagRemoveDuplicateAction : IAsynAction<TagRemoveDuplicateParams, TagRemoveDuplicateResult>
	{
		public void Initialise(Monitor<TagRemoveDuplicateParams, TagRemoveDuplicateResult> monitor)
		{
			monitor.SetMessageTemplate("Tags(s) RemoveDuplicate: <%Status%>");
		}

		public void Execute(Monitor<TagRemoveDuplicateParams, TagRemoveDuplicateResult> monitor)
		{
			using (IVelriTroStorage VelriTroStorage = monitor.Parameter.Exchange.LinkStorageOpen())
			{
				using (VelriTroStorage.EnterLargeLinkUpdate())
				{
					var duplicates = VelriTroStorage.TagStorage.FetchDuplicateName();

					int duplicatesRemoved = 0;
					foreach (var duplicate in duplicates)
					{
						// Groups with a single entry are left alone, since there is nothing to
						// merge.
						if (duplicate.Value.Count > 1)
						{
							var keep = duplicate.Value[0];
							// Starting at 1 keeps entry 0; a group of three tags removes two and
							// adds 2 to the count.
							for(int d=1; d<duplicate.Value.Count; d++) 
							{
								var remove = duplicate.Value[d];
								// Pages go to the kept tag before the duplicate is deleted.
								VelriTroStorage.LinkTagStorage.TransferPages(remove.ID, keep.ID);
								VelriTroStorage.TagStorage.DeleteItem(remove);
								duplicatesRemoved++;
							}
						}
					}

					monitor.Result = new TagRemoveDuplicateResult { Message = $"{duplicatesRemoved} duplicate tags removed" };
				}
			}
		}

		public void Abandon()
		{
		}
	}
}
