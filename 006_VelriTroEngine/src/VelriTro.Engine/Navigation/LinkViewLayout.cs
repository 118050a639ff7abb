namespace VelriTro.Engine.Navigation;

public enum LinkViewLayout
{
	/// <summary>
	/// Values are fixed explicitly; List below is an alias of zero, not a fifth layout.
	/// </summary>
	List_SingleLine = 0,
	List_Medium = 1,

	/// <summary>
	/// Linear list of items with small column headers for meta
	/// </summary>
	List_Large = 2,

	/// <summary>
	/// Narrow Column headers with links under
	/// </summary>
	List_Expanded = 3,

	/// <summary>
	/// Plain list: the single-line layout
	/// </summary>
	List = List_SingleLine
}
