namespace VelriTro.WPFGUI.Messages {
    using VelriTro.Engine.Constant;
    using VelriTro.Engine.Exchange.Constant;
    using VelriTro.Storage.Contract.Interface.Common;

    /// <summary>WPFGUI/Specialised message/Provides import command requests</summary>
    public class MsgAddLinksText {
        public MsgAddLinksText() {
            // Source text is treated as a URL list unless Disposition is set otherwise.
            this.Disposition = TextDisposition.UrlList;
        }

        public string SourceText { get; set; }

        public TextDisposition Disposition { get; set; }
    }

    /// <summary>WPFGUI/Specialised message/Provides notification to UI, that referenced links have change within document object store</summary>
    public class MsgLinkUpdated {
        public ILinkID[] LinkURLs;

        public MsgLinkUpdated(ILinkID[] linkURLs) {
            // The array is kept by reference, not copied, so later edits by the sender show
            // through.
            this.LinkURLs = linkURLs;
        }
    }

    /// <summary>WPFGUI/Specialised message/Provides notification to veiws that the Model/Document data has changed design</summary>
    public class MsgRefreshView {

        public MsgRefreshView(DisplayElements displayElements) {
            this.Elements = displayElements;
        }

        public DisplayElements Elements { get; set; }
    }
}
