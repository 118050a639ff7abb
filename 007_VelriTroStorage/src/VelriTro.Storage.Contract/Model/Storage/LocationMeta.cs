/*
 * Holds a layout string for a location, which is given by its type and Guid; both are fixed at
 * construction. Only Layout can change after that, and it raises change notification. HaveLayout
 * reports whether the layout is non-empty.
 */
using WelmeLio.Core.Common;
using VelriTro.Storage.Contract.Constant;
using System;

namespace VelriTro.Storage.Contract.Model.Storage
{
    public class LocationMeta : NotificationObject
    {
        // Data
        private LocationType _locationType;

        private Guid _locationID;

        /// <summary>
        /// The layout stays null until set; an empty string also counts as having no layout.
        /// </summary>
        private string _strLayout;








        // Construction
        public LocationMeta(LocationType locationType, Guid locationID)
        {
            _locationType = locationType;
            _locationID =locationID;
        }






        // Public Properties

        public LocationType LocationType
        {
            get { return _locationType; }
            private set { _locationType = value; }
        }

        public Guid LocationID
        {
            get { return _locationID; }
            private set { _locationID = value; }
        }

        public string Layout
        {
            get { return _strLayout; }
            set
            {
                SetAndNotify(ref _strLayout, value);
            }
        }



        // Action support
        public bool HaveLayout => ! string.IsNullOrEmpty(_strLayout);
    }
}
