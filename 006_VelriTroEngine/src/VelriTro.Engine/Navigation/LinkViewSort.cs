/*
 * Lists the sort keys a link view can use.
 */
namespace VelriTro.Engine.Navigation;

public enum LinkViewSort
{
	Name,
	Rating,
	Link,
	Site,
	DateAdded,
	DatePublished,
	DateLastChecked,
	DateLastClicked,
	/// <summary>
	/// Aliases reuse the primary values, so Title equals Name (0) and Path equals Link (2).
	/// </summary>
	Title = Name,
	ByRating = Rating,
	ByUrl = Link,
	Path = Link,
	BySite = Site,
	ByCreated = DateAdded,
	Create = DateAdded,
	ByPublished = DatePublished,
	Publish = DatePublished,
	ByLastCheck = DateLastChecked,
	Checked = DateLastChecked,
	ByLastClick = DateLastClicked,
	Clicked = DateLastClicked
}
