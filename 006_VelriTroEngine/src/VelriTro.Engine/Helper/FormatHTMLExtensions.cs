/*
 * Extension methods render LinkEdit and LinkNote values as HTML text, each in two forms.
 * AppendHTML writes to a TextWriter that the caller supplies, and AsHTML collects that same output
 * into a string.
 */
using System.IO;
using System.Text;

using WelmeLio.Core.Data.Model.Shared;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;

using VelriTro.Engine.Exchange.Model;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Helper
{
    public static class FormatHTMLExtensions
    {
        public static string AsHTML(this LinkEdit linkEdit)
        {
            // The StringWriter writes into sbData, which is read only after the writer's using
            // block has ended.
            StringBuilder sbData = new StringBuilder();
            using (StringWriter sbTarget = new StringWriter(sbData))
            {
                AppendHTML(linkEdit, sbTarget);
            }

            return sbData.ToString();
        }

        public static void AppendHTML(this LinkEdit linkEdit, TextWriter sbTarget)
        {
        }

        /// <summary>
        /// Follows the same pattern as the LinkEdit overload, collecting the output of AppendHTML
        /// into a string.
        /// </summary>
        public static string AsHTML(this LinkNote linkNote)
        {
            StringBuilder sbData = new StringBuilder();
            using (StringWriter sbTarget = new StringWriter(sbData))
            {
                AppendHTML(linkNote, sbTarget);
            }

            return sbData.ToString();
        }

        public static void AppendHTML(this LinkNote linkNote, TextWriter sbTarget)
        {
        }

    }
}
