/*
 * Parameter and result types for clearing stored page data, with one flag per category (offline
 * pages, meta, icons, images, history), whose result refreshes the link list and link view.
 */
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;


namespace VelriTro.Engine.Actions.Update.LinksContent
{
    class CleanupDataParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        // #######
        public bool PageOffline { get; set; }

        // #######
        public bool PageMeta { get; set; }

        // #######
        public bool PageIcons { get; set; }

        // #######
        public bool PageImages { get; set; }

        // #######
        public bool History { get; set; }
    }

    // ###############################################################################################################
    public class CleanupDataResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }

        /// <summary>
        /// Both the list and the selected link's view refresh, since cleared data can appear in
        /// either.
        /// </summary>
        public DisplayElements Elements { get { return DisplayElements.LinkList | DisplayElements.LinkView; } }
    }
}
