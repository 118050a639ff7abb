/*
 * Writes links as a standalone HTML page to the storage's output. OnStartExport writes the page
 * head, and OnFinishedExport closes the page and the storage. Each entered folder gets a heading
 * with the tracker's current path. Its links go into a <ul> list that opens at the first link and
 * closes at the next folder entry, at a folder exit or at the end of the export, so no empty list
 * is ever written. All text passes through HtmlEncode.
 */
using System;
using System.Net;
using VelriTro.Engine.Exchange.Common;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Exchange.Export.Interfaces;
using VelriTro.Engine.Exchange.Export.Storage;
using VelriTro.Engine.Exchange.Model;

namespace VelriTro.Engine.Exchange.Export.TargetEx
{
    /// <summary>
    /// Output a readable HTML page: folders as headings, links as lists of anchors
    /// </summary>
    public class ExternalTargetHTML : ExternalTarget
    {
        #region Instance variables

        /// <summary>
        /// Used to keep track of the link inside which folder
        /// </summary>
        private readonly PathTracker _pathTracker = new PathTracker();

        /// <summary>
        /// True while a link list is open
        /// </summary>
        private bool _bListOpen;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalTargetHTML"/> class.
        /// </summary>
        public ExternalTargetHTML(LinkStorageText storageText, IExtractSource extraSource, ExportOptions exportOptions) : base(storageText, extraSource, exportOptions)
        {
        }

        /// <summary>
        /// Called when [start export].
        /// </summary>
        protected internal override void OnStartExport()
        {
            Storage.Output.WriteLine("<!DOCTYPE html>");
            Storage.Output.WriteLine("<html>");
            Storage.Output.WriteLine("<head>");
            Storage.Output.WriteLine("<meta charset=\"utf-8\">");
            Storage.Output.WriteLine("<title>Bookmarks</title>");
            Storage.Output.WriteLine("</head>");
            Storage.Output.WriteLine("<body>");

            // Reset so that an instance used for another export does not think a list is still
            // open.
            _bListOpen = false;

            base.OnStartExport();
        }

        /// <summary>
        /// Called when [enter folder].
        /// </summary>
        /// <param name="folderExport">The folder export.</param>
        protected internal override void OnEnterFolder(string folderExport)
        {
            // Closes the list of links written so far, so the new heading does not end up inside
            // it.
            CloseList();

            _pathTracker.EnterFolder(folderExport);

            // HTML has only h1 to h6, so deeper levels are capped; for example, a tracker depth of
            // 8 writes <h6>.
            int headingLevel = Math.Min(6, _pathTracker.Depth);
            Storage.Output.WriteLine("<h{0}>{1}</h{0}>", headingLevel, Encode(_pathTracker.CurrentPath));

            base.OnEnterFolder(folderExport);
        }

        /// <summary>
        /// Called when [export link].
        /// </summary>
        /// <param name="lnkExport">The LNK export.</param>
        protected internal override void OnExportLink(LinkEx lnkExport)
        {
            if (!_bListOpen)
            {
                Storage.Output.WriteLine("<ul>");
                _bListOpen = true;
            }

            // A link without a name shows its URL as the anchor text.
            string strName = lnkExport.HasName ? lnkExport.Name : lnkExport.PageURL;

            Storage.Output.Write("<li><a href=\"");
            // HtmlEncode also escapes double quotes, so a quote in the URL cannot end the href
            // attribute early; a null URL becomes an empty href.
            Storage.Output.Write(Encode(lnkExport.PageURL));
            Storage.Output.Write("\">");
            Storage.Output.Write(Encode(strName));
            Storage.Output.Write("</a>");

            string strDescription = lnkExport.MetaData.GetValue<string>(MetaID.PageDescription, string.Empty);
            if (!string.IsNullOrEmpty(strDescription))
            {
                Storage.Output.Write(" - ");
                Storage.Output.Write(Encode(strDescription));
            }

            // Tags are joined with a comma and a space, for example [news, tech].
            if (Options.IncludeTags && lnkExport.HasTags)
            {
                Storage.Output.Write(" <small>[");
                Storage.Output.Write(Encode(lnkExport.Tags.Compile(", ")));
                Storage.Output.Write("]</small>");
            }

            // Notes and secret notes are written only when the export options ask for them, each
            // as its own italic line.
            if (Options.IncludeNotes)
            {
                WriteNote(lnkExport.MetaData.GetValue<string>(MetaID.PageNote, string.Empty));
            }

            if (Options.IncludeNotesSecret)
            {
                WriteNote(lnkExport.MetaData.GetValue<string>(MetaID.PageNoteSecret, string.Empty));
            }

            Storage.Output.WriteLine("</li>");

            base.OnExportLink(lnkExport);
        }

        /// <summary>
        /// Called when [exit folder].
        /// </summary>
        protected internal override void OnExitFolder()
        {
            // Closes the folder's list before the tracker leaves the folder, so the next heading
            // follows a finished list.
            CloseList();

            _pathTracker.ExitFolder();
        }

        /// <summary>
        /// Called when [finished export].
        /// </summary>
        protected internal override void OnFinishedExport()
        {
            // Closes a list still open from links written after the last folder exit, or from
            // links outside any folder.
            CloseList();

            Storage.Output.WriteLine("</body>");
            Storage.Output.WriteLine("</html>");

            Storage.Close();
        }

        private void CloseList()
        {
            if (_bListOpen)
            {
                Storage.Output.WriteLine("</ul>");
                _bListOpen = false;
            }
        }

        private void WriteNote(string strNote)
        {
            if (!string.IsNullOrEmpty(strNote))
            {
                Storage.Output.Write("<br/><i>");
                // Encoding runs first so the inserted <br/> tags are not escaped; \r\n is replaced
                // before \n so that a Windows line break gives one <br/>, not two.
                Storage.Output.Write(Encode(strNote).Replace("\r\n", "<br/>").Replace("\n", "<br/>"));
                Storage.Output.Write("</i>");
            }
        }

        private static string Encode(string strText)
        {
            // Null becomes empty text, so callers need no null checks before encoding.
            return WebUtility.HtmlEncode(strText ?? string.Empty);
        }
    }
}
