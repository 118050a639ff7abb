/*
 * Editable filter rule for a location group. It holds folder and tag lists, day-based windows for
 * creation, last-click and publish times, a set of allowed online states and a rating range.
 * Setters count edits through NotifyChange, and ChangeCount adds the two collections' own counts,
 * so HasChanged reflects edits anywhere. Compile resolves folders and tags against storage and
 * turns day counts into DateTime bounds relative to the moment of the call, yielding a
 * LocationGroupCompiled snapshot. FromString and ToString round-trip the rule through JSON,
 * bumping Version on each save and zeroing the change counts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using WelmeLio.Core.Common;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.Text.Serialisation.JSON.Output;
using VelriTro.Engine.Function.LocationGroupStore.Shared;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Parameter;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Function.LocationGroupStore.Model
{
    public class LocationGroup : NotificationObject
    {
        #region Fields

        private Guid _guidID = Guid.Empty;
        private string _strName;

        private readonly LocationCollection _listFolders;
        private readonly LocationCollection _listTags;

        /// <summary>
        /// Each Age/Offset pair describes a window in days before now; a null Age means that window
        /// puts no bound.
        /// </summary>
        private int? _intCreateAge;
        private int? _intCreateOffset;

        private int? _intLastClickAge;
        private int? _intLastClickOffset;

        private int? _intPublishAge;
        private int? _intPublishOffset;

        /// <summary>
        /// Null means no state filter; the setter also maps an empty set to null.
        /// </summary>
        private HashSet<OnlineState> _setStates;

        private int _intRatingMin;
        private int _intRatingMax;

        /// <summary>
        /// Counts only this object's own property edits; the collections keep separate counts that
        /// ChangeCount adds in.
        /// </summary>
        private int _intChangeCount;
        private uint _intVersion;

        #endregion

        #region Constructors

        public LocationGroup()
        {
            _listFolders = new LocationCollection(this);
            _listTags = new LocationCollection(this);
            _intCreateAge = null;
            _intCreateOffset = null;
            _intLastClickAge = null;
            _intLastClickOffset = null;
            _intPublishAge = null;
            _intPublishOffset = null;
            _setStates = null;
            _intRatingMin = 0;
            _intRatingMax = 5;
            _intChangeCount = 0;
            _intVersion = 0;
        }

        /// <summary>
        /// Copies filter settings and Version, building a new HashSet for the states so edits to
        /// the clone leave the original's set alone; the copy starts with zero changes.
        /// </summary>
        private LocationGroup(LocationGroup ruleSetCopy)
        {
            _listFolders = new LocationCollection(this, ruleSetCopy._listFolders);
            _listTags = new LocationCollection(this, ruleSetCopy._listTags);
            _intCreateAge = ruleSetCopy._intCreateAge;
            _intCreateOffset = ruleSetCopy._intCreateOffset;
            _intLastClickAge = ruleSetCopy._intLastClickAge;
            _intLastClickOffset = ruleSetCopy._intLastClickOffset;
            _intPublishAge = ruleSetCopy._intPublishAge;
            _intPublishOffset = ruleSetCopy._intPublishOffset;
            _setStates = ruleSetCopy._setStates == null ? null : new HashSet<OnlineState>(ruleSetCopy._setStates);
            _intRatingMin = ruleSetCopy._intRatingMin;
            _intRatingMax = ruleSetCopy._intRatingMax;
            _intChangeCount = 0;
            _intVersion = ruleSetCopy._intVersion;
        }

        #endregion

        public uint Version
        {
            get { return _intVersion; }
            private set { _intVersion = value; }
        }

        [XmlIgnore]
        public int ChangeCount
        {
            // Editing a folder or tag list alone is enough to make HasChanged true, because their
            // counts are summed here.
            get { return _intChangeCount + _listFolders.ChangeCount + _listTags.ChangeCount; }
        }

        [XmlIgnore]
        public Guid ID
        {
            get { return _guidID; }
            set { SetAndNotify(ref _guidID, value); }
        }

        [XmlIgnore]
        public string Name
        {
            get
            {
                // A null or empty name is replaced by the default on first read and kept in the
                // field, without notification; Compile reads the field, not this property.
                if (string.IsNullOrEmpty(_strName)) _strName = "New Step";
                return _strName;
            }
            set { SetAndNotify(ref _strName, value); }
        }

        public LocationCollection Folders
        {
            get { return _listFolders; }
        }

        public LocationCollection Tags
        {
            get { return _listTags; }
        }

        public int? CreateAge
        {
            get { return _intCreateAge; }
            set
            {
                // Negative values are clamped to 0 and null is kept, so -3 stores 0; every Age and
                // Offset setter applies the same clamp.
                value = value == null ? (int?)null : Math.Max(value.Value, 0);
                SetAndNotifyChanging(ref _intCreateAge, value, NotifyChange);
            }
        }

        public int? CreateOffset
        {
            get { return _intCreateOffset; }
            set
            {
                value = value == null ? (int?)null : Math.Max(value.Value, 0);
                SetAndNotifyChanging(ref _intCreateOffset, value, NotifyChange);
            }
        }

        public int? LastClickAge
        {
            get { return _intLastClickAge; }
            set
            {
                value = value == null ? (int?)null : Math.Max(value.Value, 0);
                SetAndNotifyChanging(ref _intLastClickAge, value, NotifyChange);
            }
        }

        public int? LastClickOffset
        {
            get { return _intLastClickOffset; }
            set
            {
                value = value == null ? (int?)null : Math.Max(value.Value, 0);
                SetAndNotifyChanging(ref _intLastClickOffset, value, NotifyChange);
            }
        }

        public int? PublishAge
        {
            get { return _intPublishAge; }
            set
            {
                value = value == null ? (int?)null : Math.Max(value.Value, 0);
                SetAndNotifyChanging(ref _intPublishAge, value, NotifyChange);
            }
        }

        public int? PublishOffset
        {
            get { return _intPublishOffset; }
            set
            {
                value = value == null ? (int?)null : Math.Max(value.Value, 0);
                SetAndNotifyChanging(ref _intPublishOffset, value, NotifyChange);
            }
        }

        public HashSet<OnlineState> StatesMatch
        {
            get { return _setStates; }
            set
            {
                // An empty set is stored as null so "no filter" has a single form; assigning an
                // empty HashSet leaves StatesMatch null.
                value = value?.Count == 0 ? null : value;

                SetAndNotifyChanging(ref _setStates, value, NotifyChange);
            }
        }

        public int RatingMin
        {
            get { return _intRatingMin; }
            set
            {
                // Only on a real change does it push RatingMax up to keep Min at or below Max, for
                // example Min 4 against Max 3 sets Max to 4. That nested set stops there because
                // Max then equals Min, and it counts as a second change.
                if (SetAndNotifyChanging(ref _intRatingMin, value, NotifyChange))
                {
                    if (_intRatingMin > _intRatingMax) RatingMax = _intRatingMin;
                }
            }
        }

        public int RatingMax
        {
            get { return _intRatingMax; }
            set
            {
                // Mirrors RatingMin: lowering Max below Min drags Min down, so Max 1 against Min 2
                // sets Min to 1.
                if (SetAndNotifyChanging(ref _intRatingMax, value, NotifyChange))
                {
                    if (_intRatingMax < _intRatingMin) RatingMin = _intRatingMax;
                }
            }
        }

        /// <summary>
        /// The window starts Age + Offset days ago, or Age days ago with no Offset; Age 7 with
        /// Offset 3 gives now minus 10 days.
        /// </summary>
        private DateTime? _CreateStart
        {
            get
            {
                if (_intCreateAge.HasValue == false) return null;
                if (_intCreateOffset.HasValue == false) return DateTime.Now.AddDays(_intCreateAge.Value * -1);
                return DateTime.Now.AddDays((_intCreateAge.Value + _intCreateOffset.Value) * -1);
            }
        }

        /// <summary>
        /// The window ends Offset days ago, so Age 7 with Offset 3 spans 10 to 3 days back. It is
        /// null, meaning open up to now, when either value is unset or Offset is 0.
        /// </summary>
        private DateTime? _CreateEnd
        {
            get
            {
                if (_intCreateAge.HasValue == false) return null;
                if (_intCreateOffset.HasValue == false) return null;
                if (_intCreateOffset.Value == 0) return null;
                return DateTime.Now.AddDays(_intCreateOffset.Value * -1);
            }
        }

        /// <summary>
        /// Same start and end arithmetic as the creation window, applied to last-click days; the
        /// publish pair below follows it too.
        /// </summary>
        private DateTime? _LastClickStart
        {
            get
            {
                if (_intLastClickAge.HasValue == false) return null;
                if (_intLastClickOffset.HasValue == false) return DateTime.Now.AddDays(_intLastClickAge.Value * -1);
                return DateTime.Now.AddDays((_intLastClickAge.Value + _intLastClickOffset.Value) * -1);
            }
        }

        private DateTime? _LastClickEnd
        {
            get
            {
                if (_intLastClickAge.HasValue == false) return null;
                if (_intLastClickOffset.HasValue == false) return null;
                if (_intLastClickOffset.Value == 0) return null;
                return DateTime.Now.AddDays(_intLastClickOffset.Value * -1);
            }
        }

        private DateTime? _PublishStart
        {
            get
            {
                if (_intPublishAge.HasValue == false) return null;
                if (_intPublishOffset.HasValue == false) return DateTime.Now.AddDays(_intPublishAge.Value * -1);
                return DateTime.Now.AddDays((_intPublishAge.Value + _intPublishOffset.Value) * -1);
            }
        }

        private DateTime? _PublishEnd
        {
            get
            {
                if (_intPublishAge.HasValue == false) return null;
                if (_intPublishOffset.HasValue == false) return null;
                if (_intPublishOffset.Value == 0) return null;
                return DateTime.Now.AddDays(_intPublishOffset.Value * -1);
            }
        }

        public LocationGroup Clone()
        {
            return new LocationGroup(this);
        }

        /// <summary>
        /// Builds a new ContextLocation over the given storage and reduces resolved folders and
        /// tags to ID sets. Date bounds use DateTime.Now at call time, so compiling the same group
        /// later shifts every window. The states set is copied, so later edits do not reach the
        /// compiled result.
        /// </summary>
        public LocationGroupCompiled Compile(IVelriTroStorage linkerStorage)
        {
            ContextLocation contextLocation = new ContextLocation(linkerStorage);

            LocationGroupCompiled lgcReturn = new LocationGroupCompiled
            {
                Name = _strName,
                Folders = new HashSet<Guid>(contextLocation.ResolveFolders(_listFolders).Select(folder => folder.ID)),
                Tags = new HashSet<Guid>(contextLocation.ResolveTags(_listTags).Select(tag => tag.ID)),
                CreateStart = _CreateStart,
                CreateEnd = _CreateEnd,
                LastClickStart = _LastClickStart,
                LastClickEnd = _LastClickEnd,
                PublishStart = _PublishStart,
                PublishEnd = _PublishEnd,

                StatesMatch = _setStates == null ? null : new HashSet<OnlineState>(_setStates),

                RatingMin = _intRatingMin,
                RatingMax = _intRatingMax
            };

            return lgcReturn;
        }

        public bool HasChanged()
        {
            return ChangeCount > 0;
        }

        /// <summary>
        /// Null or empty input, or a decode that yields null, gives a new default group; the change
        /// count is zeroed either way, so a loaded group starts unchanged.
        /// </summary>
        public static LocationGroup FromString(string strValue)
        {
            LocationGroup LocationGroup = null;

            if (string.IsNullOrEmpty(strValue) == false)
            {
                using (TextReader trReader = new StringReader(strValue))
                    LocationGroup = JSON.DecodeFrom<LocationGroup>(trReader);
            }

            if (LocationGroup == null) LocationGroup = new LocationGroup();

            LocationGroup.ResetChangeCount();
            return LocationGroup;
        }

        /// <summary>
        /// Version is bumped before encoding, so the JSON carries the new number and each call
        /// increments it even with no edits. Encoding runs with extensions turned off. Counts are
        /// cleared afterwards only when bResetChanges is true.
        /// </summary>
        public static string ToString(LocationGroup rcSave, bool bResetChanges)
        {
            StringBuilder sbReturn = new StringBuilder();
            using (TextWriter twWriter = new StringWriter(sbReturn))
            {
                rcSave._intVersion++;

                OutputOptions ooOptions = new OutputOptions { UseExtensions = false };

                JSON.EncodeTo(rcSave, twWriter, ooOptions);
            }

            if (bResetChanges == true) rcSave.ResetChangeCount();

            return sbReturn.ToString();
        }

        #region Event Listeners

        internal void OnContainerChange(LocationCollection sender, WelmeLio.Core.Collections.Events.CollectionChangeAction changeAction, int intPosition)
        {
        }

        #endregion

        /// <summary>
        /// Handed to SetAndNotifyChanging as the change callback; it counts each reported change
        /// whatever the property or old value.
        /// </summary>
        private void NotifyChange(string propertyName, object oldValue)
        {
            _intChangeCount++;
        }

        /// <summary>
        /// Returns the total from before the reset, then zeroes this object's count and both
        /// collections' counts.
        /// </summary>
        private int ResetChangeCount()
        {
            int intReturn = ChangeCount;
            _intChangeCount = 0;
            _listFolders.ResetChanges();
            _listTags.ResetChanges();
            return intReturn;
        }
    }
}
