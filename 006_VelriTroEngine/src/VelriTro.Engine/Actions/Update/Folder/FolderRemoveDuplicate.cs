/*
 * Merges folders that the folder storage reports as sharing a name. Execute opens link storage and
 * a bulk-update scope, then works in passes. Each pass fetches the duplicate groups, keeps the
 * first folder of each group, and moves the pages and child folders of every other member into it
 * before deleting that member. Passes repeat until one deletes nothing. The total deleted goes
 * into the result message, which asks for a folder view refresh.
 */
using VelriTro.Engine.AsyncOperation.GUIOperation;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Actions.Update.Folder
{
    class FolderRemoveDuplicateParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
    }

    public class FolderRemoveDuplicateResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }
        public DisplayElements Elements => DisplayElements.Folders;
    }

    class FolderRemoveDuplicateAction : IAsynAction<FolderRemoveDuplicateParams, FolderRemoveDuplicateResult>
    {
        public FolderRemoveDuplicateAction()
        {
        }

        public void Initialise(Monitor<FolderRemoveDuplicateParams, FolderRemoveDuplicateResult> monitor)
        {
            // The worker fills the <%Status%> placeholder with the current status while the action
            // runs.
            monitor.SetMessageTemplate("Folder RemoveDuplicate: <%Status%>");
        }

        public void Execute(Monitor<FolderRemoveDuplicateParams, FolderRemoveDuplicateResult> monitor)
        {
            // Both using declarations are disposed at the end of Execute in reverse order, so the
            // bulk scope closes before the storage does.
            using var storage = monitor.Parameter.Exchange.LinkStorageOpen();
            using var bulk = storage.EnterLargeLinkUpdate();
            int removeCount = 0;
            int loopCount = 0;
            // Duplicates are fetched again after every pass, and the loop ends only when a pass
            // deletes no folder, so any group a later fetch still reports is also merged.
            do
            {
                var folders = storage.FolderStorage.FetchDuplicateName();
                // loopCount counts deletions in this pass only, while removeCount keeps the
                // running total; groups of 3 and 1 give loopCount 2, which forces one more pass.
                loopCount = 0;
                foreach (var foldersD in folders)
                {
                    // A group with a single folder has nothing to merge and is skipped.
                    if (foldersD.Value.Count > 1)
                    {
                        // The first folder in the group survives, and every later member is folded
                        // into it.
                        var picked = foldersD.Value[0];
                        for (int i = 1; i < foldersD.Value.Count; i++)
                        {
                            var toBeRemove = foldersD.Value[i];
                            // Pages and child folders are reassigned to the kept folder before the
                            // duplicate is deleted, so none of them still belongs to the folder
                            // being removed.
                            storage.LinkFolderStorage.TransferPages(toBeRemove.ID, picked.ID, true);
                            storage.FolderStorage.MoveChildren(toBeRemove.ID, picked.ID);
                            storage.FolderStorage.DeleteItem(toBeRemove);
                            removeCount++;
                            loopCount++;
                        }
                    }
                }
            } while (loopCount > 0);

            // The count covers all passes; with no duplicates it reads "0 duplicate folders
            // removed".
            monitor.Result = new FolderRemoveDuplicateResult() {Message = $"{removeCount} duplicate folders removed"};
        }

        public void Abandon()
        {
        }
    }
}
