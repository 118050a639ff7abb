/*
 * Turns a flat LinkExCollection into a tree under a root named "Home", where each leaf holds one
 * link keyed by its page URL. With tree mode on, a link is cloned once for each of its folders,
 * and each clone goes under the node that EnsurePath returns for that folder. A link without
 * folders, or any link when tree mode is off, goes straight under the root. AddItem merges a link
 * into a URL leaf that already holds one.
 */
namespace VelriTro.Engine.Exchange.Common
{
    using WelmeLio.Core.Collections.TreeNamed;
    using System.Collections.Generic;
    using VelriTro.Engine.Exchange.Model;

    public class LinkExShaper
    {
        private readonly bool _createTree;

        public LinkExShaper(bool createTree)
        {
            _createTree = createTree;
        }

        public bool CreateTree => _createTree;

        public TreeRoot<LinkEx> Transform(LinkExCollection linkExCollection)
        {
            TreeRoot<LinkEx> treeLinkEx = new TreeRoot<LinkEx>("Home");

            foreach (LinkEx linkEx in linkExCollection)
            {
                if (_createTree)
                {
                    // Need to create a clone to support multiple folders
                    if (linkEx.Folders.Count > 0)
                    {
                        // A link in folders "A" and "B" yields two clones, one filed under each
                        // path.
                        foreach (string strFolder in linkEx.Folders)
                        {
                            LinkEx linkClone = new LinkEx(linkEx, false);

                            linkClone.Folders.Add(strFolder);

                            // Parse the folder hierarchy
                            AddItem(treeLinkEx.EnsurePath(strFolder), linkClone);
                        }
                    }
                    else
                    {
                        AddItem(treeLinkEx, linkEx);
                    }
                }
                else
                {
                    AddItem(treeLinkEx, linkEx);
                }
            }

            return treeLinkEx;
        }

        /// <summary>
        /// If the URL leaf already holds an item, the incoming link's name replaces the stored
        /// name. Its folders, tags and metadata are merged into that item, so the first link placed
        /// stays the leaf's object.
        /// </summary>
        private void AddItem(TreeLeaf<LinkEx> leafTarget, LinkEx linkEx)
        {
            TreeLeaf<LinkEx> leafUrl = leafTarget.Children.Add(linkEx.PageURL);

            if (leafUrl.Item == null)
            {
                leafUrl.Item = linkEx;
            }
            else
            {
                leafUrl.Item.Name = linkEx.Name;


                // Combine folders
                leafUrl.Item.Folders.Add(linkEx.Folders);

                // Combine tags
                leafUrl.Item.Tags.Add(linkEx.Tags);

                // Combine metadata (page/site notes, description, rating, etc...)
                leafUrl.Item.MetaData.AddRange(linkEx.MetaData);
            }
        }
    }
}
