/*
 * Describes one stored filer by ID and name, without its rules, for listing and renaming in either
 * store. The name passes through AutoFileHelper.CleanAutoFilerName in both the property setter and
 * Create, and the setter raises change notification. Equality and hashing go by ID alone.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Model.Other;

namespace VelriTro.Engine.Function.AutoFilerStore.Model
{
    public class AutoFilerEntry : NotificationObject, IListItem<string>, ICloneable
    {
        #region Fields

        private string _strID = null;
        private string _strName = null;

        #endregion
        #region Construction

        public AutoFilerEntry()
        {
        }

        #endregion
        #region Properties

        /// <summary>
        /// Set without change notification, unlike Name.
        /// </summary>
        public string ID
        {
            get
            {
                return _strID;
            }
            set
            {
                _strID = value;
            }
        }

        public string Name
        {
            get
            {
                return _strName;
            }
            set
            {
                // Cleaning happens before SetAndNotify, so listeners see only the cleaned value.
                value = AutoFileHelper.CleanAutoFilerName(value);
                SetAndNotify(ref _strName, value);
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// True for entries made by Create, whose ID is empty, until a store assigns an ID.
        /// </summary>
        public bool IsNew()
        {
            return (String.IsNullOrEmpty(_strID));
        }

        /// <summary>
        /// Copies only the name; the ID is left unchanged.
        /// </summary>
        public void UpdateFrom(AutoFilerRef autoFiler)
        {
            Name = autoFiler.Name;
        }

        public void UpdateFrom(AutoFilerEntry autoFiler)
        {
            Name = autoFiler.Name;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Copies the fields directly, so no change notification is raised for the copy.
        /// </summary>
        private AutoFilerEntry(AutoFilerEntry autoFilerCopy)
        {
            _strID = autoFilerCopy._strID;
            _strName = autoFilerCopy._strName;
        }

        #endregion
        #region ICloneable

        public object Clone()
        {
            return new AutoFilerEntry(this);
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Two entries with the same ID are equal even when their names differ.
        /// </summary>
        protected bool Equals(AutoFilerEntry other)
        {
            return string.Equals(_strID, other._strID);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            AutoFilerEntry aEntry = obj as AutoFilerEntry;
            if (aEntry == null)
            {
                return false;
            }
            return this.Equals(aEntry);
        }

        public override int GetHashCode()
        {
            return _strID.GetHashCode();
        }

        #endregion
        #region Factory

        /// <summary>
        /// Sets the fields directly, so no notification is raised, and leaves the ID empty so IsNew
        /// returns true.
        /// </summary>
        public static AutoFilerEntry Create(string strName)
        {
            return new AutoFilerEntry()
            {
                _strID = string.Empty,
                _strName = AutoFileHelper.CleanAutoFilerName(strName)
            };
        }

        #endregion
        #region Name Sorting

        /// <summary>
        /// Orders AutoFilerRef items rather than entries: by name, ordinal and ignoring case, then
        /// by ID, so "inbox" and "Inbox" are ordered by their IDs.
        /// </summary>
        public class NameComparer : IComparer<AutoFilerRef>
        {
            public int Compare(AutoFilerRef x, AutoFilerRef y)
            {
                int intResult = String.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
                if (intResult == 0)
                {
                    intResult = x.ID.CompareTo(y.ID);
                }
                return intResult;
            }
        }

        #endregion
    }
}
