/*
 * Saves the changes to one tag through tag storage inside a large-link-update scope. The result
 * sets Updated to true once UpdateItem returns. It asks for a refresh of tags, the link list and
 * link tags. If UpdateItem throws, no result is assigned and the exception leaves Execute.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Actions.Update.Tag
{
	class TagUpdateParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
		public Storage.Contract.Model.Storage.Tag Tag { get; set; }

	}
	public class TagUpdateResult : IRefreshResult
	{
		public bool Updated { get; set; }

		public DisplayElements Elements => DisplayElements.Tags | DisplayElements.LinkList | DisplayElements.LinkTags;
	}

	class TagUpdateAction : IAsynAction<TagUpdateParams, TagUpdateResult>
	{
		public void Initialise(Monitor<TagUpdateParams, TagUpdateResult> monitor)
		{
			monitor.SetMessageTemplate("Tag Update: <%Status%>");
		}

		public void Execute(Monitor<TagUpdateParams, TagUpdateResult> monitor)
		{
			using (IVelriTroStorage VelriTroStorage = monitor.Parameter.Exchange.LinkStorageOpen())
			{
				using (VelriTroStorage.EnterLargeLinkUpdate())
				{
					VelriTroStorage.TagStorage.UpdateItem(monitor.Parameter.Tag);
					monitor.Result = new TagUpdateResult { Updated = true };
				}
			}
		}

		public void Abandon()
		{
		}
	}
}
