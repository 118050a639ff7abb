/*
 * Declares view-model contracts for panes that hold links: link and selection counts, clipboard,
 * selection and delete commands, and queries for the first selected, the selected or all LinkView
 * items. A full variant adds add, edit and delete-content commands, and a tag variant builds on
 * ITagContainer with a check-all command.
 */
using System.Collections.Generic;
using System.Windows.Input;
using WelmeLio.Core.MVVM.Interface;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;


namespace VelriTro.WPFGUI.Interfaces
{
    public interface ILinkContainer : IViewModel
    {
        int LinkCount { get; }

        int SelectionCount { get; }

        ICommand CommandCut { get; }

        ICommand CommandCopy { get; }

        ICommand CommandPaste { get; }

        ICommand CommandSelectAll { get; }

        ICommand CommandSelectNone { get; }

        ICommand CommandDeleteItem { get; }

        /// <summary>
        /// Takes an array of link IDs and answers with one LinkViewState.
        /// </summary>
        LinkViewState GetLinkViewState(ILinkID[] linkUrls);

        LinkView GetFirstSelected();

        IEnumerable<LinkView> GetSelectedLinks();

        IEnumerable<LinkView> GetAllLinks();
    }

    /// <summary>
    /// Three states a link can have in a container: visible, selected or none.
    /// </summary>
    public enum LinkViewState
    {
        Visible,
        Selected,
        None,
    }

    public interface ILinkTagContainer : ITagContainer
    {
        ICommand CommandCheckAll { get; }
    }

    public interface ILinkContainerFull : ILinkContainer
    {
        ICommand CommandAddLink { get; }

        ICommand CommandEditItem { get; }

        ICommand CommandDeleteContent { get; }
    }
}
