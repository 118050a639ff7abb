/*
 * Extension methods on SelectLocationGroupCollection that look up location group entries by name,
 * ignoring case, and add new ones under unique names. AddNextName falls back to a default name,
 * asks _FindNextName for the first name no entry uses yet, then hands it to AddName, which returns
 * an existing entry or creates and adds one.
 */
using VelriTro.Engine.Function.LocationGroupStore.Model;
using VelriTro.WPFGUI.Model.Collection;

namespace VelriTro.WPFGUI.Model.Helper
{
    public static class LocationGroupCollectionHelper
    {
        // Add Location Group
        public static LocationGroupEntry AddName(this SelectLocationGroupCollection collection, string strName)
        {
            // (1) - Find Existing
            LocationGroupEntry entryLocationGroup = collection._FindByName(strName);

            // (2) - Create New
            if (entryLocationGroup == null)
            {
                // Reached only when no entry matches case-insensitively, so names stay unique
                // regardless of case.
                entryLocationGroup = LocationGroupEntry.Create(strName);
                collection.Add(entryLocationGroup);
            }

            // (3) - Return Result
            return entryLocationGroup;
        }

        // Add New Group . . . generate a unique name
        public static LocationGroupEntry AddNextName(this SelectLocationGroupCollection collection, string strName)
        {
            // (1) - Check Extra Name
            if (string.IsNullOrEmpty(strName))
            { strName = "New Group"; }

            // (2) - Add Name
            return collection.AddName(collection._FindNextName(strName, true));
        }

        public static bool ContainsName(this SelectLocationGroupCollection collection, string strName)
        {
            // IndexOf gives -1 when no entry matches.
            int i = collection._IndexByName(strName);

                return (i != -1);
        }

        // Utility Functions -------------------------------------------------
        private static LocationGroupEntry _FindByName(this SelectLocationGroupCollection collection, string strName)
        {
            // string.Compare with ignoreCase true, so "group" finds "Group"; the first match is
            // returned.
            return collection.Find(o =>
                0 == string.Compare(strName, o.Name, true));
        }

        private static int _IndexByName(this SelectLocationGroupCollection collection, string strName)
        {
            return collection.IndexOf(o =>
                0 == string.Compare(strName, o.Name, true));
        }

        /// <summary>
        /// Example: with "New Group" and "New Group 2" taken and bTryOrigional true, "New Group" is
        /// tried first, then "New Group 2", and "New Group 3" is returned.
        /// </summary>
        private static string _FindNextName(this SelectLocationGroupCollection collection, string strName,bool bTryOrigional)
        {
            // Build String
            string strResult;

            int iValue;
            if (bTryOrigional)
            {
                // The bare name counts as the first, so numbering goes on at 2.
                iValue = 2;
                strResult = strName;
            }
            else
            {
                iValue = 1;
                // Without the bare name the first try is "name 1", and the counter moves on to 2.
                strResult = string.Format("{0} {1}", strName, iValue++);
            }

            // Each pass tries the next number until no entry matches, ignoring case.
            while (collection.ContainsName(strResult))
            {
                strResult = string.Format("{0} {1}", strName, iValue++);
            }

            // Return Result
            return strResult;
        }
    }
}
