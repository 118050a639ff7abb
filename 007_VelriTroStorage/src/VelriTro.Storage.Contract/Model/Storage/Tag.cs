using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using System;
using System.Collections.Generic;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Storage.Contract.Model.Storage
{
    /// <summary>
    /// Models a named, coloured tag keyed by a Guid, where Guid.Empty marks a tag that has not been
    /// stored yet. Names pass through TagHelper.CleanTagName both in the Name setter and in Create.
    /// Name and DisplayColor raise change notification; ID does not. Equality and hashing use the
    /// ID alone. The nested NameComparer orders tags by name and falls back to the ID when names
    /// match.
    /// </summary>
    public class Tag : NotificationObject, IListItem<Guid>, INamedItem, ICloneable
    {
        public class NameComparer : IComparer<Tag>
        {
            /// <summary>
            /// "apple" and "Apple" tie on the ordinal case-insensitive name check, and the ID then
            /// decides, so the result is 0 only when both the name and the ID match.
            /// </summary>
            public int Compare(Tag x, Tag y)
            {
                // Primary compare
                int compare = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);

                // Then ID
                if (compare == 0)
                {
                    compare = x.ID.CompareTo(y.ID);
                }

                return compare;
            }
        }








        // data
        private Guid _guidID = Guid.Empty;

        private string _strName;

        private int _intDisplayColor = 0;





        // construction
        public Tag()
        {
        }

        // copy constructor
        private Tag(Tag tagCopy)
        {
            // Copies the backing fields directly, so the name is not cleaned again and no
            // notification is raised.
            _guidID = tagCopy._guidID;
            _strName = tagCopy._strName;
            _intDisplayColor = tagCopy._intDisplayColor;
        }





        // properties

        public Guid ID
        {
            get { return _guidID; }
            set { _guidID = value; }
        }

        public string Name
        {
            get { return _strName; }
            set
            {
                value = TagHelper.CleanTagName(value);
                SetAndNotify(ref _strName, value);
            }
        }

        public int DisplayColor
        {
            get { return _intDisplayColor; }
            set
            {
                SetAndNotify(ref _intDisplayColor, value);
            }
        }







        // Actions

        public bool IsNew()
        {
            return (_guidID == Guid.Empty);
        }


        public void UpdateFrom(Tag tag)
        {
            // The name and colour are taken over through their setters; the ID is left unchanged.
            Name = tag.Name;
            DisplayColor = tag.DisplayColor;
        }





        // Standard conversion
        public override string ToString()
        {
            return Name;
        }




        protected bool Equals(Tag other)
        {
            // Only the ID is compared, so any two new tags with Guid.Empty compare equal.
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

            return obj is Tag other && Equals(other);
        }


        public override int GetHashCode()
        {
            unchecked
            {
                return _guidID.GetHashCode();
            }
        }


        public object Clone()
        {
            return new Tag(this);
        }




        // Static Actions
        public static Tag Create(string strName, int displayColor)
        {
            // The object initializer writes the private fields directly, so no notification is
            // raised. The ID stays empty, so IsNew reports true.
            return new Tag()
            {
                _guidID = Guid.Empty,
                _strName = TagHelper.CleanTagName(strName),
                _intDisplayColor = displayColor
            };
        }
    }
}
