/*
 * Lightweight list entry for a location group, holding only its ID and a cleaned name. Equality
 * and hashing use the ID alone, so two entries with the same ID match whatever their names. An
 * Empty ID marks the entry as new. Create builds such an entry, and UpdateFrom copies only the
 * name from another entry or from a LocationGroupRef.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.Text.Serialisation.JSON;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Model.Other;
namespace VelriTro.Engine.Function.LocationGroupStore.Model
{
    public class LocationGroupEntry : NotificationObject, IListItem<Guid>, IIdenifiable<Guid>, INotifyPropertyChanged, INamedItem, ICloneable
    {
        private Guid _groupID;
        private string _strName;

        public LocationGroupEntry()
        {
        }

        private LocationGroupEntry(LocationGroupEntry locationGroupCopy)
        {
            _groupID = locationGroupCopy._groupID;
            _strName = locationGroupCopy._strName;
        }

        public Guid ID
        {
            set { _groupID = value; }
            get { return _groupID; }
        }

        public string Name
        {
            get { return _strName; }
            set
            {
                // Every assigned name, including those copied by UpdateFrom, goes through the
                // helper's cleaning before change notification.
                value = LocationGroupHelper.CleanLocationGroupName(value);

                SetAndNotify(ref _strName, value);
            }
        }

        public bool IsNew()
        {
            return _groupID == Guid.Empty;
        }

        public void UpdateFrom(LocationGroupRef locationGroup)
        {
            Name = locationGroup.Name;
        }

        public void UpdateFrom(LocationGroupEntry locationGroup)
        {
            Name = locationGroup.Name;
        }

        public object Clone()
        {
            return new LocationGroupEntry(this);
        }

        /// <summary>
        /// Orders groups by name ignoring case, then by ID to break ties, so "News" and "news"
        /// still get a stable order; it compares LocationGroupRef values, not entries.
        /// </summary>
        public class NameComparer : IComparer<LocationGroupRef>
        {
            public int Compare(LocationGroupRef x, LocationGroupRef y)
            {
                int intReturn = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
                if (intReturn == 0) intReturn = x.ID.CompareTo(y.ID);
                return intReturn;
            }
        }

        #region Equality Methods

        /// <summary>
        /// Only IDs are compared, so all new entries with Guid.Empty are equal to one another.
        /// </summary>
        protected bool Equals(LocationGroupEntry other)
        {
            return _groupID.Equals(other._groupID);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;

            LocationGroupEntry other = obj as LocationGroupEntry;
            if (other == null) return false;

            return Equals(other);
        }

        /// <summary>
        /// Consistent with Equals on the ID; because ID is settable, the hash changes whenever the
        /// ID does.
        /// </summary>
        public override int GetHashCode()
        {
            return _groupID.GetHashCode();
        }

        #endregion


        /// <summary>
        /// Fields are set directly, so the name is cleaned but no change notification fires; the ID
        /// stays Empty, so IsNew returns true.
        /// </summary>
        public static LocationGroupEntry Create(string strName)
        {
            return new LocationGroupEntry()
            {
                _groupID = Guid.Empty,
                _strName = LocationGroupHelper.CleanLocationGroupName(strName)
            };
        }
    }

}
