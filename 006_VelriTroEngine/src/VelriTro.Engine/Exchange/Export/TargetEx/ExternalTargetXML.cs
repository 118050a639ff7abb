/*
 * Writes an export as one indented XML document, driven by the hooks it overrides from
 * ExternalTarget. OnStartExport creates the writer over Storage.Output and opens the root element.
 * Each OnEnterFolder opens a Folder element that the matching OnExitFolder closes, so links
 * exported in between nest inside it. Each OnExportLink writes a complete Link element.
 * OnFinishedExport closes the root, the writer and the storage. Every hook writes through the
 * shared writer field, so OnStartExport must run before any of them.
 */
using System;
using System.Globalization;
using System.Xml;
using VelriTro.Engine.Exchange.Export.Storage;
using VelriTro.Engine.Exchange.Export.Interfaces;
using VelriTro.Engine.Exchange.Model;

namespace VelriTro.Engine.Exchange.Export.TargetEx
{
    /********************************************************************/
    public class ExternalTargetXML : ExternalTarget
    {
        /// <summary>
        /// Created in OnStartExport and set back to null once the export is finished.
        /// </summary>
        private XmlTextWriter _xmlWrite;
        /// <summary>
        /// When true, WriteFolders replaces each link's Folders with those from ExtraSource and
        /// writes them out.
        /// </summary>
        private readonly bool _bIncludeFullPaths;

        /****************************************************************/
        public ExternalTargetXML(LinkStorageText storageText, IExtractSource extraSource, 
            bool bIncludeFullPaths) :
            base(storageText, extraSource)
        {
            _bIncludeFullPaths = bIncludeFullPaths;
        }

        /****************************************************************/
        protected internal override void OnStartExport()
        {
            // The writer wraps Storage.Output; OnFinishedExport closes the writer first and then
            // the storage.
            _xmlWrite = new XmlTextWriter(Storage.Output);
            _xmlWrite.Formatting = Formatting.Indented;

            _xmlWrite.WriteComment("VelriTro Exchange file - download Contoso VelriTro to open this file properly: https://velritro-vendor.example/Products/VelriTro");
            // The root stays open until the WriteEndElement in OnFinishedExport.
            _xmlWrite.WriteStartElement("VelriTroDataExchange");
            base.OnStartExport();
        }

        /****************************************************************/
        protected internal override void OnEnterFolder(string folderExport)
        {
            _xmlWrite.WriteStartElement("Folder");
            _xmlWrite.WriteAttributeString("Name", folderExport);
            base.OnEnterFolder(folderExport);
        }
        /****************************************************************/
        protected internal override void OnExportLink(LinkEx lnkExport)
        {
            _xmlWrite.WriteStartElement("Link");
            _xmlWrite.WriteAttributeString("Name", lnkExport.Name);
            _xmlWrite.WriteAttributeString("URL", lnkExport.PageURL);
            // Child order inside Link is fixed: Tags, Folders, then the meta entries in the order
            // below.
            WriteTags(lnkExport);
            WriteFolders(lnkExport);

            // These defaults match the skip checks in the helpers. An empty string, -1 or null
            // means no element is written. For example, a link with no SiteRating gets -1, so no
            // SiteRating element appears. A stored rating of -1 is skipped the same way.
            WriteEntry(MetaID.SiteDescription, lnkExport.MetaData.GetValue<string>(MetaID.SiteDescription, string.Empty));
            WriteNumber(MetaID.SiteRating, lnkExport.MetaData.GetValue<int>(MetaID.SiteRating, -1));
            WriteEntry(MetaID.PageDescription, lnkExport.MetaData.GetValue<string>(MetaID.PageDescription, string.Empty));
            WriteNumber(MetaID.PageRating, lnkExport.MetaData.GetValue<int>(MetaID.PageRating, -1));
            WriteDateTime(MetaID.PageExpires, lnkExport.MetaData.GetValue<DateTime?>(MetaID.PageExpires, null));
            WriteDateTime(MetaID.PageLastClick, lnkExport.MetaData.GetValue<DateTime?>(MetaID.PageLastClick, null));
            WriteEntry(MetaID.PageNote, lnkExport.MetaData.GetValue<string>(MetaID.PageNote, string.Empty));

            // Closes the Link element before the base hook runs.
            _xmlWrite.WriteEndElement();
            base.OnExportLink(lnkExport);
        }

        /****************************************************************/
        protected internal override void OnExitFolder()
        {
            // Closes the element opened by the latest unclosed OnEnterFolder.
            _xmlWrite.WriteEndElement();
        }

        /****************************************************************/
        protected internal override void OnFinishedExport()
        {
            // The null check lets this run even if the writer was never created. On a repeated
            // call, only Storage is closed.
            if (_xmlWrite != null)
            {
                // Closes the root element opened in OnStartExport.
                _xmlWrite.WriteEndElement();
                _xmlWrite.Close();
                _xmlWrite = null;
            }

            Storage.Close();
        }

        /****************************************************************/
        private void WriteTags(LinkEx lnkExport)
        {
            if (lnkExport.Tags.Count > 0)
            {
                _xmlWrite.WriteStartElement("Tags");
                // All tags go into one text node joined by commas, so tags a and b become "a,b".
                _xmlWrite.WriteString(lnkExport.Tags.Compile(","));
                _xmlWrite.WriteEndElement();
            }
        }
        /****************************************************************/
        private void WriteFolders(LinkEx lnkExport)
        {
            if (!_bIncludeFullPaths)
            {
                return;
            }

            // This changes the link passed in: its previous folders are discarded and replaced
            // with ExtraSource's folders for its LinkUrl.
            lnkExport.Folders.Clear();
            lnkExport.Folders.Add(ExtraSource.GetFolders(lnkExport.LinkUrl));

            if (lnkExport.Folders.Count > 0)
            {
                _xmlWrite.WriteStartElement("Folders");
                _xmlWrite.WriteString(lnkExport.Folders.Compile(","));
                _xmlWrite.WriteEndElement();
            }
        }

        /****************************************************************/
        private void WriteEntry(MetaID metaID, string strValue)
        {
            if (!string.IsNullOrEmpty(strValue))
            {
                // The element name is the enum member's name, so MetaID.PageNote produces a
                // PageNote element.
                _xmlWrite.WriteStartElement(metaID.ToString());
                _xmlWrite.WriteString(strValue);
                _xmlWrite.WriteEndElement();
            }
        }
        /****************************************************************/
        private void WriteNumber(MetaID metaID, int intValue)
        {
            if (intValue != -1)
            {
                _xmlWrite.WriteStartElement(metaID.ToString());
                // Invariant culture keeps the digits free of locale formatting.
                _xmlWrite.WriteString(intValue.ToString(CultureInfo.InvariantCulture));
                _xmlWrite.WriteEndElement();
            }
        }
        /****************************************************************/
        private void WriteDateTime(MetaID metaID, DateTime? dtValue)
        {
            if (dtValue.HasValue)
            {
                _xmlWrite.WriteStartElement(metaID.ToString());
                // The value is converted to UTC and written in the "R" (RFC 1123) pattern, which
                // ends in "GMT". A value of unspecified kind is treated as local time before
                // conversion.
                _xmlWrite.WriteString(dtValue.Value.ToUniversalTime().ToString("R"));
                _xmlWrite.WriteEndElement();
            }
        }
    }
}
