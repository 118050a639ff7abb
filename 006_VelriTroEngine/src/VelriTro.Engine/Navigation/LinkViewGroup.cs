namespace VelriTro.Engine.Navigation;

public enum LinkViewGroup
{
	/// <summary>
	/// List of links
	/// </summary>
	None,
	Status,
	Rating,
	Site,
	/// <summary>
	/// Rate and BySite are aliases holding the same values as Rating and Site.
	/// </summary>
	Rate = Rating,
	BySite = Site
}
