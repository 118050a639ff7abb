/*
 * A message carrying a fixed array of link references for opening in a browser. It can render
 * their URLs as one comma-separated list with each URL in single quotes.
 */
namespace VelriTro.WPFGUI.Messages {
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>WPFGUI/Specialised message/Provides URL information for MVVM open browser link export action</summary>
    public class MsgOpenBrowserLinks {
        private readonly OpenLinkRef[] _linkRefs;

        public MsgOpenBrowserLinks(OpenLinkRef linkRef) {
            this._linkRefs = new OpenLinkRef[] { linkRef };
        }

        public MsgOpenBrowserLinks(IEnumerable<OpenLinkRef> linkRefs) {
            // ToArray copies the sequence at construction, so later changes to the source
            // collection do not alter the message.
            this._linkRefs = linkRefs.ToArray();
        }

        public OpenLinkRef[] LinkURLs { get { return this._linkRefs; } }

        /// <summary>
        /// Entries with a null or empty LinkUrl are skipped. The separator is written only once
        /// something is already in the builder, so URLs "a", "", "b" give 'a', 'b'.
        /// </summary>
        public string CompileURLs() {
            StringBuilder URLs = new StringBuilder();
            foreach (OpenLinkRef urlRef in this._linkRefs) {
                if (!string.IsNullOrEmpty(urlRef.LinkUrl)) {
                    if (URLs.Length > 0) {
                        URLs.Append(", ");
                    }

                    URLs.Append('\'');
                    URLs.Append(urlRef.LinkUrl);
                    URLs.Append('\'');
                }
            }

            return URLs.ToString();
        }
    }
}
