/*
 * Merges several tags into the first one in the list. If a non-blank NewName is given the first
 * tag is renamed and saved. Each other tag then has its pages moved to the first tag and is
 * deleted. Afterwards links for all listed tags are marked modified and orphaned tags are cleaned,
 * whether or not a merge happened. Example: tags A, B, C with NewName "X" rename A to X, move B's
 * and C's pages to it, delete B and C, and report "3 tags merged to 'X'".
 */
using System.Collections.Generic;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Actions.Update.Tag
{
	class TagMergesParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
		public List<Storage.Contract.Model.Storage.Tag> Tags { get; set; }
		public string NewName { get; set; }
	}
	public class TagMergesResult : IRefreshResult, IMessageResult
	{
		public string Message { get; set; }

		public DisplayElements Elements => DisplayElements.Tags | DisplayElements.LinkTags;
	}

	class TagMergeAction : IAsynAction<TagMergesParams, TagMergesResult>
	{
		public void Initialise(Monitor<TagMergesParams, TagMergesResult> monitor)
		{
			monitor.SetMessageTemplate("Tags(s) Merge: <%Status%>");
		}

		public void Execute(Monitor<TagMergesParams, TagMergesResult> monitor)
		{
			Storage.Contract.Model.Storage.Tag tagMerged = null;
			using (IVelriTroStorage VelriTroStorage = monitor.Parameter.Exchange.LinkStorageOpen())
			{
				using (VelriTroStorage.EnterLargeLinkUpdate())
				{
					// With zero or one tag nothing is merged and tagMerged stays null, so the
					// message ends in empty quotes.
					if (monitor.Parameter.Tags.Count > 1)
					{
						tagMerged = monitor.Parameter.Tags[0];

						// A blank or whitespace-only NewName keeps the first tag's current name.
						if (!string.IsNullOrWhiteSpace(monitor.Parameter.NewName))
						{
							tagMerged.Name = monitor.Parameter.NewName;
							VelriTroStorage.TagStorage.UpdateItem(tagMerged);
						}

						// The loop starts at index 1 because index 0 is the tag that survives.
						for (int i = 1; i < monitor.Parameter.Tags.Count; i++)
						{
							Storage.Contract.Model.Storage.Tag tag = monitor.Parameter.Tags[i];
							// Pages are moved before the tag is deleted.
							VelriTroStorage.LinkListTagStorage.MoveTagPages(tag.ID, tagMerged.ID);
							VelriTroStorage.TagStorage.DeleteItem(tag);
						}
					}

					VelriTroStorage.LinkEditStorage.UpdateLinksModified(monitor.Parameter.Tags);
					VelriTroStorage.CleanOrphanedTags();

					monitor.Result = new TagMergesResult { Message = $"{monitor.Parameter.Tags.Count} tags merged to '{tagMerged?.Name}'" };
				}
			}
		}

		public void Abandon()
		{
		}
	}
}
