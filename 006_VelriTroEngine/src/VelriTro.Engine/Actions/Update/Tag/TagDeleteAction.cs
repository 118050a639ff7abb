/*
 * Deletes a caller-supplied list of tags. Inside one large-link-update scope each tag is deleted,
 * then the links tied to those tags are marked modified and orphaned tags are cleaned up. The
 * result reports the list's size and asks for a refresh of tags, the link list and link tags.
 */
using System.Collections.Generic;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage;

namespace VelriTro.Engine.Actions.Update.Tag
{
	class TagDeleteParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
		public List<Storage.Contract.Model.Storage.Tag> Tags { get; set; }
	}
	public class TagDeleteResult : IRefreshResult, IMessageResult
	{
		public string Message { get; set; }

		public DisplayElements Elements => DisplayElements.Tags | DisplayElements.LinkList | DisplayElements.LinkTags;
	}

	class TagDeleteAction : IAsynAction<TagDeleteParams, TagDeleteResult>
	{
		public void Initialise(Monitor<TagDeleteParams, TagDeleteResult> monitor)
		{
			monitor.SetMessageTemplate("Tags(s) Delete: <%Status%>");
		}

		public void Execute(Monitor<TagDeleteParams, TagDeleteResult> monitor)
		{
			using (IVelriTroStorage VelriTroStorage = monitor.Parameter.Exchange.LinkStorageOpen())
			{
				using (VelriTroStorage.EnterLargeLinkUpdate())
				{
					foreach (var tag in monitor.Parameter.Tags)
					{
						VelriTroStorage.TagStorage.DeleteItem(tag);
					}

					// This runs after every delete and receives the same tag list as the loop
					// above.
					VelriTroStorage.LinkEditStorage.UpdateLinksModified(monitor.Parameter.Tags);
					VelriTroStorage.CleanOrphanedTags();

					// The count is the size of the list passed in, not a figure returned by
					// storage.
					monitor.Result = new TagDeleteResult { Message = $"{monitor.Parameter.Tags.Count} tags deleted" };
				}
			}
		}

		public void Abandon()
		{
		}
	}
}
