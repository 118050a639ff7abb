/*
 * Command contracts for source panes: a base with cut, copy and paste, extended for folders, tags,
 * open views and the link filter. Folder panes add commands to add, edit, delete, move, copy and
 * merge folders, and to remove empty ones; tag panes also inherit ITagContainer's selection and
 * tag commands. The filter contract carries search text, an optional online state, a rating range
 * and tag include and exclude lists, plus Reset.
 */
using System.Windows.Input;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;
namespace VelriTro.WPFGUI.Interfaces
{
    public interface ISourceLink
    {
        ICommand CommandCut { get; }

        ICommand CommandCopy { get; }

        ICommand CommandPaste { get; }
    }

    public interface ISourceLinkFolders : ISourceLink
    {
        ICommand CommandAddFolder { get; }

        ICommand CommandDeleteFolder { get; }

        ICommand CommandEditFolder { get; }

        ICommand CommandMoveFolderToParent { get; }
        ICommand CommandCopyFolderToFolder { get; }
        ICommand CommandMoveFolderToFolder { get; }
        ICommand CommandCopyLocationToLandingZone { get; }
        ICommand CommandMoveLocationToLandingZone { get; }
        ICommand CommandMergeFoldersChildren { get; }
        ICommand CommandMergeFolderIntoParent { get; }
        ICommand CommandMergeFolderToFolder { get; }
        ICommand CommandRemoveEmptyFolders { get; }
    }

    public interface ISourceLinkTags : ISourceLink, ITagContainer
    {
        ICommand CommandTagsMerge { get; }

        ICommand CommandTagsRemoveEmpty { get; }
    }

    public interface ISourceLinkOpen : ISourceLink
    {
        OpenType? ViewSelected { get; }
    }

    public interface ISourceLinkFilter : ISourceLink
    {
        /// <summary>
        /// Enabled, Search and ApplyAll are the only settable filter members; the rest read the
        /// filter state.
        /// </summary>
        bool Enabled { get; set; }

        bool HaveFilter { get; }

        bool FilterActive { get; }

        string Search { get; set; }

        bool ApplyAll { get; set; }

        OnlineState? OnlineState { get; }

        int RatingMin { get; }

        int RatingMax { get; }

        System.Collections.Generic.IEnumerable<Tag> TagsInclude { get; }
        System.Collections.Generic.IEnumerable<Tag> TagsExclude { get; }

        void Reset();
    }
}
