/*
 * Declares an empty marker interface for panels, with no members.
 */
namespace VelriTro.WPFGUI.WindowView.EditFolder.Interface;

public interface IActivePanel
{
}
