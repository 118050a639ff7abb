/*
 * Names four kinds of source, exposed by ISourceSelector.SourceType.
 */
namespace VelriTro.WPFGUI.Constant
{
    public enum SourceType
    {
        Folder,
        Tags,
        Group,
        View
    }
}
