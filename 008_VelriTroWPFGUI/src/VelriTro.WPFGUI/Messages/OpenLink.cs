/*
 * Value type naming a link URL, a browser ID and an open mode.
 */
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.WPFGUI.Messages
{
    public struct OpenLinkRef
    {
        public string LinkUrl;
        public string BrowserID;
        public LinkOpenMode OpenMode;
    }
}
