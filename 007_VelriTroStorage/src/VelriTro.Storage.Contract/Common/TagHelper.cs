/*
 * Cleans tag names via NameHelper and compares tags or tag lists for equality. The list comparison
 * is order-sensitive and delegates each position to TagEquals. That method treats two nulls as
 * equal and a single null as unequal. It matches on ID, DisplayColor and a case-insensitive name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VelriTro.Storage.Contract.Constant;
using WelmeLio.Core.Text.Extensions;
using VelriTro.Storage.Contract.Model.Storage;

using WelmeLio.Core.Text.Splitter.Parsed;

#pragma warning disable CA1861 // Avoid constant arrays as arguments

namespace VelriTro.Storage.Contract.Common
{
    public static class TagHelper
    {
        public static string CleanTagNameEdit(string nameClean)
        {
            return NameHelper.CleanNameNameEdit(nameClean);
        }

        public static string CleanTagName(string nameClean)
        {
            return NameHelper.CleanNameName(nameClean);
        }

        /// <summary>
        /// Tags are compared pairwise by index, so the same tags in another order, or lists of
        /// different length, are unequal.
        /// </summary>
        public static bool ListEquals(List<Tag> tagsX, List<Tag> tagsY)
        {
            if (ReferenceEquals(tagsX, tagsY))
            {
                return true;
            }
            if (tagsX is null)
            {
                return tagsY is null;
            }
            if (tagsY is null)
            {
                return tagsX is null;
            }

            if (tagsX.Count != tagsY.Count)
            {
                return false;
            }

            for (int i = 0; i < tagsX.Count; i++)
            {
                if (!TagEquals(tagsX[i], tagsY[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// All three must match: ID, DisplayColor and Name, the last by ordinal ignore-case, so
        /// "Red" equals "red" but a changed colour makes tags differ.
        /// </summary>
        public static bool TagEquals(Tag tagX, Tag tagY)
        {
            if (ReferenceEquals(tagX, tagY))
            {
                return true;
            }
            if (tagX is null)
            {
                return tagY is null;
            }
            if (tagY is null)
            {
                return tagX is null;
            }

            return tagX.ID == tagY.ID
                && tagX.DisplayColor == tagY.DisplayColor
                && string.Equals(tagX.Name, tagY.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
