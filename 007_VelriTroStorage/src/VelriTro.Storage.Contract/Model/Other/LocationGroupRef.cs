/*
 * A named, GUID-identified location group reference used as a list item. It can be cloned and
 * sorted. LocationGroupHelper cleans the name on every set. Equals and GetHashCode depend on the
 * ID alone. An empty GUID means no ID has been assigned. NameComparer orders by name, then by ID.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.Common;
using VelriTro.Storage.Contract.Common;
namespace VelriTro.Storage.Contract.Model.Other {
    public class LocationGroupRef : NotificationObject, IListItem<Guid>, ICloneable {
        private Guid _guidID;
        private string _strName;

        /* Construction */
        public LocationGroupRef() {
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        private LocationGroupRef(LocationGroupRef locationGroupCopy) {
            // Copies the fields directly, bypassing the Name setter, so there is no re-cleaning
            // and no notification.
            this._guidID = locationGroupCopy._guidID;
            this._strName = locationGroupCopy._strName;
        }

        /* Public Properties */
        public Guid ID {
            get { return this._guidID; }
            set { this._guidID = value; }
        }

        public string Name {
            get { return this._strName; }
            set {
                // Cleans the name first, so only cleaned names reach the field through this
                // setter.
                value = LocationGroupHelper.CleanLocationGroupName(value);
                this.SetAndNotify(ref this._strName, value);
            }
        }

        /* Public Methods */
        public bool IsNew() {
            // An item still carrying Guid.Empty counts as new.
            return this._guidID == Guid.Empty;
        }

        public void UpdateFrom(LocationGroupRef locationGroup) {
            // Takes only the name, passing it through the setter so it is cleaned. The ID is never
            // copied.
            this.Name = locationGroup.Name;
        }

        /* Public - ICloneable */
        public object Clone() {
            return new LocationGroupRef(this);
        }

        /* Public - IEquatable */
        protected bool Equals(LocationGroupRef other) {
            return this._guidID.Equals(other._guidID);
        }

        /* Public - Object Overrides */
        public override bool Equals(object obj) {
            // Returns false for null or any other type. Otherwise the result rests on ID equality
            // alone, so a renamed copy with the same ID still counts as equal.
            if (ReferenceEquals(null, obj)) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            if (!(obj is LocationGroupRef)) {
                return false;
            }

            return Equals((LocationGroupRef) obj);
        }

        public override int GetHashCode() {
            return this._guidID.GetHashCode();
        }

        /* Construction */
        public class NameComparer : IComparer<LocationGroupRef> {
            /* Object Overrides */
            public int Compare(LocationGroupRef x, LocationGroupRef y) {
                // The case-insensitive ordinal name decides the order first. If two names are
                // equal ignoring case, the ID decides, so distinct groups never tie.
                int result = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
                if (result == 0) {
                    result = x.ID.CompareTo(y.ID);
                }
                return result;
            }
        }
    }
}
