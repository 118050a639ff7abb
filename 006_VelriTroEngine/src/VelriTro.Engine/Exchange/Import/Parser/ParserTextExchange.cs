/*
 * Reads an XML link exchange file in one forward pass and writes its folders and links to the
 * target. Folder elements enter and leave a target folder named by their Name attribute. A Link
 * element adds a link from its URL attribute and names it. Until that link ends, text inside its
 * child elements is stored as metadata, folders or tags according to the child element's name.
 * strLastName carries the name of the element whose text is expected, each completed link raises
 * CurrentLinks, and reading stops early when the monitor is no longer running.
 */
using VelriTro.Engine.Exchange.Import.Interfaces;
using VelriTro.Engine.Exchange.Model;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation.Shared;
using WelmeLio.Core.WEB.Location;
using System;
using System.IO;
using System.Xml;

namespace VelriTro.Engine.Exchange.Import.Parser
{
    public class ParserTextExchange : ParserText
    {
        #region Members

        /// <summary>
        /// Maps element names to MetaID values. Names that are not members give MetaID.Unknown.
        /// </summary>
        private readonly EnumCache<MetaID> _enumCache = new EnumCache<MetaID>(MetaID.Unknown);

        /// <summary>
        /// Counts links completed across every call on this instance. It is never reset.
        /// </summary>
        private int _intCurrentLinks;

        #endregion

        #region Constructors

        public ParserTextExchange(IBufferTarget parserTarget) : base(parserTarget)
        {
        }

        #endregion

        #region Properties

        public int CurrentLinks
        {
            get { return _intCurrentLinks; }
        }

        #endregion

        #region Methods (ParserText)

        public override void ParseText(IMonitor monitor, ISourceText srcSupplier, TextReader textReader)
        {
            XmlTextReader xmlReader = null;
            LinkEx linkEx = null;
            string strLastName = string.Empty;

            monitor.SetMessageTemplate(srcSupplier.Name);
            // Positions the target at the source's offset path before any folder is entered.
            Target.MoveTo(srcSupplier.OffsetPath);

            try
            {
                xmlReader = new XmlTextReader(textReader);
                // With no resolver set, the reader fetches no external DTDs or entities.
                xmlReader.XmlResolver = null;

                while (monitor.Running && xmlReader.Read())
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                        {
                            // An empty element other than Link has no text and no end element, so
                            // it only clears the pending name. An empty Folder therefore neither
                            // enters nor exits a folder.
                            if (xmlReader.IsEmptyElement && xmlReader.Name != "Link")
                            {
                                strLastName = string.Empty;
                            }
                            else
                            {
                                switch (xmlReader.Name)
                                {
                                    case "Folder":
                                        Target.Enter(xmlReader.GetAttribute("Name"));
                                        break;

                                    case "Link":
                                        string strURL = xmlReader.GetAttribute("URL");
                                        // The target may return null. In that case the element's
                                        // child text is ignored and the link is not counted.
                                        linkEx = Target.AddLink(new Url(strURL, "http"));
                                        if (linkEx != null)
                                        {
                                            linkEx.Name = xmlReader.GetAttribute("Name");
                                        }
                                        // an empty Link element has no end element: the link is complete now
                                        if (xmlReader.IsEmptyElement && linkEx != null)
                                        {
                                            _intCurrentLinks++;
                                            linkEx = null;
                                        }
                                        break;

                                    default:
                                        // Any other element names the field its text fills, such
                                        // as a MetaID name, Folders or Tags.
                                        strLastName = xmlReader.Name;
                                        break;

                                }
                            }
                        }
                            break;

                        case XmlNodeType.Text:
                        {
                            // Text outside a link is skipped, including text directly under a
                            // Folder.
                            if (linkEx == null) break;

                            MetaID metaID = _enumCache.Parse(strLastName);
                            
                            if (metaID != MetaID.Unknown)
                            {
                                // Values arrive as strings, and ProcessMeta converts them
                                // according to the id.
                                ProcessMeta(linkEx, metaID, xmlReader.Value);
                            }
                            else
                            {
                                switch (strLastName)
                                {
                                    case "Folders":
                                        // The value is comma-separated, so "a,b" gives two folder
                                        // entries.
                                        linkEx.Folders.Add(xmlReader.Value.Split(','));
                                        break;

                                    case "Tags":
                                        linkEx.Tags.Add(xmlReader.Value.Split(','));
                                        break;
                                
                                }
                            }
                        }
                            break;

                        case XmlNodeType.EndElement:
                        {
                            switch (xmlReader.Name)
                            {
                                case "Folder":
                                    Target.Exit();
                                    break;

                                case "Link":
                                    if (linkEx != null)
                                    {
                                        _intCurrentLinks++;
                                        linkEx = null;
                                    }
                                    break;

                                default:
                                    break;

                            }
                            // Cleared after every end element, so text after a closing tag is not
                            // stored against the previous field.
                            strLastName = string.Empty;
                        }
                            break;

                        default:
                            break;
                    }
                }
            }
            finally
            {
                if (xmlReader != null)
                {
                    xmlReader.Close();
                    xmlReader = null;
                }
            }
        }

        #endregion

        #region Methods (Helper)

        /// <summary>
        /// Only the ids listed here are stored. Any other parsed MetaID is ignored.
        /// </summary>
        private void ProcessMeta(LinkEx linkEx, MetaID metaID, string strValue)
        {
            switch (metaID)
            {
                case MetaID.SiteDescription:
                case MetaID.PageDescription:
                case MetaID.PageNote:
                case MetaID.PageNoteSecret:
                    linkEx.MetaData.SetValue(metaID, strValue);
                    break;

                case MetaID.PageExpires:
                case MetaID.PageLastClick:
                    linkEx.MetaData.SetValue(metaID, ParseDateTime(strValue));
                    break;

                case MetaID.SiteRating:
                case MetaID.PageRating:
                    linkEx.MetaData.SetValue(metaID, ParseInt(strValue));
                    break;
            }
        }

        /// <summary>
        /// TryParse leaves 0 for missing or non-numeric text, so a bad rating is stored as 0.
        /// </summary>
        private int ParseInt(string strSource)
        {
            int intReturn = 0;
            Int32.TryParse(strSource, out intReturn);
            return intReturn;
        }

        /// <summary>
        /// DateTime.Parse uses the current culture. Text it cannot parse becomes null instead of
        /// failing the import.
        /// </summary>
        private DateTime? ParseDateTime(string strSource)
        {
            DateTime? returnDateTime;
            try
            {
                returnDateTime = DateTime.Parse(strSource);
            }
            catch
            {
                returnDateTime = null;
            }

            return returnDateTime;
        }

        #endregion
    }
}
