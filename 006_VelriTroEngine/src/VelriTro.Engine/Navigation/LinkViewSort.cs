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
	DateLastClicked
}
