using VelriTro.Storage.Contract.Model.Storage;
namespace VelriTro.Storage.Contract.Model.Composite {
    /// <summary>
    /// A tag as listed: the tag and the number of links filed under it.
    /// </summary>
    public class TagView : Tag {
        private int _intLinkCount;

        /* Construction */
        public TagView() {
        }

        /* Public Properties */
        public int LinkCount {
            get { return this._intLinkCount; }
            // Set through SetAndNotify so listeners see count changes.
            set { this.SetAndNotify(ref this._intLinkCount, value); }
        }

        /* Static Methods */

        /// <summary>
        /// A new tag (no ID yet) with no links.
        /// </summary>
        public static new TagView Create(string strName, int displayColor) {
            // Hides the base Create so callers get a TagView; LinkCount stays 0 until it is set.
            return new TagView() {
                Name = strName,
                DisplayColor = displayColor
            };
        }
    }
}
