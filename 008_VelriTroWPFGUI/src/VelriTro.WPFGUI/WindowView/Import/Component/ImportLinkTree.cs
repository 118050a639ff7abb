using WelmeLio.Core.MVVM.ViewModelTree;
using System;
using VelriTro.Engine.Exchange.Model;

namespace VelriTro.WPFGUI.WindowView.Import.Component
{
    /// <summary>
    /// A tree of LinkEx objects used to represent import links.
    /// </summary>
    public class ImportLinkTree : BoundTreeRoot<LinkEx>
    {
        /// <summary>
        /// Construct a tree with a root name of "Import" and a string comparison of current culture.
        /// </summary>
        public ImportLinkTree ( ) : base ( "Import", StringComparison.CurrentCulture )
        { }

        /// <summary>
        /// Sets IsExpanded and IsChecked to true for the entire tree.
        /// </summary>
        public void ExpandCheckAll ( )
        {
            // Starts at the root itself with recursion on, so nodes at every depth are reached,
            // not just the first layer.
            this.ExpandCheckLayer(this, true);
        }

        /// <summary>
        /// Sets IsExpanded and IsChecked to true for the specified node.
        /// </summary>
        /// <param name="treeItemParent">The node on the tree to start expanding and sepecting on.</param>
        /// <param name="bRecurse">True to expand and select all children as well.</param>
        public void ExpandCheckLayer ( BoundTreeLeaf<LinkEx> treeItemParent , bool bRecurse )
        {
            (this).IsExpanded = true;
            // Each child is expanded and checked before its own children are visited. With
            // bRecurse false, only the direct children of treeItemParent change.
            foreach ( BoundTreeLeaf<LinkEx> treeItem in treeItemParent.Children )
            {
                treeItem.IsExpanded = true;
                treeItem.IsChecked = true;
                if ( bRecurse )
                    this.ExpandCheckLayer(treeItem, bRecurse);
            }
        }
    }
}
