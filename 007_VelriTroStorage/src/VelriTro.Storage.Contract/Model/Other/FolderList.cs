/*
 * A folder entry with a fixed GUID and a name cleaned by FolderHelper on set. Its NameComparer
 * always puts the known Home folder first, then orders the rest by case-insensitive name and
 * finally by ID.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Common;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Constant;
namespace VelriTro.Storage.Contract.Model.Other {
    public class FolderList : NotificationObject {
        private readonly Guid _guidID;
        private string _strName;

        /* Construction */
        public FolderList(Guid guidId) {
            this._guidID = guidId;
        }

        /* Public Properties */
        public Guid ID {
            get { return this._guidID; }
        }

        public string Name {
            get { return this._strName; }
            set {
                // Every assigned name passes through the folder path cleaner before it is stored.
                value = FolderHelper.CleanFolderPath(value);
                this.SetAndNotify(ref this._strName, value);
            }
        }

        /* Construction */
        public class NameComparer : IComparer<FolderList> {
            /* Object Overrides */
            public int Compare(FolderList x, FolderList y) {
                int result;
                // Home sorts ahead of every other folder regardless of name. For example, Home
                // named "z" still precedes "a". Two Home entries compare as 0.
                if (x.ID == KnownFolder.Home) {
                    if (y.ID == KnownFolder.Home)
                        result = 0;
                    else
                        result = -1;
                } else if (y.ID == KnownFolder.Home) {
                    result = 1;
                } else {
                    // Ordinal and case-insensitive. The ID breaks ties so that distinct folders
                    // keep a stable order.
                    result = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
                    if (result == 0) {
                        result = x.ID.CompareTo(y.ID);
                    }
                }
                return result;
            }
        }
    }
}
