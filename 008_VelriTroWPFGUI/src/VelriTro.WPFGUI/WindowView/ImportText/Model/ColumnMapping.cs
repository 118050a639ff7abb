/*
 * Represents one source column of an import together with an optional target column index, where a
 * null TargetIndex means the column is unmapped. Changing TargetIndex notifies bindings. When the
 * mapping belongs to a ColumnMappingCollection, it also forwards the change to that collection.
 */
using System;
using WelmeLio.Core.Common;

namespace VelriTro.WPFGUI.WindowView.ImportText.Model
{
    public class ColumnMapping : NotificationObject, IComparable<ColumnMapping>
    {
        private ColumnMappingCollection? _collectionOwner;
        private readonly string _strSourceName;
        private readonly int    _sourceIndex;
        private int? _targetIndex;

        public ColumnMapping(string strSourceName, int sourceIndex)
        {
            _strSourceName = strSourceName;
            _sourceIndex   = sourceIndex;
            _targetIndex   = null;
        }

        /// <summary>
        /// Copies the name and both indices but not the owner, so the copy stays detached until a
        /// collection adds it.
        /// </summary>
        public ColumnMapping(ColumnMapping columnMapping)
        {
            _strSourceName = columnMapping._strSourceName;
            _sourceIndex   = columnMapping._sourceIndex;
            _targetIndex   = columnMapping._targetIndex;
        }

        public string SourceName  => _strSourceName;
        public int    SourceIndex => _sourceIndex;

        public int? TargetIndex
        {
            get => _targetIndex;
            set
            {
                // The change is forwarded to the owner only when SetAndNotify reports that the
                // value changed.
                if (SetAndNotify(ref _targetIndex, value))
                {
                    _collectionOwner?._MappingChanged(this,nameof(TargetIndex));
                }
            }
        }

        internal ColumnMappingCollection? _Owner
        {
            get => _collectionOwner;
            set => _collectionOwner = value;
        }

        /// <summary>
        /// Sorts by source name in current-culture order; other must not be null.
        /// </summary>
        public int CompareTo(ColumnMapping? other)
        {
            return string.Compare(_strSourceName, other!._strSourceName, StringComparison.CurrentCulture);
        }

        public override string ToString()
            => _strSourceName;
    }
}
