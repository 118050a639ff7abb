/*
 * Writes links as XML to the storage's output: a VelriTro root with Version 1, a Folder element
 * for each entered folder with its links nested inside, and for each link its URL, its name and
 * child elements for meta data. OnStartExport must run first, as it creates the writer every other
 * hook uses, and OnFinishedExport last, as it disposes it. _depth counts the Folder elements open
 * at the moment. Empty or unset meta values produce no element at all.
 */
using System;
using System.Globalization;
using System.Xml;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Exchange.Export.Interfaces;
using VelriTro.Engine.Exchange.Export.Storage;
using VelriTro.Engine.Exchange.Model;

namespace VelriTro.Engine.Exchange.Export.TargetEx
{
    /// <summary>
    /// Output the VelriTro exchange XML (read back by ParserTextExchange): Folder elements holding Link
    /// elements, each link's meta data as child elements named by MetaID, Tags and Folders comma separated
    /// </summary>
    public class ExternalTargetExchange : ExternalTarget
    {
        #region Instance variables

        /// <summary>
        /// Exists only between OnStartExport and OnFinishedExport, which sets it back to null.
        /// </summary>
        private XmlWriter _xmlWriter;

        /// <summary>
        /// Count of open Folder elements; 0 means links are written directly under the root.
        /// </summary>
        private int _depth;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalTargetExchange"/> class.
        /// </summary>
        public ExternalTargetExchange(LinkStorageText storageText, IExtractSource extraSource, ExportOptions exportOptions) : base(storageText, extraSource, exportOptions)
        {
        }

        /// <summary>
        /// Called when [start export].
        /// </summary>
        protected internal override void OnStartExport()
        {
            // CloseOutput is false, so disposing the writer leaves Storage.Output open for the
            // trailing WriteLine and Storage.Close.
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true,
                CloseOutput = false,
                OmitXmlDeclaration = true
            };

            // Reset so that an instance used for a second export starts again at the root.
            _depth = 0;
            _xmlWriter = XmlWriter.Create(Storage.Output, settings);
            _xmlWriter.WriteStartElement("VelriTro");
            _xmlWriter.WriteAttributeString("Version", "1");

            base.OnStartExport();
        }

        /// <summary>
        /// Called when [enter folder].
        /// </summary>
        /// <param name="folderExport">The folder export.</param>
        protected internal override void OnEnterFolder(string folderExport)
        {
            _depth++;

            _xmlWriter.WriteStartElement("Folder");
            // A null folder name is written as an empty Name attribute rather than leaving the
            // attribute out.
            _xmlWriter.WriteAttributeString("Name", folderExport ?? string.Empty);

            base.OnEnterFolder(folderExport);
        }

        /// <summary>
        /// Called when [export link].
        /// </summary>
        /// <param name="lnkExport">The LNK export.</param>
        protected internal override void OnExportLink(LinkEx lnkExport)
        {
            _xmlWriter.WriteStartElement("Link");
            _xmlWriter.WriteAttributeString("URL", lnkExport.PageURL ?? string.Empty);
            // When HasName is false, an empty Name is written, so the attribute is always present.
            _xmlWriter.WriteAttributeString("Name", lnkExport.HasName ? lnkExport.Name : string.Empty);

            WriteText(MetaID.PageDescription, lnkExport.MetaData.GetValue<string>(MetaID.PageDescription, string.Empty));
            // -1 is the default for a missing rating, and WriteNumber skips it, so an unrated link
            // gets no PageRating element.
            WriteNumber(MetaID.PageRating, lnkExport.MetaData.GetValue<int>(MetaID.PageRating, -1));
            WriteDateTime(MetaID.PageExpires, lnkExport.MetaData.GetValue<DateTime?>(MetaID.PageExpires, default(DateTime?)));
            WriteDateTime(MetaID.PageLastClick, lnkExport.MetaData.GetValue<DateTime?>(MetaID.PageLastClick, default(DateTime?)));
            WriteText(MetaID.SiteDescription, lnkExport.MetaData.GetValue<string>(MetaID.SiteDescription, string.Empty));
            WriteNumber(MetaID.SiteRating, lnkExport.MetaData.GetValue<int>(MetaID.SiteRating, -1));

            if (Options.IncludeNotes)
            {
                WriteText(MetaID.PageNote, lnkExport.MetaData.GetValue<string>(MetaID.PageNote, string.Empty));
            }

            if (Options.IncludeNotesSecret)
            {
                WriteText(MetaID.PageNoteSecret, lnkExport.MetaData.GetValue<string>(MetaID.PageNoteSecret, string.Empty));
            }

            if (Options.IncludeTags && lnkExport.HasTags)
            {
                // Tags are joined by commas, for example tags news and tech give
                // <Tags>news,tech</Tags>.
                _xmlWriter.WriteElementString("Tags", lnkExport.Tags.Compile(","));
            }

            // outside a folder tree the link's folders are carried with it
            if (Options.IncludeFolders && _depth == 0 && lnkExport.HasFolders)
            {
                _xmlWriter.WriteElementString("Folders", lnkExport.Folders.Compile(","));
            }

            // The full end form gives </Link> even for a link with no children, never a
            // self-closed <Link ... />.
            _xmlWriter.WriteFullEndElement();

            base.OnExportLink(lnkExport);
        }

        /// <summary>
        /// Called when [exit folder].
        /// </summary>
        protected internal override void OnExitFolder()
        {
            // The full end form keeps an empty folder as <Folder Name="x"></Folder>.
            _xmlWriter.WriteFullEndElement();

            // Clamped at 0 so an unmatched exit cannot make _depth negative, which would break the
            // _depth == 0 test that decides whether Folders is written.
            _depth = Math.Max(0, _depth - 1);
        }

        /// <summary>
        /// Called when [finished export].
        /// </summary>
        protected internal override void OnFinishedExport()
        {
            // Closes the VelriTro root; Flush pushes any buffered XML into Storage.Output before
            // the writer is disposed.
            _xmlWriter.WriteEndElement();
            _xmlWriter.Flush();
            _xmlWriter.Dispose();
            _xmlWriter = null;

            // The XML ends without a line break, so one is added before the storage is closed.
            Storage.Output.WriteLine();
            Storage.Close();
        }

        /// <summary>
        /// Null or empty text writes nothing; the element name is the MetaID name, for example
        /// MetaID.PageDescription gives &lt;PageDescription&gt;.
        /// </summary>
        private void WriteText(MetaID metaID, string strValue)
        {
            if (!string.IsNullOrEmpty(strValue))
            {
                _xmlWriter.WriteElementString(metaID.ToString(), strValue);
            }
        }

        private void WriteNumber(MetaID metaID, int intValue)
        {
            if (intValue != -1)
            {
                // The invariant culture keeps the digits the same whatever the machine's culture
                // is.
                _xmlWriter.WriteElementString(metaID.ToString(), intValue.ToString(CultureInfo.InvariantCulture));
            }
        }

        private void WriteDateTime(MetaID metaID, DateTime? dateTime)
        {
            if (dateTime != null)
            {
                // The "o" round-trip format writes an ISO 8601 date and time with fractional
                // seconds and, for UTC or local values, an offset.
                _xmlWriter.WriteElementString(metaID.ToString(), dateTime.Value.ToString("o", CultureInfo.InvariantCulture));
            }
        }
    }
}
