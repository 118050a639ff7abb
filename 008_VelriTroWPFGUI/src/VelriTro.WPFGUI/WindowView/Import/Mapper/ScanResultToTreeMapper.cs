/*
 * Turns a site scan result into an ImportLinkTree, building one new LinkEx from each scanned
 * page's URL and name. Internal pages are split into a folder path and a page name. All external
 * pages share the folder "External" and are keyed by their full URL. With folders on, each page is
 * added under the node for its folder, otherwise directly under the root.
 */
using WelmeLio.Core.WEB.Location;
using VelriTro.Engine.AsyncOperation.SiteScan.Extras;
using VelriTro.Engine.Exchange.Model;
using VelriTro.WPFGUI.WindowView.Import.Component;

namespace VelriTro.WPFGUI.WindowView.Import.Mapper
{
    /// <summary>
    /// Extensions to build a tree from a site scan result
    /// </summary>
    public static class ScanResultToTreeMapper
    {
        /// <summary>
        /// Create a link tree from the scan result
        /// </summary>
        /// <param name="scanResult">The collection of links scanned</param>
        /// <param name="bInlcudeFolders">Build a flat tree or path based tree</param>
        public static ImportLinkTree Transform ( this ScanResult scanResult, bool bInlcudeFolders)
        {
            ImportLinkTree linkDirectoryRoot = [];
            string strPath,strPage;
            // Children.Add returns an item whose Model gets strPath appended to its Folders. This
            // happens in both modes, so even a flat tree keeps each page's folder on the link.
            foreach ( SitePage sitePage in scanResult )
            {
                if ( sitePage.Internal )
                {
                    GetPathAndPage ( sitePage.URL , out strPath , out strPage );
                }
                else
                {
                    // External pages skip URL parsing. Because the whole URL becomes the key, two
                    // external pages share a key only when their URLs match exactly.
                    strPath = "External";
                    strPage = sitePage.URL;
                }

                (bInlcudeFolders ? linkDirectoryRoot.EnsurePath ( strPath ) : linkDirectoryRoot)
                    .Children.Add ( strPage , CreateLink(sitePage) , Update ).Model.Folders.Add ( strPath );
            }

            return linkDirectoryRoot;
        }

        private static void GetPathAndPage ( string strURL , out string pathName , out string pageName )
        {
            Url tryParse = new Url ( strURL , "http" );
            tryParse.LastPathToPage ( );
            pathName = tryParse.PagePath ( );
            pageName = tryParse.PageName ( );
        }

        /// <summary>
        /// Sets only the URL and name. Folders are added to the model after Children.Add returns.
        /// </summary>
        private static LinkEx CreateLink(SitePage sitePage)
        {
            return new LinkEx ( sitePage.URL , sitePage.Name );
        }

        /// <summary>
        /// Update callback for Children.Add: it copies the source's Name to the target and adds the
        /// source's folders, tags and metadata to the target.
        /// </summary>
        private static void Update ( LinkEx source, LinkEx target )
        {
            target.Name = source.Name;
            target.Folders.Add ( source.Folders );
            target.Tags.Add ( source.Tags );
            target.MetaData.AddRange ( source.MetaData );
        }
    }
}
