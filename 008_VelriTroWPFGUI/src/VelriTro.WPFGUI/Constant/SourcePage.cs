/*
 * Names the five source pages, each given an icon by PageToImageConverter.
 */
namespace VelriTro.WPFGUI.Constant
{
    public enum SourcePage
    {
        Folders,
        Tags,
        Groups,
        Views,
        Filter
    }
}
