/*
 * Describes a source attached to a folder, identified by the folder's Guid, together with its
 * type, path, configuration text, status, and the times it was last and next checked. The folder
 * ID is fixed at construction, either given directly or taken from a Folder. Every other property
 * raises change notification through SetAndNotify. HaveConfiguration tells whether any
 * configuration text is set.
 */
using WelmeLio.Core.Common;
using System;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Storage.Contract.Model.Storage
{
    public class LocationActive : NotificationObject
    {
        // Data
        private Guid _guidFolderID;

        /// <summary>
        /// The type starts as None, and the path and configuration start as null, until they are
        /// assigned.
        /// </summary>
        private ActiveLocationType _sourceType = ActiveLocationType.None;

        private string _strSourcePath = null;

        private string _strConfiguration = null;

        private DateTime? _dtLastChecked;

        private DateTime? _dtNextCheck;

        private ActiveLocationState _sourceStatus;









        // Construction
        public LocationActive(Guid guidFolderID)
        {
            _guidFolderID = guidFolderID;
        }

        /// <summary>
        /// Only the folder's current ID is copied. A folder that is still new gives Guid.Empty.
        /// </summary>
        public LocationActive(Folder folder)
        {
            _guidFolderID = folder.ID;
        }







        // Public Properties

        public Guid FolderID
        {
            get { return _guidFolderID; }
            private set { _guidFolderID = value; }
        }

        public ActiveLocationType SourceType
        {
            get { return _sourceType; }
            set
            {
                SetAndNotify(ref _sourceType, value);
            }
        }

        public string SourcePath
        {
            get { return _strSourcePath; }
            set
            {
                SetAndNotify(ref _strSourcePath, value);
            }
        }

        /// <summary>
        /// HaveConfiguration treats both null and an empty string as having no configuration.
        /// </summary>
        public string Configuration
        {
            get { return _strConfiguration; }
            set
            {
                SetAndNotify(ref _strConfiguration, value);
            }
        }




        /// <summary>
        /// Both check times stay null until they are assigned.
        /// </summary>
        public DateTime? LastChecked
        {
            get { return _dtLastChecked; }
            set
            {
                SetAndNotify(ref _dtLastChecked, value);
            }
        }

        public DateTime? NextCheck
        {
            get { return _dtNextCheck; }
            set
            {
                SetAndNotify(ref _dtNextCheck, value);
            }
        }

        public ActiveLocationState SourceStatus
        {
            get { return _sourceStatus; }
            set
            {
                SetAndNotify(ref _sourceStatus, value);
            }
        }







        // Action support
        public bool HaveConfiguration => ! string.IsNullOrEmpty(_strConfiguration);
    }
}
