using System.Collections.Generic;
using System.Linq;

using VelriTro.Engine.Function.LocationGroupStore.Model;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Model
{
    /// <summary>
    /// What a link list shows: a folder, a set of tags, a location group, an open view or the construct.
    /// </summary>
    public class SourceSelection
    {
        private readonly ViewType _sourceType;
        private readonly Folder _folder;
        private readonly string _selectionPath;
        private readonly List<Tag> _tags;
        private readonly LocationGroup _group;
        private readonly OpenType? _openType;

        /// <summary>The links of a folder; strPath is the folder's path (target of adds into the view).</summary>
        public SourceSelection(Folder folder, string strPath)
        {
            _sourceType = ViewType.Folder;
            _folder = folder;
            _selectionPath = strPath ?? string.Empty;
        }

        /// <summary>The links carrying all of the tags.</summary>
        public SourceSelection(IEnumerable<Tag> tags)
        {
            _sourceType = ViewType.Tags;
            _tags = tags == null ? new List<Tag>() : tags.Where(t => t != null).ToList();
            _selectionPath = string.Empty;
        }

        /// <summary>The links of a location group.</summary>
        public SourceSelection(LocationGroup group)
        {
            _sourceType = ViewType.Group;
            _group = group;
            _selectionPath = string.Empty;
        }

        /// <summary>One of the open (query) views.</summary>
        public SourceSelection(OpenType openType)
        {
            _sourceType = ViewType.Open;
            _openType = openType;
            _selectionPath = string.Empty;
        }

        /// <summary>The construct links.</summary>
        public static SourceSelection CreateConstruct()
        {
            return new SourceSelection(ViewType.Construct);
        }

        private SourceSelection(ViewType sourceType)
        {
            _sourceType = sourceType;
            _selectionPath = string.Empty;
        }

        public ViewType SourceType => _sourceType;

        public Folder Folder => _folder;

        public List<Tag> Tags => _tags;

        public LocationGroup Group => _group;

        public OpenType? OpenType => _openType;

        /// <summary>Folder path links added to this selection go to (empty: the root).</summary>
        public string SelectionPath => _selectionPath;

        /// <summary>Fixed area the selection stands for (NotSet when none).</summary>
        public LinkAreaType Section
        {
            get
            {
                switch (_openType)
                {
                    case global::VelriTro.Storage.Contract.Interface.Storage.OpenType.All:
                        return LinkAreaType.AllLinks;
                    case global::VelriTro.Storage.Contract.Interface.Storage.OpenType.No_Folders:
                        return LinkAreaType.NotAssigned;
                    case global::VelriTro.Storage.Contract.Interface.Storage.OpenType.New:
                        return LinkAreaType.RecentFiles;
                    default:
                        return LinkAreaType.NotSet;
                }
            }
        }

        /// <summary>Readable name of the selection.</summary>
        public string DisplayName
        {
            get
            {
                switch (_sourceType)
                {
                    case ViewType.Folder:
                        return string.IsNullOrEmpty(_selectionPath) ? (_folder?.Name ?? "Home") : _selectionPath;
                    case ViewType.Tags:
                        return "Tags: " + string.Join(", ", _tags.Select(t => t.Name));
                    case ViewType.Group:
                        return "Group: " + (_group?.Name ?? string.Empty);
                    case ViewType.Open:
                        return "View: " + (_openType?.ToString() ?? string.Empty);
                    case ViewType.Construct:
                        return "Construct";
                    default:
                        return _sourceType.ToString();
                }
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
