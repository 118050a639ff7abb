using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Structure;
using VelriTro.Storage.Contract.Model.Composite;
using WelmeLio.Core.Extensions.Comparison;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Collections
{
    #region Link view collection

    /// <summary>
    /// Implements a link view collection that supports URLs, wihtout duplicate smae URLs.
    /// </summary>
    public class LinkViewCollection : ListItemCollection<long, LinkView>
    {
        /// <summary>
        /// Main constructor will create an item Container
        /// </summary>
        public LinkViewCollection()
        {
        }


        /// <summary>
        /// Add a URL to the collection, will return an existing item if found, otherwise a new one is created
        /// </summary>
        /// <param name="strURL">URL referencing the item</param>
        /// <returns>A new or existing item</returns>
        public LinkView Add(string strURL)
        {
            return Add(strURL, string.Empty);
        }


        /// <summary>
        /// Adds a URL to the collection with a specific name, will return an existing item if found, otherwise a new one is created with the supplied name
        /// </summary>
        /// <param name="strURL">URL</param>
        /// <param name="strName">Name of the CURRENT URL reference, Only takes effect if a new URL is created.</param>
        /// <returns>A new or existing item</returns>
        public LinkView Add(string strURL, string strName)
        {
            LinkView linkView;
            // Items are matched on the PageID parsed from the URL, not on the raw string, so two
            // different URL strings with the same PageID share one item.
            LinkURL linkURL = new LinkURL(strURL);


            // The indexer gives null when no item has this PageID, which is what triggers
            // creation.
            linkView = this[linkURL.PageID];
            if (linkView == null)
            {
                linkView = new LinkView(linkURL, strName);
                // This adds the LinkView to the base collection, so later lookups for the same
                // PageID find it and the name given here is kept.
                this.Add(linkView);
            }
            return linkView;
        }


        /// <summary>
        /// Adds a set of URLs to the collection, if no items are added to the collection, then no items were added
        /// </summary>
        /// <param name="enumURLs">References to URLs to add</param>
        public void Add(IEnumerable<string> enumURLs)
        {
            LinkView linkView;
            LinkURL linkURL;

            foreach (string strURL in enumURLs)
            {
                linkURL = new LinkURL(strURL);

                // Duplicates within enumURLs also collapse, because each new item is in the
                // collection before the next URL is checked.
                linkView = this[linkURL.PageID];

                if (linkView == null)
                {
                    linkView = new LinkView(linkURL, string.Empty);
                    this.Add(linkView);
                }
            }
        }
    }
    #endregion
}
