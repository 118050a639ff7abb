/*
 * Commands shared by tag panes: select all or none, and add, delete or edit a tag.
 */
using System.Windows.Input;

namespace VelriTro.WPFGUI.Interfaces
{
    public interface ITagContainer
    {
        ICommand CommandSelectAll { get; }

        ICommand CommandSelectNone { get; }
        
        ICommand CommandAddTag { get; }

        ICommand CommandDeleteTag { get; }

        ICommand CommandTagEdit { get; }
    }
}
