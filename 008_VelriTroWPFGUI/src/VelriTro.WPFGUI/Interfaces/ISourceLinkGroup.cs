/*
 * Marker interface: an ISourceLink that adds no members of its own.
 */
namespace VelriTro.WPFGUI.Interfaces
{
    public interface ISourceLinkGroup : ISourceLink
    {
    }
}
