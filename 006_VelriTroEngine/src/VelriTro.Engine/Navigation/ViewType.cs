namespace VelriTro.Engine.Navigation;

public enum ViewType
{
	/// <summary>
	/// Unknown is zero, so an unset ViewType reads as Unknown.
	/// </summary>
	Unknown,
	Folder,
	Tags,
	Group,
	Open,
	Construct,
	Section,
	FolderAll,
	// The views of OpenType (LinkSourceViewModel, SourceToImageConverter)
	View = Open
}
