namespace VelriTro.Engine.Navigation;

public enum ViewType
{
	Unknown,
	Folder,
	Tags,
	Group,
	Open,
	Construct
}
