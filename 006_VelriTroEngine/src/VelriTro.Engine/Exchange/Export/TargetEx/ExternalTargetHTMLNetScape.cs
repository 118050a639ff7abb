using System;
using System.Net;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Exchange.Export.Interfaces;
using VelriTro.Engine.Exchange.Export.Storage;
using VelriTro.Engine.Exchange.Model;

namespace VelriTro.Engine.Exchange.Export.TargetEx
{
    /// <summary>
    /// Output the Netscape bookmark file format (read by all browsers)
    /// </summary>
    public class ExternalTargetHTMLNetScape : ExternalTarget
    {
        #region Instance variables

        /// <summary>
        /// Current folder depth (for indenting)
        /// </summary>
        private int _depth;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalTargetHTMLNetScape"/> class.
        /// </summary>
        public ExternalTargetHTMLNetScape(LinkStorageText storageText, IExtractSource extraSource, ExportOptions exportOptions) : base(storageText, extraSource, exportOptions)
        {
        }

        /// <summary>
        /// Called when [start export].
        /// </summary>
        protected internal override void OnStartExport()
        {
            _depth = 0;

            Storage.Output.WriteLine("<!DOCTYPE NETSCAPE-Bookmark-file-1>");
            Storage.Output.WriteLine("<!-- This is an automatically generated file.");
            Storage.Output.WriteLine("     It will be read and overwritten.");
            Storage.Output.WriteLine("     DO NOT EDIT! -->");
            Storage.Output.WriteLine("<META HTTP-EQUIV=\"Content-Type\" CONTENT=\"text/html; charset=UTF-8\">");
            Storage.Output.WriteLine("<TITLE>Bookmarks</TITLE>");
            Storage.Output.WriteLine("<H1>Bookmarks</H1>");
            Storage.Output.WriteLine("<DL><p>");

            base.OnStartExport();
        }

        /// <summary>
        /// Called when [enter folder].
        /// </summary>
        /// <param name="folderExport">The folder export.</param>
        protected internal override void OnEnterFolder(string folderExport)
        {
            _depth++;

            WriteIndent();
            Storage.Output.Write("<DT><H3>");
            Storage.Output.Write(Encode(folderExport));
            Storage.Output.WriteLine("</H3>");
            WriteIndent();
            Storage.Output.WriteLine("<DL><p>");

            base.OnEnterFolder(folderExport);
        }

        /// <summary>
        /// Called when [export link].
        /// </summary>
        /// <param name="lnkExport">The LNK export.</param>
        protected internal override void OnExportLink(LinkEx lnkExport)
        {
            string strName = lnkExport.HasName ? lnkExport.Name : lnkExport.PageURL;

            WriteIndent();
            Storage.Output.Write("    <DT><A HREF=\"");
            Storage.Output.Write(Encode(lnkExport.PageURL));
            Storage.Output.Write("\"");

            DateTime? lastClick = lnkExport.MetaData.GetValue<DateTime?>(MetaID.PageLastClick, default(DateTime?));
            if (lastClick != null)
            {
                Storage.Output.Write(" LAST_VISIT=\"");
                Storage.Output.Write(ToUnixTime(lastClick.Value));
                Storage.Output.Write("\"");
            }

            if (Options.IncludeTags && lnkExport.HasTags)
            {
                Storage.Output.Write(" TAGS=\"");
                Storage.Output.Write(Encode(lnkExport.Tags.Compile(",")));
                Storage.Output.Write("\"");
            }

            Storage.Output.Write(">");
            Storage.Output.Write(Encode(strName));
            Storage.Output.WriteLine("</A>");

            string strDescription = lnkExport.MetaData.GetValue<string>(MetaID.PageDescription, string.Empty);
            if (!string.IsNullOrEmpty(strDescription))
            {
                WriteIndent();
                Storage.Output.Write("    <DD>");
                Storage.Output.WriteLine(Encode(strDescription));
            }

            base.OnExportLink(lnkExport);
        }

        /// <summary>
        /// Called when [exit folder].
        /// </summary>
        protected internal override void OnExitFolder()
        {
            WriteIndent();
            Storage.Output.WriteLine("</DL><p>");

            _depth = Math.Max(0, _depth - 1);
        }

        /// <summary>
        /// Called when [finished export].
        /// </summary>
        protected internal override void OnFinishedExport()
        {
            Storage.Output.WriteLine("</DL><p>");

            Storage.Close();
        }

        private void WriteIndent()
        {
            Storage.Output.Write(new string(' ', _depth * 4));
        }

        private static string ToUnixTime(DateTime dateTime)
        {
            long seconds = new DateTimeOffset(dateTime.ToUniversalTime(), TimeSpan.Zero).ToUnixTimeSeconds();
            return seconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private static string Encode(string strText)
        {
            return WebUtility.HtmlEncode(strText ?? string.Empty);
        }
    }
}
