/*
 * Rebuilds the dynamic part of a sub-menu: each call first removes the items an earlier call
 * added, recognised by the type of their command parameter, then adds one item per browser or tag.
 * Every item shares the one command and passes its own browser or tag as the parameter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using VelriTro.Engine.Browser;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.WPFGUI.Model.Browser;
using VelriTro.WPFGUI.Model.Collection;

namespace VelriTro.WPFGUI.WindowView.Main.Helper
{
    /// <summary>
    /// Fills a sub-menu with an item per installed browser or per tag, each running the command on it.
    /// </summary>
    public static class MenuHelper
    {
        public static void AddMenuBrowsers(MenuItem menu, IEnumerable<BrowserEntry> browsers, ICommand command)
        {
            // Only items whose parameter is a BrowserCommandParams go, so calling this again
            // replaces the browser list while the tag items and the menu's fixed items stay.
            RemoveItems<BrowserCommandParams>(menu);
            foreach (BrowserEntry browser in browsers)
            {
                // Wraps the entry to get the display name and icon shown on the item.
                BrowserSource browserSource = new BrowserSource(browser);
                menu.Items.Add(new Fluent.MenuItem
                {
                    Header = browserSource.Name,
                    Icon = new Image { Source = browserSource.Icon },
                    Command = command,
                    CommandParameter = new BrowserCommandParams(browser, LinkOpenMode.Normal)
                });
            }
        }

        public static void AddMenuTags(MenuItem menu, SelectTagViewCollection tags, ICommand command)
        {
            RemoveItems<TagView>(menu);
            foreach (TagView tag in tags.GetAllItems())
            {
                Fluent.MenuItem menuItem = new Fluent.MenuItem
                {
                    Command = command,
                    CommandParameter = tag
                };
                // The header is bound to the tag's Name rather than copied, so it can follow the
                // tag as the binding updates.
                menuItem.SetBinding(HeaderedItemsControl.HeaderProperty, new Binding(nameof(TagView.Name)) { Source = tag });
                menu.Items.Add(menuItem);
            }
        }

        // The items added before (the menu's own items stay)
        private static void RemoveItems<TParameter>(MenuItem menu)
        {
            // ToList takes a snapshot first, because removing from menu.Items while enumerating it
            // would break the enumeration.
            foreach (MenuItem menuItem in menu.Items.OfType<MenuItem>().Where(item => item.CommandParameter is TParameter).ToList())
            {
                menu.Items.Remove(menuItem);
            }
        }
    }
}
