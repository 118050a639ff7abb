/*
 * Removes tags that storage reports as empty, then cleans orphaned tags, both inside one
 * large-link-update scope. The count comes from RemoveEmptyTags, and Notify decides whether the
 * result message is set to it or left null. The result asks for a refresh of tags and link tags.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage;

namespace VelriTro.Engine.Actions.Update.Tag
{
	class TagRemoveEmptyParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
		public bool Notify { get; set; }
	}
	public class TagRemoveEmptyResult : IRefreshResult, IMessageResult
	{
		public string Message { get; set; }

		public DisplayElements Elements => DisplayElements.Tags | DisplayElements.LinkTags;
	}

	class TagRemoveEmptyAction : IAsynAction<TagRemoveEmptyParams, TagRemoveEmptyResult>
	{
		public void Initialise(Monitor<TagRemoveEmptyParams, TagRemoveEmptyResult> monitor)
		{
			monitor.SetMessageTemplate("Tags(s) RemoveEmpty: <%Status%>");
		}

		public void Execute(Monitor<TagRemoveEmptyParams, TagRemoveEmptyResult> monitor)
		{
			using (IVelriTroStorage VelriTroStorage = monitor.Parameter.Exchange.LinkStorageOpen())
			{
				using (VelriTroStorage.EnterLargeLinkUpdate())
				{
					// The returned count covers only this call; the orphan clean-up that follows
					// adds nothing to the number.
					int result = VelriTroStorage.RemoveEmptyTags();
					VelriTroStorage.CleanOrphanedTags();

					monitor.Result = new TagRemoveEmptyResult { Message = monitor.Parameter.Notify ? $"{result} empty tags removed" : null };
				}
			}
		}

		public void Abandon()
		{
		}
	}
}
