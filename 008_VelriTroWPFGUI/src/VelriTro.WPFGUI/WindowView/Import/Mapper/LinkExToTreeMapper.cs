/*
 * Builds an ImportLinkTree from a flat sequence of LinkEx items, adding a fresh copy of each link
 * rather than the input object. The two flags choose where copies go: under a node for the path
 * part of the link's URL, under a node for each entry in the link's own Folders, or directly under
 * the root. Every child goes in through Children.Add with the private Update method as its third
 * argument, so all merging of link data is done in one place.
 */
using WelmeLio.Core.WEB.Location;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Engine.Exchange.Model;
using VelriTro.WPFGUI.WindowView.Import.Component;

namespace VelriTro.WPFGUI.WindowView.Import.Mapper
{
    /// <summary>
    /// Extensions to build a tree from a flat list of links
    /// </summary>
    public static class LinkExToTreeMapper
    {
        /// <summary>
        /// Build a link tree from a list. Optionally by full path, by tags only or by tags then path
        /// </summary>
        /// <param name="linkExCollection">The collection of links used to build tree</param>
        /// <param name="bInlcudeFolders">Include folders or build a flat tree</param>
        public static ImportLinkTree Transform ( this IEnumerable<LinkEx> linkExCollection , bool bInlcudeFolders , bool useLinkPath )
        {
            ImportLinkTree linkDirectoryRoot = [];
            foreach ( LinkEx linkEx in linkExCollection )
            {
                // Records whether the link was placed under any folder node; if not, the fallback
                // at the end puts it at the root, so no input link is dropped.
                bool bAdded = false;

                if ( bInlcudeFolders )
                {
                    if ( useLinkPath )
                    {
                        // URL mode: GetPathAndPage splits PageURL into a folder path and a page
                        // name. The page name keys the child, and the path is also appended to the
                        // copy's Folders so the copy records where it was placed.
                        LinkEx viewLink = new LinkEx ( linkEx , false );
                        GetPathAndPage ( viewLink.PageURL , out string strPath , out string strPage );
                        viewLink.Folders.Add ( strPath );
                        linkDirectoryRoot.EnsurePath ( strPath ).Children.Add ( strPage , viewLink , Update );

                        bAdded = true;
                    }
                    else if ( linkEx.Folders.Count > 0 )
                    {
                        // Builds one copy per folder. For example, a link whose Folders holds "A"
                        // and "B" gives two copies, one under A and one under B, each keyed by
                        // PageURL and each with its own folder appended.
                        foreach ( string strFolder in linkEx.Folders )
                        {
                            LinkEx viewLink = new LinkEx ( linkEx , false );
                            viewLink.Folders.Add ( strFolder );
                            linkDirectoryRoot.EnsurePath ( strFolder ).Children.Add ( viewLink.PageURL , viewLink , Update );

                            bAdded = true;
                        }
                    }
                }

                // Reached when folders are off, or when folder mode without URL paths finds the
                // link has no Folders; the copy is keyed by PageURL at the root.
                if ( !bAdded )
                {
                    LinkEx viewLink = new LinkEx ( linkEx , false );
                    linkDirectoryRoot.Children.Add ( viewLink.PageURL , viewLink , Update );
                }
            }

            return linkDirectoryRoot;
        }

        /// <summary>
        /// LastPathToPage runs before PagePath and PageName are read, so both values come from the
        /// URL after that step.
        /// </summary>
        private static void GetPathAndPage ( string strURL , out string pathName , out string pageName )
        {
            Url tryParse = new Url ( strURL , "http" );
            tryParse.LastPathToPage ( );
            pathName = tryParse.PagePath ( );
            pageName = tryParse.PageName ( );
        }

        /// <summary>
        /// Update callback for Children.Add: it replaces the target's Name with the source's and
        /// adds the source's folders, tags and metadata to the target.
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
