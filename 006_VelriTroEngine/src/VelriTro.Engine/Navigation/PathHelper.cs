/*
 * Extension methods that build location strings in the syntax LocationParser reads: '#' before tag
 * names, '|' between segments, brackets around an open type and braces around the construct
 * marker.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VelriTro.Engine.Function.LocationGroupStore.Model;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Navigation
{
    public static class PathHelper
    {
        public static string MakeViewPath(this Tag tag)
        {
            StringBuilder sbr = new StringBuilder();
            sbr.Append('#');
            sbr.Append(tag.Name);

            return sbr.ToString();
        }

        public static string MakeViewPath(this IEnumerable<Tag> tagsDisplay)
        {
            StringBuilder sbr = new StringBuilder();
            // An empty sequence gives an empty string, because the separator is written only
            // between entries.
            foreach (Tag tag in tagsDisplay)
            {
                if (sbr.Length > 0)
                    sbr.Append("|");

                sbr.Append("#");
                sbr.Append(tag.Name);
            }

            return sbr.ToString();
        }

        public static string MakeViewPath(this LocationGroup locationGroup)
        {
            StringBuilder sbr = new StringBuilder();
            // Folders come first, then tags; either list may be null and is skipped, and a group
            // with neither gives an empty string. Example: folders ["A"] and tags ["t"] give
            // "A|#t".
            if (locationGroup.Folders != null)
            {
                foreach (string strPath in locationGroup.Folders)
                {
                    if (sbr.Length > 0)
                        sbr.Append("|");

                    sbr.Append(strPath);
                }
            }

            if (locationGroup.Tags != null)
            {
                foreach (string strTag in locationGroup.Tags)
                {
                    if (sbr.Length > 0)
                        sbr.Append("|");

                    sbr.Append("#");
                    sbr.Append(strTag);
                }
            }

            return sbr.ToString();
        }

        public static string MakeViewPath(this OpenType viewType)
        {
            StringBuilder sbr = new StringBuilder();
            sbr.Append("[");
            sbr.Append(viewType);
            sbr.Append("]");

            return sbr.ToString();
        }

        /// <summary>
        /// Takes no receiver, so this is a plain static call; it builds "{CON}", the only special
        /// marker LocationParser keeps.
        /// </summary>
        public static string MakeViewPath()
        {
            StringBuilder sbr = new StringBuilder();
            sbr.Append("{");
            sbr.Append("CON");
            sbr.Append("}");

            return sbr.ToString();
        }
    }
}
