/*
 * Supplies group keys for a grouped WPF view of links. For a LinkViewIcon item, the key is its
 * link's page status, rating or site name, chosen by the LinkViewGroup given at construction.
 */
using System.ComponentModel;
using System.Globalization;
using VelriTro.Engine.Navigation;
using VelriTro.WPFGUI.WindowView.Main.PanelMain.LinkListView;

namespace VelriTro.WPFGUI.Model.Grouping;

public class LinkGroupDescription : GroupDescription
{
	private readonly LinkViewGroup _linkViewGroup;

	public LinkGroupDescription(LinkViewGroup linkViewGroup)
	{
		_linkViewGroup = linkViewGroup;
	}

	public override object GroupNameFromItem(object item, int level, CultureInfo culture)
	{
		if (item is LinkViewIcon linkView)
			switch (_linkViewGroup)
			{
				case LinkViewGroup.Status:
					// A missing page status is replaced by its type's default value, so such links
					// share one group.
					return linkView.Link.PageStatus ?? default;
				case LinkViewGroup.Rate:
					return linkView.Link.Rating;
				case LinkViewGroup.Site:
					return linkView.Link.SiteName;
			}

		// Items that are not LinkViewIcon, and group settings not listed above, are grouped under
		// the item itself.
		return item;
	}
}
