/*
 * Models one node of a folder tree keyed by a Guid, where Guid.Empty marks a folder that has not
 * been stored yet. Names pass through FolderHelper.CleanFolderName both in the Name setter and in
 * Create. Only Name raises change notification through SetAndNotify; ID, ParentID and Depth are
 * plain assignments. MoveTo places a folder under another and works out its depth from the
 * destination. Equality and hashing use the ID alone, so a Clone compares equal to its source.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using System;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Storage.Contract.Model.Storage
{
    public class Folder : NotificationObject, ITreeItem<Guid>, INamedItem
    {

        // data
        private Guid _guidID = Guid.Empty;

        private Guid _guidParentID = Guid.Empty;

        private string _strName;

        private int _intDepth = 0;







        // construction
        public Folder()
        {
        }

        // copy constructor
        private Folder(Folder folderCopy)
        {
            // Copies the backing fields directly, so the name is not cleaned again and no change
            // notification is raised.
            _guidID = folderCopy._guidID;
            _guidParentID = folderCopy._guidParentID;
            _strName = folderCopy._strName;
            _intDepth = folderCopy._intDepth;
        }




        // properties

        public Guid ID
        {
            get { return _guidID; }
            set { _guidID = value; }
        }

        public Guid ParentID
        {
            get { return _guidParentID; }
            set { _guidParentID = value; }
        }

        public int Depth
        {
            get { return _intDepth; }
            set { _intDepth = value; }
        }

        public string Name
        {
            get { return _strName; }
            set
            {
                // The name is cleaned before SetAndNotify runs, so both the stored value and the
                // notification carry the cleaned text.
                value = FolderHelper.CleanFolderName(value);
                SetAndNotify(ref _strName, value);
            }
        }





        // Actions

        public bool IsNew()
        {
            return (_guidID == Guid.Empty);
        }


        public void UpdateFrom(Folder folder)
        {
            // Only the name is taken over, through the setter, so it is cleaned again and
            // notifies; ID, parent and depth stay as they are.
            Name = folder.Name;
        }


        public bool MoveTo(Folder folderDest)
        {
            // A folder cannot be moved onto itself; in that case nothing changes and false is
            // returned.
            if (_guidID != folderDest.ID)
            {
                _guidParentID = folderDest.ID;
                // Depth is one below the destination, so a destination at depth 2 gives depth 3.
                // Both fields are written directly, so no notification is raised.
                _intDepth = folderDest.Depth + 1;

                return true;
            }
            return false;
        }


        public object Clone()
        {
            return new Folder(this);
        }



        protected bool Equals(Folder other)
        {
            // Only the ID is compared, so any two new folders, whose IDs are both Guid.Empty,
            // compare equal.
            return _guidID.Equals(other._guidID);
        }


        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is Folder other && Equals(other);
        }


        public override int GetHashCode()
        {
            unchecked
            {
                return _guidID.GetHashCode();
            }
        }




        // Static Actions
        public static Folder CreateHome()
        {
            // The object initializer writes the private fields directly and skips cleaning and
            // notification. Home is the root, with an empty parent and depth 0.
            return new Folder()
            {
                _guidID = KnownFolder.Home,
                _guidParentID = Guid.Empty,
                _strName = "Home",
                _intDepth = 0
            };
        }

        public static Folder Create(Guid guidParentID, string strName)
        {
            // The ID stays empty, so IsNew reports true. Depth is set to 0 whatever the parent is.
            return new Folder()
            {
                _guidID = Guid.Empty,
                _guidParentID = guidParentID,
                _strName = FolderHelper.CleanFolderName(strName),
                _intDepth = 0
            };
        }
    }
}
